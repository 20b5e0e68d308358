/*
 * Shows a help panel whose text comes from resource strings and reseller contact data. The control
 * is its own DataContext, so the XAML bindings read these properties. The website, email and phone
 * labels are hidden when their value is empty. Two click handlers pass the website, or the email
 * as a mailto link, to Win32Helper.Navigate.
 */
using System;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Resources;

namespace GarneVio.Client.Facade.Wpf.Views.Main
{
	/// <summary>
	/// Interaction logic for HelpControl.xaml
	/// </summary>
	public partial class HelpControl : BaseControl
	{
		public string SupportMsgText { get; set; }
		
		public string ApplicationNameText { get; set; }

		public string SupportHomeText { get; set; }

		public string SupportContactMailText { get; set; }

		public string SupportContactPhoneText { get; set; }
		
		public HelpControl()
		{
			InitializeComponent();
			// Localize fills the properties before DataContext is set, so the first binding pass
			// sees them; these auto-properties raise no change notification, so later assignments
			// would not reach the view.
			Localize();
			DataContext = this;
		}

		public sealed override void Localize()
		{			
			SupportMsgText = ResourceStrings.GetString("LBLWLTITLE");			
			ApplicationNameText = ResellerResources.Instance.Title;
			SupportHomeText = ResellerResources.Instance.Website;
			// Hidden keeps the label's layout space, unlike Collapsed, so the other rows do not
			// shift.
			if (String.IsNullOrEmpty(ResellerResources.Instance.Website))
				SupportHomeLabel.Visibility = System.Windows.Visibility.Hidden;
			SupportContactMailText = ResellerResources.Instance.Email;
			if (String.IsNullOrEmpty(ResellerResources.Instance.Email))
				SupportContactMailLabel.Visibility = System.Windows.Visibility.Hidden;
			SupportContactPhoneText = ResellerResources.Instance.Telephone;
			if (String.IsNullOrEmpty(ResellerResources.Instance.Telephone))
				SupportContactPhoneLabel.Visibility = System.Windows.Visibility.Hidden;
		}

		private void SupportHome_LinkClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Win32Helper.Navigate(SupportHomeText);
		}
		
		private void SupportContactMail_LinkClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Prefixing the mailto scheme turns the stored address into a mail link.
			Win32Helper.Navigate("mailto:" + SupportContactMailText);
		}
	}
}
