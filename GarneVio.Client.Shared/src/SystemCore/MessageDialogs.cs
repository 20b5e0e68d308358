/*
 * Shows standard message boxes for questions, errors, warnings and information, with the caption
 * chosen by overload: a fixed text, the shared CustomLogo, or the caller's caption. Overloads with
 * a useLogo flag use CustomLogo when it is true and otherwise fall back to the one-argument form
 * with its default caption. Warnings always use CustomLogo.
 */
using System;
using System.Windows.Forms;
using GarneVio.Resources;

namespace GarneVio.Client.Shared.SystemCore
{
	/// <summary>
	/// Набор статических методов, предоставляющих сообщения и позволяющих обеспечить
	/// стандартный внешний вид диалогов системы Backup
	/// </summary>
	public sealed class MessageDialogs
	{
		/// <summary>
		/// Starts as Application.ProductName and can be reassigned; every dialog that uses it reads
		/// the current value.
		/// </summary>
		public static string CustomLogo = Application.ProductName;

		#region Constructors

		private MessageDialogs()
		{
		}

		#endregion

		#region Question Dialogs

		public static bool QueryMessage(string message)
		{
			return QueryMessage(message, "Confirmation");
		}

		public static bool QueryMessage(string message, bool useLogo)
		{
			if (useLogo)
			{
				return QueryMessage(message, CustomLogo);
			}
			return QueryMessage(message);
		}

		public static bool QueryMessage(string message, String caption)
		{
			// Yes is the default button, so Enter confirms; only Yes returns true.
			DialogResult answer = MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
			return answer == DialogResult.Yes;
		}

		#endregion

		#region Information Dialogs

		public static void ShowErrorMessage(string message)
		{
			ShowErrorMessage(message, "Error");
		}

		public static void ShowErrorMessage(string message, bool useLogo)
		{
			if (useLogo)
			{
				ShowErrorMessage(message, CustomLogo);
				return;
			}
			ShowErrorMessage(message);
		}

		public static void ShowErrorMessage(string message, String caption)
		{
			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void ShowInformationMessage(string message)
		{
			// Here the caption comes from the INFORMATION resource string, unlike the fixed
			// English captions of the question and error dialogs.
			ShowInformationMessage(message, ResourceStrings.GetString("INFORMATION"));
		}

		public static void ShowWarningMessage(string message)
		{
			MessageBox.Show(message, CustomLogo, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static void ShowWarningMessageForOwner(IWin32Window owner, string message)
		{
			// Passing the owner makes the box modal to that window.
			MessageBox.Show(owner, message, CustomLogo, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static void ShowInformationMessage(string message, bool useLogo)
		{
			if (useLogo)
			{
				ShowInformationMessage(message, CustomLogo);
				return;
			}
			ShowInformationMessage(message);
		}

		public static void ShowInformationMessage(string message, String caption)
		{
			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		#endregion
	}
}
