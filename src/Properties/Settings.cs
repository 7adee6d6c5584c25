/*
 * Holds the user-scoped settings in one shared synchronized instance. Each property reads or
 * writes its same-named entry through the base indexer and casts it to the declared type. Save and
 * Reload move the values to and from storage.
 */
using System.Collections.ObjectModel;
using System.Configuration;
using System.Drawing;
using MOD.Modules;

namespace MOD.Properties
{
    /// <summary>
    /// The user's settings, saved between runs.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized on it.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Stored as binary, since XML can't hold the interface the collection is typed on.
        /// </summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Binary)]
        public ObservableCollection<IModuleConfiguration> Modules
        {
            // With no default value attribute, this is null until something is stored, and the
            // cast lets null through.
            get { return (ObservableCollection<IModuleConfiguration>)this["Modules"]; }
            set { this["Modules"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SyncAll
        {
            get { return (bool)this["SyncAll"]; }
            set { this["SyncAll"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool LedsEnabled
        {
            get { return (bool)this["LedsEnabled"]; }
            set { this["LedsEnabled"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SoftwareClock
        {
            get { return (bool)this["SoftwareClock"]; }
            set { this["SoftwareClock"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LogTempToFile
        {
            get { return (bool)this["LogTempToFile"]; }
            set { this["LogTempToFile"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("temperature.csv")]
        public string TemperaturFilePath
        {
            // The string key must equal the property name, because the base class registers each
            // setting under its property name; renaming one without the other breaks the lookup.
            get { return (string)this["TemperaturFilePath"]; }
            set { this["TemperaturFilePath"] = value; }
        }

        /// <summary>
        /// Seconds between two lines of the temperature log.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("5")]
        public int TemperatureFileUpdateRate
        {
            // This is an unboxing cast, so the stored value must be exactly an int; when nothing
            // is saved, the default "5" is converted from text to that type.
            get { return (int)this["TemperatureFileUpdateRate"]; }
            set { this["TemperatureFileUpdateRate"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShowTemperatureWidget
        {
            get { return (bool)this["ShowTemperatureWidget"]; }
            set { this["ShowTemperatureWidget"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100, 100")]
        public Point TemperatureWidgetLocation
        {
            // The default "100, 100" is turned into a System.Drawing.Point by its type converter,
            // giving an X of 100 and a Y of 100.
            get { return (Point)this["TemperatureWidgetLocation"]; }
            set { this["TemperatureWidgetLocation"] = value; }
        }

        /// <summary>
        /// Percent: 0 is opaque, 100 invisible.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int TemperatureWidgetTransparency
        {
            get { return (int)this["TemperatureWidgetTransparency"]; }
            set { this["TemperatureWidgetTransparency"] = value; }
        }
    }
}
