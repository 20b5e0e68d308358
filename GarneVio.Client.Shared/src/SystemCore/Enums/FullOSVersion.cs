/*
 * Names individual Windows editions, from the Windows 2000 editions through Server 2012 R2, in
 * finer detail than OSVersion. Unknown is zero, so it is also the default value.
 */
namespace GarneVio.Client.Shared.SystemCore.Enums
{
    public enum FullOSVersion
    {
        Unknown,
        Win2000Professional,
        Win2000Server,
        Win2000AdvancedServer,
        Win2000Datacenter,
        XpHome,
        XpProfessional,
        XpProfessional64,
        Server2003,
        StorageServer2003,
        Server2003R2,
        HomeServer,
        Vista,
        Server2008,
        Seven,
        Server2008R2,
        Eight,
        EightDotOne,
        Server2012,
        Server2012R2
    }
}
