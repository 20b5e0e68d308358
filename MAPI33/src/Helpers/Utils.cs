/*
 * Reports whether the current Windows identity is in the built-in Administrators role, by wrapping
 * that identity in a WindowsPrincipal and asking IsInRole.
 */
using System.Windows.Forms;

using Microsoft.Win32;

using MAPI33;
using MAPI33.Clsid;
using MAPI33.MapiTypes;
using MAPI33.MapiStructures;

using __MAPI33__INTERNALS__;

namespace MAPI33.Helpers {
	public abstract class Utils
	{
		public static bool HasAdminPrivs() { return new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent()).IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator); }
	}
}
