/*
 * Names Windows releases by family; Win95 is zero, so an unset value reads as Win95 and not as one
 * of the unknown members.
 */
namespace GarneVio.Client.Shared.SystemCore.Enums
{
    public enum OSVersion
    {
        Win95,
        Win98,
        WinMe,
        WinNT,
        Win2000,
        WinXP,
        Win2003,
        Win2003R2,
        WinVista,
        Win2008,
        Win2008R2,
        Win7,
        Win8,
        Win8Dot1,
        Win2012,
        Win2012R2,
        UnknownNT,
        UnknownWin32,
        WinVistaPreRelease,
        Win10,
    }
}
