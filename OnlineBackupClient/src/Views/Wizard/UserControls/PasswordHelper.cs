using System.Windows;
using System.Windows.Controls;

namespace GarneVio.Client.Views.Wizard.UserControls
{
	/// <summary>
	/// Attached properties that allow binding the password of a PasswordBox.
	/// </summary>
	public static class PasswordHelper
	{
		/// <summary>
		/// Expose a dependency property that is capable of hanlding the transfer of value to and from 
		/// the attached property.
		/// </summary>
		public static readonly DependencyProperty PasswordProperty =
			DependencyProperty.RegisterAttached(
				"Password",
				typeof (string),
				typeof (PasswordHelper),
				new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

		/// <summary>
		/// Backing dependency property for the Attach attached property
		/// </summary>
		public static readonly DependencyProperty AttachProperty =
			DependencyProperty.RegisterAttached(
				"Attach",
				typeof (bool),
				typeof (PasswordHelper),
				new PropertyMetadata(false, Attach));

		private static readonly DependencyProperty IsUpdatingProperty = DependencyProperty.RegisterAttached(
			"IsUpdating",
			typeof (bool),
			typeof (PasswordHelper));

		/// <summary>
		/// Sets the AttachProperty value for the given dependency object
		/// </summary>
		/// <param name="dp">The dependency object for which to set the attach value</param>
		/// <param name="value">The value to use to set the dependency property</param>
		public static void SetAttach(DependencyObject dp, bool value)
		{
			dp.SetValue(AttachProperty, value);
		}

		/// <summary>
		/// Gets the AttachProperty value for the given dependency object
		/// </summary>
		/// <param name="dp">The dependency object from which to read the attach value</param>
		/// <returns>A boolean value indicating whether this dependency object has the AttachProperty</returns>
		public static bool GetAttach(DependencyObject dp)
		{
			return (bool) dp.GetValue(AttachProperty);
		}

		/// <summary>
		/// Gets the PasswordProperty value for the given dependency object
		/// </summary>
		/// <param name="dp">The dependency object for which to set the password value</param>
		/// <returns>The string representation of the PasswordProperty value</returns>
		public static string GetPassword(DependencyObject dp)
		{
			return (string) dp.GetValue(PasswordProperty);
		}

		/// <summary>
		/// Sets the PasswordProperty value for the given dependency object
		/// </summary>
		/// <param name="dp">The dependency object for which to set the password value</param>
		/// <param name="value">The value to which to set the password value</param>
		public static void SetPassword(DependencyObject dp, string value)
		{
			dp.SetValue(PasswordProperty, value);
		}

		/// <summary>
		/// Gets the IsUpdating value for the given dependency object
		/// </summary>
		/// <param name="dp">The dependency object from which to read the update check</param>
		/// <returns>A boolean value indicating whether this dependency object is updating</returns>
		private static bool GetIsUpdating(DependencyObject dp)
		{
			return (bool) dp.GetValue(IsUpdatingProperty);
		}

		/// <summary>
		/// Sets the IsUpdating value for the given dependency object
		/// </summary>
		/// <param name="dp">The dependency object for which to set the updating value</param>
		/// <param name="value">The value to which to set the updating value</param>
		private static void SetIsUpdating(DependencyObject dp, bool value)
		{
			dp.SetValue(IsUpdatingProperty, value);
		}

		/// <summary>
		/// Called when [password property changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var passwordBox = sender as PasswordBox;
			if (passwordBox != null)
			{
				passwordBox.PasswordChanged -= PasswordChanged;

				if (!GetIsUpdating(passwordBox))
				{
					passwordBox.Password = (string) e.NewValue;
				}

				passwordBox.PasswordChanged += PasswordChanged;
			}
		}

		/// <summary>
		/// Attaches or detaches the password change handler.
		/// </summary>
		/// <param name="sender">The object where the event handler is attached.</param>
		/// <param name="e">The event data.</param>
		private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var passwordBox = sender as PasswordBox;

			if (passwordBox == null)
			{
				return;
			}

			if ((bool) e.OldValue)
			{
				passwordBox.PasswordChanged -= PasswordChanged;
			}

			if ((bool) e.NewValue)
			{
				passwordBox.PasswordChanged += PasswordChanged;
			}
		}

		/// <summary>
		/// Handles the PasswordChanged event
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">The event argument</param>
		private static void PasswordChanged(object sender, RoutedEventArgs e)
		{
			var passwordBox = sender as PasswordBox;
			SetIsUpdating(passwordBox, true);

			if (passwordBox != null)
			{
				SetPassword(passwordBox, passwordBox.Password);
				SetIsUpdating(passwordBox, false);
			}
		}
	}
}
