/*
 * Hosts the options dialog: a tree of views, a panel for the active view, and OK and Cancel
 * buttons. Attached observers get a deactivate notification before each selection change and an
 * activate notification after it. OK sends a validate notification, and the dialog closes with OK
 * only if the shared ValidateViewsData reports success. MergeView splits a path into nested node
 * names, and the last node keeps the full path in its Tag. That Tag identifies the view for
 * lookup, activation and removal.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GarneVio.Client.Options.Attributes;
using GarneVio.Client.Options.Interfaces;
using GarneVio.Client.Options.Notifications;
using GarneVio.Interfaces;
using GarneVio.Resources;

namespace GarneVio.Client.Options.Forms
{
	/// <summary>The options dialog: a tree of the merged views beside the container that shows the active one.</summary>
	[OptionsDialog("pnlMain")]
	public class OptionsForm : Form, IOptionsDialog
	{
		private readonly TreeView tvViews = new TreeView { Name = "tvViews", Dock = DockStyle.Left, Width = 180, HideSelection = false };
		private readonly Panel pnlMain = new Panel { Name = "pnlMain", Dock = DockStyle.Fill };
		private readonly Button btnOk = new Button { Name = "btnOk", Text = ResourceStrings.GetString("BTNOK") };
		private readonly Button btnCancel = new Button { Name = "btnCancel", Text = ResourceStrings.GetString("CANCELBUTTON"), DialogResult = DialogResult.Cancel };
		private readonly List<IObserver> observers = new List<IObserver>();

		public OptionsForm()
		{
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.AddRange(new Control[] { btnCancel, btnOk });
			// Docking handles the last control first, so the buttons take the bottom edge, the
			// tree takes the left of what remains, and pnlMain fills the rest.
			Controls.AddRange(new Control[] { pnlMain, tvViews, buttons });
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(720, 480);
			// BeforeSelect runs while the old node is still selected, so observers still see the
			// view being left through ActiveView.
			tvViews.BeforeSelect += (s, e) => Notify(OptionsDialogNotifications.DEACTIVATE_VIEW_NOTIFICATION, null);
			tvViews.AfterSelect += (s, e) => Notify(OptionsDialogNotifications.ACTIVATE_VIEW_NOTIFICATION, null);
			btnOk.Click += (s, e) => Accept();
		}

		/// <summary>
		/// Null when nothing is selected or when the selected node is only a grouping node without
		/// a path.
		/// </summary>
		public string ActiveView => tvViews.SelectedNode?.Tag as string;

		/// <summary>Closes the dialog with OK once every view accepts its data.</summary>
		public void Accept()
		{
			var data = new OptionsDialogNotifications.ValidateViewsData();
			Notify(OptionsDialogNotifications.VALIDATE_VIEWS_NOTIFICATION, data);
			// btnOk has no DialogResult of its own, so the dialog stays open unless some observer
			// marked the data successful.
			if (data.Success)
				DialogResult = DialogResult.OK;
		}

		private void Notify(string mode, object data)
		{
			// A copy is iterated so an observer may attach or detach during Update without
			// breaking the loop.
			foreach (IObserver observer in observers.ToArray())
				observer.Update(this, mode, data);
		}

		public void Attach(IObserver observer) { observers.Add(observer); }
		public void Detach(IObserver observer) { observers.Remove(observer); }
		public void BeginUpdate() { tvViews.BeginUpdate(); }
		public void EndUpdate() { tvViews.EndUpdate(); }
		public void ClearViews() { tvViews.Nodes.Clear(); }
		public void SortViews() { tvViews.Sort(); }

		public void MergeView(string path)
		{
			TreeNodeCollection nodes = tvViews.Nodes;
			TreeNode node = null;
			foreach (string name in OptionsPathParser.GetOptionsDialogNodes(path))
			{
				// The collection indexer looks up nodes by key, and Add(name, name) sets the key.
				// Paths that share leading names therefore reuse the same parent nodes.
				node = nodes[name] ?? nodes.Add(name, name);
				nodes = node.Nodes;
			}
			// An empty list of names leaves the tree and every Tag unchanged.
			if (node != null)
				node.Tag = path;
		}

		public void UnmergeView(string path)
		{
			TreeNode node = Find(tvViews.Nodes, path);
			// This removes the view's node with its children. Parent grouping nodes stay in place
			// even if they end up empty.
			node?.Remove();
		}

		public void ActivateView(string path)
		{
			// A path that is not found sets null, which clears the selection.
			tvViews.SelectedNode = Find(tvViews.Nodes, path);
		}

		private static TreeNode Find(TreeNodeCollection nodes, string path)
		{
			foreach (TreeNode node in nodes)
			{
				if (path.Equals(node.Tag))
					return node;
				TreeNode found = Find(node.Nodes, path);
				if (found != null)
					return found;
			}
			return null;
		}

		bool IOptionsDialog.ShowDialog()
		{
			if (ActiveView == null && tvViews.Nodes.Count > 0)
				tvViews.SelectedNode = FirstView(tvViews.Nodes[0]);
			return ShowDialog() == DialogResult.OK;
		}

		private static TreeNode FirstView(TreeNode node)
		{
			// Descends through first children until it reaches a node with a path, or a node
			// without children.
			return node.Tag != null || node.Nodes.Count == 0 ? node : FirstView(node.Nodes[0]);
		}
	}
}
