/*
 * Window messages, hit-test flags and item-state masks of the Win32 tree and list views that the
 * explorer sends through ShellDll.SendMessage.
 */
namespace GarneVio.Client.Explorer.Entities
{
    public static class TreeViewMessage
    {
        public const int TVM_SETIMAGELIST = 0x1109;
        public const int TVM_HITTEST = 0x1111;
    }

    public static class ListViewMessage
    {
        public const int LVM_HITTEST = 0x1012;
    }

    public static class TreeViewHitTestFlags
    {
        public const int TVHT_ONITEMSTATEICON = 0x0040;
    }

    public static class ListViewHitTestFlags
    {
        public const int LVHT_ONITEMSTATEICON = 0x0008;
    }

    public static class TreeViewItemState
    {
        public const int TVIS_STATEIMAGEMASK = 0xF000;
    }
}
