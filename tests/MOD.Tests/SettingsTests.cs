/*
 * Checks that a module configuration survives a save and reload of the user settings, including
 * values inside the nested standard and user mode objects.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using MOD.Modules;
using MOD.Properties;
using MODAPI.Leds;
using Xunit;

namespace MOD.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ModuleConfigurationsComeBackAfterReload()
        {
            var configuration = new ModuleConfiguration(1, "A1 NEW") { PatternMode = PatternMode.User };
            configuration.StandardModeConfiguration.Brightness = 40;
            configuration.UserModeConfiguration.Color[3] = Color.FromArgb(0, 128, 255);
            configuration.UserModeConfiguration.ZoneColorSelection = ZoneSelection.Individual;
            Settings.Default.Modules = new ObservableCollection<IModuleConfiguration> { configuration };
            // Save writes to the real user settings store, so running this test replaces any saved
            // module list.
            Settings.Default.Save();
            // Clearing the value in memory first proves that the assertions read what Reload
            // brings back from storage, not the object still held.
            Settings.Default.Modules = null;

            Settings.Default.Reload();

            IModuleConfiguration loaded = Assert.Single(Settings.Default.Modules);
            Assert.Equal(1, loaded.SystemIndex);
            Assert.Equal("A1 NEW", loaded.Name);
            Assert.Equal(PatternMode.User, loaded.PatternMode);
            Assert.Equal(40, loaded.StandardModeConfiguration.Brightness);
            Assert.Equal(Color.FromArgb(0, 128, 255), loaded.UserModeConfiguration.Color[3]);
            Assert.Equal(ZoneSelection.Individual, loaded.UserModeConfiguration.ZoneColorSelection);
        }
    }
}
