/*
 * WPF controls with WinForms-style members such as OnClick, Text, Enabled, ReadOnly, TextChanged,
 * SelectedIndexChanged, Add and Clear, each only forwarding to the WPF property, event or Items
 * collection underneath.
 */
using System;
using System.Windows.Controls;

namespace GarneVio.Client.WpfForms.SimpleControls
{
	/// <summary>A button with the WinForms-style members its hosts use.</summary>
	public class SecondaryButton : Button
	{
		public event EventHandler OnClick;

		public SecondaryButton()
		{
			// Re-raises the routed Click as a plain EventHandler event whose sender is the button.
			Click += (s, e) => OnClick?.Invoke(this, e);
		}

		public string Text
		{
			// Gives null when Content holds anything other than a string.
			get { return Content as string; }
			set { Content = value; }
		}

		public bool Enabled
		{
			get { return IsEnabled; }
			set { IsEnabled = value; }
		}
	}

	public class WpfTextBox : TextBox
	{
		/// <summary>
		/// Hides the routed TextChanged; base.TextChanged below still reaches the original, and
		/// handlers get the TextChangedEventArgs typed as EventArgs.
		/// </summary>
		public new event EventHandler TextChanged;

		public WpfTextBox()
		{
			base.TextChanged += (s, e) => TextChanged?.Invoke(this, e);
		}

		public bool ReadOnly
		{
			get { return IsReadOnly; }
			set { IsReadOnly = value; }
		}
	}

	public class WpfPasswordTextBox : UserControl
	{
		private readonly PasswordBox box = new PasswordBox();
		public event EventHandler TextChanged;

		public WpfPasswordTextBox()
		{
			Content = box;
			// PasswordBox has no TextChanged, so its PasswordChanged is forwarded under that name.
			box.PasswordChanged += (s, e) => TextChanged?.Invoke(this, e);
		}

		public string Password
		{
			get { return box.Password; }
			set { box.Password = value; }
		}
	}

	/// <summary>
	/// Shares the WPF class's name, so the base must be written with its full namespace.
	/// </summary>
	public class ComboBox : System.Windows.Controls.ComboBox
	{
		public event EventHandler SelectedIndexChanged;

		public ComboBox()
		{
			SelectionChanged += (s, e) => SelectedIndexChanged?.Invoke(this, e);
		}

		public void Add(object item) { Items.Add(item); }

		public void Clear() { Items.Clear(); }
	}
}
