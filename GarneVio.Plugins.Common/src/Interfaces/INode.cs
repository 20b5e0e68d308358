namespace GarneVio.Plugins.Common.Interfaces
{
    /// <summary>
    /// Represents nodes used by plugins
    /// </summary>
    public interface INode
    {
        string Name { get; set; }

        string FullPath { get; set; }

        bool IsChecked { get; set; }

        bool IsEnabled { get; set; }
    }
}
