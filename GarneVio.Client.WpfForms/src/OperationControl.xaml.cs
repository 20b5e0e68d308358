/*
 * Shows the progress of a running backup, restore or delete in a WPF user control: a caption, a
 * details line, a percent value with its text, and the visibility of the progress display. All of
 * these live in dependency properties, and the control is its own DataContext. The constructor
 * loads localized strings once, UpdateOperationStatus stores the status and picks the caption, and
 * the task-name, file-name and percent updaters switch onto the UI thread before they write.
 * ClearOperationDetails resets the display and raises ProgressCompleted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarneVio.Client.Shared.IO;
using GarneVio.Entities;
using GarneVio.Resources;

namespace GarneVio.Client.WpfForms
{
	/// <summary>
	/// Interaction logic for OperationControl.xaml
	/// </summary>
	public partial class OperationControl : UserControl, IProgressObserver
	{
		#region Fields

		/// <summary>
		/// These are dependency properties, so bindings against this control see each change made
		/// through the wrapper properties below.
		/// </summary>
		public static readonly DependencyProperty OperationCaptionProperty = DependencyProperty.Register("OperationCaption", typeof(string), typeof(OperationControl));
		public static readonly DependencyProperty OperationDetailsProperty = DependencyProperty.Register("OperationDetails", typeof(string), typeof(OperationControl));
		public static readonly DependencyProperty OperationProgressPercentProperty = DependencyProperty.Register("OperationProgressPercent", typeof(int), typeof(OperationControl));
		public static readonly DependencyProperty OperationProgressPercentTextProperty = DependencyProperty.Register("OperationProgressPercentText", typeof(string), typeof(OperationControl));
		public static readonly DependencyProperty OperationProgressVisibleProperty = DependencyProperty.Register("OperationProgressVisible", typeof(Visibility), typeof(OperationControl));
		
		#endregion

		#region C-tor

		public OperationControl()
		{
			InitializeComponent();
			// Loads PersentDone and the three captions, which UpdateOperationStatus and
			// UpdateOperationPercent read later.
			Localize();
			// The control's own bindings resolve against its dependency properties.
			DataContext = this;
		}

		#endregion

		#region Interfaces

		#region IProgressObserver

		/// <summary>
		/// Each event starts with an empty delegate, so raising it needs no null check.
		/// </summary>
		public event EventHandler OnShowDetails = delegate { };
		public event EventHandler ProgressPercentChanged = delegate { };
		public event EventHandler ProgressCompleted = delegate { };

		#endregion

		#endregion		

		#region Proprties

		public int OperationProgressPercent
		{
			get
			{
				return Convert.ToInt32(GetValue(OperationProgressPercentProperty));
			}
			set
			{
				SetValue(OperationProgressPercentProperty, value);
			}
		}

		public string OperationDetails
		{
			get
			{
				return GetValue(OperationDetailsProperty).ToString();
			}
			set
			{
				SetValue(OperationDetailsProperty, value);
			}
		}

		public string OperationCaption
		{
			get
			{
				return GetValue(OperationCaptionProperty).ToString();
			}
			set
			{
				SetValue(OperationCaptionProperty, value);
			}
		}

		public string OperationProgressPercentText
		{
			get
			{
				return GetValue(OperationProgressPercentTextProperty).ToString();
			}
			set
			{
				SetValue(OperationProgressPercentTextProperty, value);
			}
		}

		public Visibility OperationProgressVisible
		{
			get
			{
				return (Visibility) GetValue(OperationProgressVisibleProperty);
			}
			set
			{
				SetValue(OperationProgressVisibleProperty, value);
			}
		}		

		public string PersentDone { get; private set; }	

		protected IAppStatus Status { get; private set; }

		protected string BackupRunningLocalizedString { get; private set; }

		protected string RestoreRunningLocalizedString { get; private set; }

		protected string DeleteRunningLocalizedString { get; private set; }

		#endregion

		#region Public methods

		/// <summary>
		/// The caption follows the first true flag in the order backup, restore, delete. For
		/// example, a status with both IsBackuping and IsDeleting true shows the backup caption.
		/// Passing visible as false clears the details, and that also sets the progress display
		/// back to Visible after the delete branch has collapsed it.
		/// </summary>
		public void UpdateOperationStatus(IAppStatus status, bool visible)
		{
			if (status == null)
			{
				throw new ArgumentNullException("status");
			}

			Status = status;

			if (status.IsBackuping)
			{
				OperationCaption = BackupRunningLocalizedString;
			}
			else if (status.IsRestoring)
			{
				OperationCaption = RestoreRunningLocalizedString;
			}
			else if (status.IsDeleting)
			{
			    OperationCaption = DeleteRunningLocalizedString;
                OperationProgressVisible = Visibility.Collapsed;
			}
			else
			{
				OperationCaption = string.Empty;
			}

			if (visible == false)
			{
				ClearOperationDetails();
			}
		}

		public void UpdateOperationTaskName(string currentTaskName)
		{
			// Called from another thread, it runs itself again on the UI thread through a
			// synchronous Invoke. A null or empty task name leaves the current details unchanged.
			if (Dispatcher.CheckAccess())
			{
				if (!string.IsNullOrEmpty(currentTaskName))
				{
					OperationDetails = GetFormattedString(currentTaskName);
				}
			}
			else
			{
				Dispatcher.Invoke(new Action<string>(UpdateOperationTaskName), currentTaskName);
			}
		}

		public void UpdateOperationFileName(string fileName)
		{
			// Nothing is shown during a backup. Status must already have been set by
			// UpdateOperationStatus.
			if (!string.IsNullOrEmpty(fileName) && Status.IsBackuping == false)
			{
				if (Dispatcher.CheckAccess())
				{
					OperationDetails = GetFileName(fileName);
				}
				else
				{
					Dispatcher.Invoke(new Action<string>(UpdateOperationFileName), fileName);
				}
			}
		}

		public void UpdateOperationPercent(int percent)
		{
			if (Dispatcher.CheckAccess())
			{
				// A percent of zero or below is ignored and the last shown value stays.
				// PersentDone is used as a format string with the percent as {0}.
				if (percent > 0)
				{
					OperationProgressPercent = percent;
					OperationProgressPercentText = string.Format(PersentDone, percent);

					ProgressPercentChanged(this, EventArgs.Empty);
				}
			}
			else
			{
				Dispatcher.Invoke(new Action<int>(UpdateOperationPercent), percent);
			}
		}

		/// <summary>
		/// Called by UpdateOperationStatus when visible is false.
		/// </summary>
		public void ClearOperationDetails()
		{
			OperationProgressPercentText = string.Empty;
			OperationDetails = string.Empty;
			OperationProgressPercent = 0;
			OperationProgressVisible = Visibility.Visible;

			ProgressCompleted(this, EventArgs.Empty);
		}

		#endregion

		#region Protected methods

		protected string GetFileName(string path)
		{
			// Reduces the path through FileSystemHelper.GetName, then wraps the result in single
			// quotes.
			return GetFormattedString(FileSystemHelper.GetName(path));
		}
		private string GetFormattedString(string path)
		{
			// For example, "report" gives "'report'", while a null or empty input returns an empty
			// string with no quotes.
			string value = string.Empty;

			if (!string.IsNullOrEmpty(path))
			{
				value = string.Format("'{0}'", path);
			}

			return value;
		}

		#endregion

		#region Localize

		protected void Localize()
		{
			// Off the UI thread, it re-runs itself through the dispatcher.
			if (Dispatcher.CheckAccess())
			{
				PersentDone = ResourceStrings.GetString("PERSENT_DONE");
				BackupRunningLocalizedString = ResourceStrings.GetString("BACKUP_RUNNING");
				RestoreRunningLocalizedString = ResourceStrings.GetString("RESTORE_RUNNING");
				DeleteRunningLocalizedString = ResourceStrings.GetString("DELETE_RUNNING");
			}
			else
			{
				Dispatcher.Invoke(new Action(Localize));
			}
		}

		#endregion

		/// <summary>
		/// Passes the original sender and mouse arguments on to OnShowDetails subscribers.
		/// </summary>
		private void ShowProgress_OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			OnShowDetails(sender, e);
		}
	}
}
