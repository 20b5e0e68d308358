/*
 * Contract for loading and saving settings of one type.
 */
using System;

namespace GarneVio.Entities.Settings
{
    /// <summary>
    /// Returns a function, not a string, so the location is worked out only when that function
    /// runs.
    /// </summary>
    public delegate Func<string> SettingLocationProviderHandler();

    public interface ISettingsEngine<TSettingsType>
    {
        TSettingsType Settings { get; }
        void Load();
        void Save();
    }
}
