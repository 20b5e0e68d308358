using GarneVio.Business.RestoreTask;

namespace GarneVio.Client.Facade.Wpf.Resotre
{
    /// <summary>What the restore window restores, which sets the options it shows.</summary>
    public enum RestoreDialogMode
    {
        SingleFile,
        FileSystemItems,
        Folder,
        Database,
        ExchangeEse,
        ExchangeVss,
        Mapi,
        SystemState,
        Efs,
        VMWare,
        HyperV,
        HyperV_VM,
        HyperV_VHD,
        HyperV_Snapshot
    }
}

namespace GarneVio.Client.Wpf.Resotre
{
    using GarneVio.Client.Facade.Wpf.Resotre;

    /// <summary>A part of the restore window that writes its choices into the restore task.</summary>
    public interface IRestoreTaskVisitor
    {
        void Visit(RestoreTask restoreTask, RestoreDialogMode mode);
    }
}
