/*
 * Drives the LED settings panel for a set of memory modules. The controls edit per-module
 * configurations held in Properties.Settings.Default.Modules, and each change is pushed to the
 * hardware through Ddr4EneGen2. Choosing a module-combo entry sets selectedModules to either one
 * module or the whole list for Sync All. Later handlers write to the modules in that list but read
 * the shown values from the first one. SetModuleToMatchSettings sends a stored configuration to
 * the modules, and SetControlToMatchModule loads one into the controls, turning
 * ControlChangedEnabled off so the handlers it triggers don't write back. Zones are addressed as
 * bit masks, with 0xff meaning all eight, and configurations are saved and loaded with
 * BinaryFormatter through a type-checking binder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using MODAPI;
using MODAPI.Leds;
using MOD.Modules;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Color = System.Drawing.Color;

namespace MOD.Controls.Led
{
    /// <summary>
    /// Interaction logic for Ddr4Gen1.xaml
    /// </summary>
    public partial class Ddr4Gen1 : LedSelector
    {
        /// <summary>
        /// Gate read by the change handlers through ControlChangedEnabled. While it is false,
        /// controls can be updated from code without the new values being sent to the modules or
        /// stored in the configuration.
        /// </summary>
        private bool controlChangedEnabled = true;
        /// <summary>
        /// All modules handed to the control. It is null until the Modules setter runs, and several
        /// handlers test for that before doing anything.
        /// </summary>
        private IList<Module> modules;
        /// <summary>
        /// Modules the current module-combo entry stands for: one module, or the full list for Sync
        /// All. Change handlers send to the modules in it but take the displayed values from index
        /// 0.
        /// </summary>
        private IList<Module> selectedModules;
        /// <summary>
        /// Zone bit mask from the zone combo, where 0xff means all zones. It starts as the Zone 1
        /// bit until cboZones_SelectionChanged stores the combo's value.
        /// </summary>
        private byte selectedZone = 1;
        /// <summary>
        /// Pattern byte last loaded or chosen. The color handler resends it with a new color in
        /// standard mode.
        /// </summary>
        private byte selectedPattern;
        /// <summary>
        /// Mode last applied by SetPatternMode. The color, brightness and speed handlers use it to
        /// decide which part of the configuration to write.
        /// </summary>
        private PatternMode patternMode;
        /// <summary>
        /// Module-combo items keyed by module name, plus the Sync All entry that holds the whole
        /// module list.
        /// </summary>
        private Dictionary<string, IList<Module>> moduleSelection;
        private object uiEventSync = new object();
        /// <summary>
        /// Set once InitializeAllModules has pushed the configuration to the modules, so later
        /// calls return early. cmdOpen_Click clears it to force another run.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Full scale of the pattern speed byte. The speed slider runs opposite to it: a higher
        /// stored speed maps to a lower slider position.
        /// </summary>
        private const int MAX_PATTERN_SPEED = 128;

        /// <summary>
        /// Zone choices with their bit masks. Each zone is one bit, so a zone's array index is log2
        /// of its mask; for example, Zone 3 = 0x04 gives index 2. The zone loops build the mask
        /// back as 2 to the power z.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, byte>> zoneCollection =
            new ObservableCollection<KeyValuePair<string, byte>>
            {
                new KeyValuePair<string, byte>("All Zones", 0xff),
                new KeyValuePair<string, byte>("Zone 1", 0x01),
                new KeyValuePair<string, byte>("Zone 2", 0x02),
                new KeyValuePair<string, byte>("Zone 3", 0x04),
                new KeyValuePair<string, byte>("Zone 4", 0x08),
                new KeyValuePair<string, byte>("Zone 5", 0x10),
                new KeyValuePair<string, byte>("Zone 6", 0x20),
                new KeyValuePair<string, byte>("Zone 7", 0x40),
                new KeyValuePair<string, byte>("Zone 8", 0x80)
        };

        /// <summary>
        /// Pattern names for which the color picker offers no rainbow choice in standard mode.
        /// </summary>
        private const string solidColorPatterns = "Water Wave (Color Blending),Flashing,Static";
        /// <summary>
        /// Pattern names that take no color; the picker and its header are disabled for them.
        /// </summary>
        private const string noColorPatterns = "Color Step";
        /// <summary>
        /// Pattern names whose slider value is a flashing timing, sent with SetTiming.
        /// </summary>
        private const string timingEnabledPatterns = "Flashing";
        /// <summary>
        /// Pattern names whose slider value is a pattern speed, scaled against MAX_PATTERN_SPEED
        /// and sent with SetSpeed.
        /// </summary>
        private const string speedEnabledPatterns = "Shift,Gradient Shift,Fill,Stack,Double Stack,Motion Point,Inside Out,Color Step,Water Wave (Color Blending), Breathing";

        public Ddr4Gen1()
        {
            // Handlers that test ControlChangedEnabled return early while InitializeComponent sets
            // the XAML's initial values, so loading doesn't write anything while modules is still
            // null.
            ControlChangedEnabled = false;

            InitializeComponent();

            ControlChangedEnabled = true;

            // Zone combo items are bound by Key for display and by Value for the mask. Index 0
            // selects All Zones (0xff).
            cboZones.ItemsSource = zoneCollection;
            cboZones.DisplayMemberPath = "Key";
            cboZones.SelectedValuePath = "Value";
            cboZones.SelectedIndex = 0;

            // Passing true also delivers the mouse-up that the slider's thumb and track have
            // already marked handled, so the brightness reaches the configuration.
            sldBrightness.AddHandler(Slider.MouseLeftButtonUpEvent, new MouseButtonEventHandler(sldBrightness_MouseUp), true);
        }

        /// <summary>
        /// Setting it to true first blocks for the 10 ms sleep in WaitForUiEventsToFinish; setting
        /// it to false takes effect at once.
        /// </summary>
        private bool ControlChangedEnabled
        {
            get
            {
                return controlChangedEnabled;
            }
            set
            {
                if (value == true)
                {
                    WaitForUiEventsToFinish();
                }
                controlChangedEnabled = value;
            }
        }

        private void LedSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscriptions are made on Loaded and removed on Unloaded in matching pairs.
            // SystemEvents is static, so a handler left attached would keep the control reachable
            // and keep being called.
            Properties.Settings.Default.PropertyChanged += Default_PropertyChanged;
            Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        }

        private void LedSelector_Unloaded(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.PropertyChanged -= Default_PropertyChanged;
            Microsoft.Win32.SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
        }

        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the switch of SoftwareClock to on while SyncAll is set matters here. The combo
            // box and the controls are updated through the Dispatcher because the settings change
            // may be raised off the UI thread.
            if (e.PropertyName == "SoftwareClock" && Properties.Settings.Default.SoftwareClock && Properties.Settings.Default.SyncAll)
            {
                Dispatcher.Invoke(() =>
                {
                    cboModules.Text = "Sync All";
                    SyncAll();
                });
            }
        }

        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                if (Properties.Settings.Default.LedsEnabled)
                {
                    tglDisableLights.IsChecked = false;
                    // Switching off clears LedsEnabled; it is kept so that the resume turns the
                    // lights back on.
                    Properties.Settings.Default.LedsEnabled = true;
                }
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                if (Properties.Settings.Default.LedsEnabled)
                {
                    tglDisableLights.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Assigning a non-empty list builds the module-combo items and pushes the stored
        /// configuration to the modules when LEDs are enabled. It then attaches the handlers. A
        /// null or empty list is only stored.
        /// </summary>
        public override IList<Module> Modules
        {
            get
            {
                return modules;
            }
            set
            {
                modules = value;
                if (modules?.Count > 0)
                {
                    moduleSelection = new Dictionary<string, IList<Module>>(modules.Count + 1);
                    foreach (Module module in modules)
                    {
                        // A module whose name is already a key makes Add throw. The exception is
                        // swallowed, so that module gets no entry of its own and appears only
                        // under Sync All.
                        try
                        {
                            moduleSelection.Add(module.Name, new List<Module>() { module });
                        }
                        catch (Exception) { }
                    }
                    // Added last so that InitializeAllModules can select it as index Count - 1.
                    moduleSelection.Add("Sync All", modules);
                    cboModules.ItemsSource = moduleSelection;
                    cboModules.DisplayMemberPath = "Key";
                    cboModules.SelectedValuePath = "Value";

                    if (Properties.Settings.Default.LedsEnabled)
                    {
                        InitializeAllModules();
                    }

                    // These handlers are attached after the optional InitializeAllModules call
                    // above, so toggle, pattern and color changes made while that first load runs
                    // don't reach them.
                    tglPatternMode.Checked += tglPatternMode_Checked;
                    tglPatternMode.Unchecked += tglPatternMode_Unchecked;

                    cboPatterns.SelectionChanged += cboPatterns_SelectionChanged;

                    colorPicker.ColorChanged += ColorPicker_ColorChanged;

                    // The LedsEnabled setting decides both the toggle state and whether the
                    // settings controls are shown.
                    AllControlsVisible = tglDisableLights.IsChecked = Properties.Settings.Default.LedsEnabled;
                }
            }
        }

        /// <summary>
        /// The getter reports only the module combo's state; the setter gives all seven input
        /// controls the same value.
        /// </summary>
        private bool AllControlsIsEnabled
        {
            get
            {
                return cboModules.IsEnabled;
            }
            set
            {
                sldSpeed.IsEnabled = colorPicker.IsEnabled = sldBrightness.IsEnabled = cboZones.IsEnabled = cboPatterns.IsEnabled = tglPatternMode.IsEnabled = cboModules.IsEnabled = value;
            }
        }

        /// <summary>
        /// Hidden keeps the controls' layout space while not drawing them. tglDisableLights isn't
        /// in the list, so it stays visible for turning the lights back on.
        /// </summary>
        private bool AllControlsVisible
        {
            get
            {
                return cboModules.Visibility == Visibility.Visible;
            }
            set
            {
                Visibility visibility = value ? Visibility.Visible : Visibility.Hidden;
                cboModules.Visibility = tglPatternMode.Visibility = cboPatterns.Visibility = cboZones.Visibility = sldBrightness.Visibility = lblSpeed.Visibility = sldSpeed.Visibility = colorPicker.Visibility = headerModule.Visibility = headerPattern.Visibility = headerBrightness.Visibility = headerPatternMode.Visibility = headerZone.Visibility = headerColor.Visibility = cmdRestartPatterns.Visibility = visibility;
            }
        }

        /// <summary>
        /// Sends the stored configuration to the modules once and selects a module-combo entry so
        /// the controls follow. With SyncAll set, the first module's configuration goes to all
        /// modules; otherwise each module gets its own.
        /// </summary>
        private void InitializeAllModules()
        {
            if (modules == null)
            {
                return;
            }
            if (initialized)
            {
                return;
            }
            if (Properties.Settings.Default.SyncAll)
            {
                // If Sync All is already selected, selecting it again raises no SelectionChanged,
                // so SyncAll is called directly. Otherwise the selection change calls it through
                // cboModules_SelectionChanged.
                if (cboModules.SelectedIndex == moduleSelection.Count - 1)
                {
                    SyncAll();
                }
                else
                {
                    cboModules.SelectedIndex = moduleSelection.Count - 1;
                }
            }
            else
            {
                foreach (Module module in modules)
                {
                    SetModuleToMatchSettings(module);
                }
                // Selecting index 0 raises cboModules_SelectionChanged, which loads the first
                // module's settings into the controls. If it is already selected, no event is
                // raised, so the controls are loaded directly.
                if (cboModules.SelectedIndex == 0)
                {
                    SetControlToMatchModule(selectedModules[0]);
                }
                else
                {
                    cboModules.SelectedIndex = 0;
                }
            }
            // Host sync is turned on for all modules whenever SoftwareClock is set, whichever
            // branch ran above.
            if (Properties.Settings.Default.SoftwareClock)
            {
                Ddr4EneGen2.SetHostSyncEnabled(modules, true);
            }
            
            // This is the same tooltip rule as in cboPatterns_SelectionChanged. It is applied here
            // because the pattern combo may have been filled before that handler was attached.
            if (cboPatterns.Text.Contains("Color Blending"))
            {
                colorPicker.ToolTip = Properties.Resources.ResourceManager.GetString("ColorBlendingToolTip");
            }
            else
            {
                colorPicker.ToolTip = null;
            }

            initialized = true;
        }

        /// <summary>
        /// Loads the module's own stored configuration and sends it to that module alone.
        /// </summary>
        private void SetModuleToMatchSettings(Module module)
        {
            IModuleConfiguration configuration = GetConfiguration(module);
            SetModuleToMatchSettings(new List<Module>() { module }, configuration);
        }

        /// <summary>
        /// Sends one configuration to each module in the list, in this order: mode first, then
        /// pattern, color, brightness, timing and speed. config must be non-null, since its members
        /// are read straight away.
        /// </summary>
        private void SetModuleToMatchSettings(IList<Module> modules, IModuleConfiguration config)
        {
            PatternMode patternMode = config.PatternMode;
            Ddr4EneGen2.SetPatternMode(modules, patternMode);
            if (patternMode == PatternMode.Standard)
            {
                byte selectedPattern = config.StandardModeConfiguration.Pattern;
                Color color = config.StandardModeConfiguration.Color;
                // The stored color is compared with the first module's RAINBOW value. On a match
                // the color channels are passed as null, so the pattern is set without a fixed
                // color.
                if (color == modules[0].Leds.RAINBOW)
                {
                    Ddr4EneGen2.SetStandardPattern(modules, selectedPattern, null, null, null, config.StandardModeConfiguration.PatternSpeed);
                }
                else
                {
                    Ddr4EneGen2.SetStandardPattern(modules, selectedPattern, color.R, color.G, color.B, config.StandardModeConfiguration.PatternSpeed);
                }
                // Standard mode applies brightness and timing to selectedZone, the zone combo's
                // current mask, and passes FlashingSpeed for both timing arguments.
                Ddr4EneGen2.SetBrightness(modules, selectedZone, config.StandardModeConfiguration.Brightness, true);
                Ddr4EneGen2.SetTiming(modules, selectedZone, config.StandardModeConfiguration.FlashingSpeed, config.StandardModeConfiguration.FlashingSpeed);
            }
            else
            {
                // User mode first sends the element-0 color and pattern to all zones (0xff). It
                // then overwrites single zones only where the configuration marks the value
                // Individual.
                Color color = config.UserModeConfiguration.Color[0];
                Ddr4EneGen2.SetColor(modules, 0xff, color.R, color.G, color.B);
                Ddr4EneGen2.SetUserPattern(modules, 0xff, config.UserModeConfiguration.Pattern[0]);
                if (config.UserModeConfiguration.ZoneColorSelection == ZoneSelection.Individual)
                {
                    for (int z = 0; z < 8; z++)
                    {
                        color = config.UserModeConfiguration.Color[z];
                        // Zone masks come from 2 to the power z, so z = 0..7 gives 0x01 up to
                        // 0x80, the same bits as zoneCollection. For example, z = 3 addresses
                        // 0x08, which is Zone 4.
                        Ddr4EneGen2.SetColor(modules, (byte)Math.Pow(2.0, z), color.R, color.G, color.B);
                    }
                }
                if (config.UserModeConfiguration.ZonePatternSelection == ZoneSelection.Individual)
                {
                    for (int z = 0; z < 8; z++)
                    {
                        Ddr4EneGen2.SetUserPattern(modules, (byte)Math.Pow(2.0, z), config.UserModeConfiguration.Pattern[z]);
                    }
                }
                // Brightness, timing and speed each take one branch: per-zone values when
                // Individual, otherwise element 0 sent to all zones.
                if (config.UserModeConfiguration.ZoneBrightnessSelection == ZoneSelection.Individual)
                {
                    for (int z = 0; z < 8; z++)
                    {
                        Ddr4EneGen2.SetBrightness(modules, (byte)Math.Pow(2.0, z), config.UserModeConfiguration.Brightness[z], true);
                    }
                }
                else
                {
                    Ddr4EneGen2.SetBrightness(modules, 0xff, config.UserModeConfiguration.Brightness[0], true);
                }
                if (config.UserModeConfiguration.ZoneFlashingSpeedSelection == ZoneSelection.Individual)
                {
                    for (int z = 0; z < 8; z++)
                    {
                        Ddr4EneGen2.SetTiming(modules, (byte)Math.Pow(2.0, z), config.UserModeConfiguration.FlashingSpeed[z], config.UserModeConfiguration.FlashingSpeed[z]);
                    }
                }
                else
                {
                    Ddr4EneGen2.SetTiming(modules, 0xff, config.UserModeConfiguration.FlashingSpeed[0], config.UserModeConfiguration.FlashingSpeed[0]);
                }
                if (config.UserModeConfiguration.ZonePatternSpeedSelection == ZoneSelection.Individual)
                {
                    for (int z = 0; z < 8; z++)
                    {
                        Ddr4EneGen2.SetSpeed(modules, (byte)Math.Pow(2.0, z), config.UserModeConfiguration.PatternSpeed[z], true);
                    }
                }
                else
                {
                    Ddr4EneGen2.SetSpeed(modules, 0xff, config.UserModeConfiguration.PatternSpeed[0], true);
                }
            }
        }

        /// <summary>
        /// Loads the module's stored configuration into the controls. ControlChangedEnabled is
        /// false meanwhile, so the value changes it causes neither reach the modules nor write back
        /// to the configuration. Both exits turn it on again.
        /// </summary>
        private void SetControlToMatchModule(Module module)
        {
            ControlChangedEnabled = false;
            IModuleConfiguration configuration = GetConfiguration(module);
            PatternMode patternMode = configuration.PatternMode;
            tglPatternMode.IsChecked = patternMode == PatternMode.User;
            // SetPatternMode swaps the pattern combo's items to the list for this mode before the
            // stored pattern is selected from it.
            SetPatternMode(patternMode);
            // Get the values that need to be set in the controls
            Color color;
            byte brightness, speed = 0;
            int flashingSpeed;
            if (patternMode == PatternMode.Standard)
            {
                selectedPattern = configuration.StandardModeConfiguration.Pattern;
                color = configuration.StandardModeConfiguration.Color;
                brightness = configuration.StandardModeConfiguration.Brightness;
                flashingSpeed = configuration.StandardModeConfiguration.FlashingSpeed;
                speed = configuration.StandardModeConfiguration.PatternSpeed;
            }
            else
            {
                // In user mode each value is read from element 0 when it applies to all zones,
                // otherwise from the selected zone's index, which is log2 of its mask. For
                // example, selectedZone 0x10 reads index 4.
                if (configuration.UserModeConfiguration.ZonePatternSelection == ZoneSelection.All)
                {
                    selectedPattern = configuration.UserModeConfiguration.Pattern[0];
                }
                else
                {
                    selectedPattern = configuration.UserModeConfiguration.Pattern[(int)Math.Log(selectedZone, 2)];
                }
                if (configuration.UserModeConfiguration.ZoneColorSelection == ZoneSelection.All)
                {
                    color = configuration.UserModeConfiguration.Color[0];
                }
                else
                {
                    color = configuration.UserModeConfiguration.Color[(int)Math.Log(selectedZone, 2)];
                }
                if (configuration.UserModeConfiguration.ZoneBrightnessSelection == ZoneSelection.All)
                {
                    brightness = configuration.UserModeConfiguration.Brightness[0];
                }
                else
                {
                    brightness = configuration.UserModeConfiguration.Brightness[(int)Math.Log(selectedZone, 2)];
                }
                if (configuration.UserModeConfiguration.ZoneFlashingSpeedSelection == ZoneSelection.All)
                {
                    flashingSpeed = configuration.UserModeConfiguration.FlashingSpeed[0];
                }
                else
                {
                    flashingSpeed = configuration.UserModeConfiguration.FlashingSpeed[(int)Math.Log(selectedZone, 2)];
                }
                if (configuration.UserModeConfiguration.ZonePatternSpeedSelection == ZoneSelection.All)
                {
                    speed = configuration.UserModeConfiguration.PatternSpeed[0];
                }
                else
                {
                    speed = configuration.UserModeConfiguration.PatternSpeed[(int)Math.Log(selectedZone, 2)];
                }
            }

            // The stored System.Drawing.Color is converted channel by channel to the WPF color
            // type the picker uses.
            colorPicker.Color = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            cboPatterns.SelectedValue = selectedPattern;
            // GetValueOrDefault yields an empty pair when no pattern is selected, so pattern is
            // then null and the pattern-dependent controls are left as they are. The pattern lists
            // are comma-separated strings tested with Contains, so any name that is a substring
            // of a list counts as a member. For example, "Shift" matches inside "Gradient Shift".
            string pattern = (cboPatterns.SelectedItem as KeyValuePair<string, byte>?).GetValueOrDefault().Key;
            sldBrightness.Value = brightness;
            if (pattern == null)
            {
                ControlChangedEnabled = true;
                return;
            }
            // Pattern-speed patterns map the stored speed onto the slider, inverted. For example,
            // with a slider from 0 to 100, speed 32 gives 100 * (128 - 32) / 128 + 0 = 75, and
            // sldSpeed_ValueChanged turns 75 back into 32.
            if (speedEnabledPatterns.Contains(pattern))
            {
                sldSpeed.Value = ((int)sldSpeed.Maximum - (int)sldSpeed.Minimum) * (MAX_PATTERN_SPEED - speed) / MAX_PATTERN_SPEED + (int)sldSpeed.Minimum;
            }
            else
            {
                // Other patterns show the flashing timing mirrored in the slider range, as value =
                // Maximum + Minimum - timing. This is the inverse of what sldSpeed_ValueChanged
                // sends.
                sldSpeed.Value = sldSpeed.Maximum + sldSpeed.Minimum - flashingSpeed;
            }

            // Rainbow is offered only in standard mode and only for patterns outside
            // solidColorPatterns. The speed slider is enabled for timing or speed patterns and
            // disabled for the rest.
            colorPicker.RainbowEnabled = patternMode == PatternMode.Standard && !solidColorPatterns.Contains(pattern);
            headerColor.IsEnabled = colorPicker.IsEnabled = !noColorPatterns.Contains(pattern);
            lblSpeed.IsEnabled = sldSpeed.IsEnabled = timingEnabledPatterns.Contains(pattern) | speedEnabledPatterns.Contains(pattern);
            ControlChangedEnabled = true;
        }

        /// <summary>
        /// Finds the stored configuration by module name. It returns null when no entry has that
        /// name, and two modules sharing a name share the first matching entry.
        /// </summary>
        private IModuleConfiguration GetConfiguration(Module module)
        {
            return Properties.Settings.Default.Modules.Where(x => x.Name == module.Name).FirstOrDefault();
        }

        /// <summary>
        /// Sends a new color to the selected modules and stores it. The call is ignored while
        /// ControlChangedEnabled is false, so colors loaded by SetControlToMatchModule aren't
        /// written back.
        /// </summary>
        private void ColorPicker_ColorChanged(System.Windows.Media.Color color)
        {
            if (!ControlChangedEnabled)
            {
                return;
            }
            Color newColor = Color.FromArgb(color.A, color.R, color.G, color.B);
            // Picking rainbow resends the current pattern with null color channels, but only in
            // standard mode with a pattern selected. In user mode nothing is sent to the modules
            // for it.
            if (color == colorPicker.RAINBOW)
            {
                Dispatcher.Invoke(() =>
                {
                    if (!tglPatternMode.IsChecked && cboPatterns.SelectedItem != null)
                    {
                        IModuleConfiguration moduleConfig = GetConfiguration(selectedModules[0]);
                        Ddr4EneGen2.SetStandardPattern(selectedModules, selectedPattern, null, null, null, moduleConfig.StandardModeConfiguration.PatternSpeed);
                    }
                });
            }
            else
            {
                // A plain color in standard mode resends the whole pattern with the new color,
                // using the first module's stored speed. In user mode only the selected zone's
                // color is set.
                if (patternMode == PatternMode.Standard)
                {
                    IModuleConfiguration moduleConfig = GetConfiguration(selectedModules[0]);
                    Ddr4EneGen2.SetStandardPattern(selectedModules, selectedPattern, color.R, color.G, color.B, moduleConfig.StandardModeConfiguration.PatternSpeed);
                }
                else
                {
                    Ddr4EneGen2.SetColor(selectedModules, selectedZone, color.R, color.G, color.B);
                }
            }
            // Storing follows the same mode split. In user mode, all zones (0xff) fills every
            // element of Color and marks the selection All. A single zone writes only its index
            // and marks the selection Individual, which SetModuleToMatchSettings then sends per
            // zone.
            if (patternMode == PatternMode.Standard)
            {
                foreach (var module in selectedModules)
                {
                    IModuleConfiguration moduleConfig = GetConfiguration(module);
                    moduleConfig.StandardModeConfiguration.Color = newColor;
                }
            }
            else
            {
                if (selectedZone == 0xff)
                {
                    foreach (var module in selectedModules)
                    {
                        IModuleConfiguration moduleConfig = GetConfiguration(module);
                        moduleConfig.UserModeConfiguration.ZoneColorSelection = ZoneSelection.All;
                        for (int i = 0; i < moduleConfig.UserModeConfiguration.Color.Length; i++)
                        {
                            moduleConfig.UserModeConfiguration.Color[i] = newColor;
                        }
                    }
                }
                else
                {
                    foreach (var module in selectedModules)
                    {
                        IModuleConfiguration moduleConfig = GetConfiguration(module);
                        moduleConfig.UserModeConfiguration.ZoneColorSelection = ZoneSelection.Individual;
                        moduleConfig.UserModeConfiguration.Color[(int)Math.Log(selectedZone, 2)] = newColor;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the color and speed controls for the new pattern even while
        /// ControlChangedEnabled is false, and only after that returns before sending or storing. A
        /// cleared selection, as when the items are swapped, ends the handler at the null check.
        /// </summary>
        private void cboPatterns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboPatterns.SelectedValue == null)
            {
                return;
            }

            string pattern = (cboPatterns.SelectedItem as KeyValuePair<string, byte>?).GetValueOrDefault().Key;
            if (pattern.Contains("Color Blending"))
            {
                colorPicker.ToolTip = Properties.Resources.ResourceManager.GetString("ColorBlendingToolTip");
            }
            else
            {
                colorPicker.ToolTip = null;
            }

            colorPicker.RainbowEnabled = patternMode == PatternMode.Standard && !solidColorPatterns.Contains(pattern);

            colorPicker.IsEnabled = headerColor.IsEnabled = !noColorPatterns.Contains(pattern);

            // The slider value is reloaded from the first selected module's configuration for the
            // kind of value the new pattern uses. It uses the same inverted mappings as
            // SetControlToMatchModule.
            if (speedEnabledPatterns.Contains(pattern))
            {
                int speed;
                IModuleConfiguration moduleConfig = GetConfiguration(selectedModules[0]);
                if (tglPatternMode.IsChecked)
                {
                    if (moduleConfig.UserModeConfiguration.ZonePatternSpeedSelection == ZoneSelection.All)
                    {
                        speed = moduleConfig.UserModeConfiguration.PatternSpeed[0];
                    }
                    else
                    {
                        speed = moduleConfig.UserModeConfiguration.PatternSpeed[(int)Math.Log(selectedZone, 2)];
                    }
                }
                else
                {
                    speed = moduleConfig.StandardModeConfiguration.PatternSpeed;
                }
                sldSpeed.Value = ((int)sldSpeed.Maximum - (int)sldSpeed.Minimum) * (MAX_PATTERN_SPEED - speed) / MAX_PATTERN_SPEED + (int)sldSpeed.Minimum;
            }
            else
            {
                int speed;
                IModuleConfiguration moduleConfig = GetConfiguration(selectedModules[0]);
                if (tglPatternMode.IsChecked)
                {
                    if (moduleConfig.UserModeConfiguration.ZoneFlashingSpeedSelection == ZoneSelection.All)
                    {
                        speed = moduleConfig.UserModeConfiguration.FlashingSpeed[0];
                    }
                    else
                    {
                        speed = moduleConfig.UserModeConfiguration.FlashingSpeed[(int)Math.Log(selectedZone, 2)];
                    }
                }
                else
                {
                    speed = moduleConfig.StandardModeConfiguration.FlashingSpeed;
                }
                sldSpeed.Value = sldSpeed.Maximum + sldSpeed.Minimum - speed;
            }

            lblSpeed.IsEnabled = sldSpeed.IsEnabled = timingEnabledPatterns.Contains(pattern) | speedEnabledPatterns.Contains(pattern);

            if (!ControlChangedEnabled)
            {
                return;
            }

            // The selected value is the pattern byte from the Key/Value pair bound in
            // SetPatternMode.
            selectedPattern = (byte)cboPatterns.SelectedValue;

            // User mode sets the pattern only for the selected zone mask. Standard mode resends
            // the pattern with the picker's current color, or with null channels when the picker
            // shows rainbow.
            if (tglPatternMode.IsChecked)
            {
                Ddr4EneGen2.SetUserPattern(selectedModules, selectedZone, selectedPattern);
            }
            else
            {
                IModuleConfiguration moduleConfig = GetConfiguration(selectedModules[0]);
                System.Windows.Media.Color windowsColor = colorPicker.Color;
                if (windowsColor == colorPicker.RAINBOW)
                {
                    Ddr4EneGen2.SetStandardPattern(selectedModules, selectedPattern, null, null, null, moduleConfig.StandardModeConfiguration.PatternSpeed);
                }
                else
                {
                    Ddr4EneGen2.SetStandardPattern(selectedModules, selectedPattern, windowsColor.R, windowsColor.G, windowsColor.B, moduleConfig.StandardModeConfiguration.PatternSpeed);
                }
            }

            // As in the color handler, 0xff fills every zone's pattern and marks All, while a
            // single zone stores at its log2 index and marks Individual.
            if (tglPatternMode.IsChecked)
            {
                if (selectedZone == 0xff)
                {
                    foreach (var module in selectedModules)
                    {
                        IModuleConfiguration moduleConfig = GetConfiguration(module);
                        moduleConfig.UserModeConfiguration.ZonePatternSelection = ZoneSelection.All;
                        for (int i = 0; i < moduleConfig.UserModeConfiguration.Pattern.Length; i++)
                        {
                            moduleConfig.UserModeConfiguration.Pattern[i] = selectedPattern;
                        }
                    }
                }
                else
                {
                    foreach (var module in selectedModules)
                    {
                        IModuleConfiguration moduleConfig = GetConfiguration(module);
                        moduleConfig.UserModeConfiguration.ZonePatternSelection = ZoneSelection.Individual;
                        moduleConfig.UserModeConfiguration.Pattern[(int)Math.Log(selectedZone, 2)] = selectedPattern;
                    }
                }
            }
            else
            {
                foreach (var module in selectedModules)
                {
                    IModuleConfiguration moduleConfig = GetConfiguration(module);
                    moduleConfig.StandardModeConfiguration.Pattern = selectedPattern;
                }
            }


        }

        /// <summary>
        /// Changing the zone reloads the controls from that zone's stored values; nothing is sent
        /// to the modules. The null and empty check covers a change made before any module entry is
        /// selected.
        /// </summary>
        private void cboZones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!ControlChangedEnabled)
            {
                return;
            }
            selectedZone = (byte)cboZones.SelectedValue;
            if (selectedModules != null && selectedModules.Count > 0)
            {
                SetControlToMatchModule(selectedModules[0]);
            }
        }

        /// <summary>
        /// Sends each intermediate brightness to the modules while the slider moves. Storing the
        /// value is left to sldBrightness_MouseUp.
        /// </summary>
        private void sldBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!ControlChangedEnabled)
            {
                return;
            }

            byte brightness = (byte)sldBrightness.Value;

            Ddr4EneGen2.SetBrightness(selectedModules, selectedZone, brightness, true);
        }

        /// <summary>
        /// Stores the final brightness once the button is released. In standard mode that is one
        /// value per module; in user mode it is all zones or the selected zone's index, as in the
        /// other handlers.
        /// </summary>
        private void sldBrightness_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!ControlChangedEnabled)
            {
                return;
            }

            byte brightness = (byte)sldBrightness.Value;

            if (patternMode == PatternMode.Standard)
            {
                foreach (var module in selectedModules)
                {
                    IModuleConfiguration moduleConfig = GetConfiguration(module);
                    moduleConfig.StandardModeConfiguration.Brightness = brightness;
                }
            }
            else
            {
                if (selectedZone == 0xff)
                {
                    foreach (var module in selectedModules)
                    {
                        IModuleConfiguration moduleConfig = GetConfiguration(module);
                        moduleConfig.UserModeConfiguration.ZoneBrightnessSelection = ZoneSelection.All;
                        for (int i = 0; i < moduleConfig.UserModeConfiguration.Brightness.Length; i++)
                        {
                            moduleConfig.UserModeConfiguration.Brightness[i] = brightness;
                        }
                    }
                }
                else
                {
                    foreach (var module in selectedModules)
                    {
                        IModuleConfiguration moduleConfig = GetConfiguration(module);
                        moduleConfig.UserModeConfiguration.ZoneBrightnessSelection = ZoneSelection.Individual;
                        moduleConfig.UserModeConfiguration.Brightness[(int)Math.Log(selectedZone, 2)] = brightness;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the slider position into either a flashing timing or a pattern speed, depending
        /// on which list holds the current pattern, then sends and stores it. A pattern in neither
        /// list does nothing.
        /// </summary>
        private void sldSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (modules == null)
            {
                return;
            }

            if (!ControlChangedEnabled)
            {
                return;
            }

            string pattern = (cboPatterns.SelectedItem as KeyValuePair<string, byte>?).GetValueOrDefault().Key;
            if (timingEnabledPatterns.Contains(pattern))
            {
                // Timing mirrors the slider and is raised to at least 250, so this handler sends
                // and stores no timing below 250. For example, with a slider from 0 to 1000, value
                // 900 gives 0 + 1000 - 900 = 100, which is sent as 250.
                int speed = (int)sldSpeed.Maximum + (int)sldSpeed.Minimum - (int)sldSpeed.Value;
                if (speed < 250)
                {
                    speed = 250;
                }
                Ddr4EneGen2.SetTiming(selectedModules, selectedZone, speed, speed);

                if (patternMode == PatternMode.Standard)
                {
                    foreach (var module in selectedModules)
                    {
                        IModuleConfiguration moduleConfig = GetConfiguration(module);
                        moduleConfig.StandardModeConfiguration.FlashingSpeed = speed;
                    }
                }
                else
                {
                    if (selectedZone == 0xff)
                    {
                        foreach (var module in selectedModules)
                        {
                            IModuleConfiguration moduleConfig = GetConfiguration(module);
                            moduleConfig.UserModeConfiguration.ZoneFlashingSpeedSelection = ZoneSelection.All;
                            for (int i = 0; i < moduleConfig.UserModeConfiguration.FlashingSpeed.Length; i++)
                            {
                                moduleConfig.UserModeConfiguration.FlashingSpeed[i] = speed;
                            }
                        }
                    }
                    else
                    {
                        foreach (var module in selectedModules)
                        {
                            IModuleConfiguration moduleConfig = GetConfiguration(module);
                            moduleConfig.UserModeConfiguration.ZoneFlashingSpeedSelection = ZoneSelection.Individual;
                            moduleConfig.UserModeConfiguration.FlashingSpeed[(int)Math.Log(selectedZone, 2)] = speed;
                        }
                    }
                }
            }
            else if (speedEnabledPatterns.Contains(pattern))
            {
                // The arithmetic is integer: the slider at Minimum gives 128 and at Maximum gives
                // 0, so the result fits in a byte. For example, with a range of 0 to 100, value 75
                // gives 128 - 75 * 128 / 100 = 128 - 96 = 32.
                byte speed = (byte)(MAX_PATTERN_SPEED - ((int)sldSpeed.Value - (int)sldSpeed.Minimum) * MAX_PATTERN_SPEED / ((int)sldSpeed.Maximum - (int)sldSpeed.Minimum));
                Ddr4EneGen2.SetSpeed(selectedModules, selectedZone, speed, true);

                if (patternMode == PatternMode.Standard)
                {
                    foreach (var module in selectedModules)
                    {
                        IModuleConfiguration moduleConfig = GetConfiguration(module);
                        moduleConfig.StandardModeConfiguration.PatternSpeed = speed;
                    }
                }
                else
                {
                    if (selectedZone == 0xff)
                    {
                        foreach (var module in selectedModules)
                        {
                            IModuleConfiguration moduleConfig = GetConfiguration(module);
                            moduleConfig.UserModeConfiguration.ZonePatternSpeedSelection = ZoneSelection.All;
                            for (int i = 0; i < moduleConfig.UserModeConfiguration.PatternSpeed.Length; i++)
                            {
                                moduleConfig.UserModeConfiguration.PatternSpeed[i] = speed;
                            }
                        }
                    }
                    else
                    {
                        foreach (var module in selectedModules)
                        {
                            IModuleConfiguration moduleConfig = GetConfiguration(module);
                            moduleConfig.UserModeConfiguration.ZonePatternSpeedSelection = ZoneSelection.Individual;
                            moduleConfig.UserModeConfiguration.PatternSpeed[(int)Math.Log(selectedZone, 2)] = speed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switching to user mode rewrites the mode in each selected module's configuration, sends
        /// the first module's configuration to all of them and reloads the controls.
        /// ControlChangedEnabled stays false for the whole conversion, so the control updates it
        /// causes don't re-enter the handlers.
        /// </summary>
        private void tglPatternMode_Checked(object sender, RoutedEventArgs e)
        {
            if (!ControlChangedEnabled)
            {
                return;
            }

            ControlChangedEnabled = false;

            // Convert all to user mode
            foreach(var module in selectedModules)
            {
                IModuleConfiguration moduleConfig = GetConfiguration(module);
                moduleConfig.PatternMode = PatternMode.User;
                // The picker offers no rainbow in user mode, so a rainbow first color is replaced
                // in every zone by the module's Leds.Color.
                if (moduleConfig.UserModeConfiguration.Color[0] == module.Leds.RAINBOW)
                {
                    for (int i = 0; i < moduleConfig.UserModeConfiguration.Color.Length; i++)
                    {
                        moduleConfig.UserModeConfiguration.Color[i] = module.Leds.Color;
                    }
                }
            }

            SetPatternMode(PatternMode.User);
            SetModuleToMatchSettings(selectedModules, GetConfiguration(selectedModules[0]));
            SetControlToMatchModule(selectedModules[0]);
            ControlChangedEnabled = true;
        }

        /// <summary>
        /// Switching to standard mode takes the same steps as tglPatternMode_Checked. It guards
        /// against re-entry by disabling the toggle instead of clearing ControlChangedEnabled.
        /// SetPatternMode turns the toggle on again partway through, and the last line does so once
        /// more.
        /// </summary>
        private void tglPatternMode_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!ControlChangedEnabled)
            {
                return;
            }

            headerPatternMode.IsEnabled = tglPatternMode.IsEnabled = false;

            // Convert all to standard mode
            foreach (var module in selectedModules)
            {
                IModuleConfiguration moduleConfig = GetConfiguration(module);
                moduleConfig.PatternMode = PatternMode.Standard;
            }

            SetPatternMode(PatternMode.Standard);
            SetModuleToMatchSettings(selectedModules, GetConfiguration(selectedModules[0]));
            SetControlToMatchModule(selectedModules[0]);

            headerPatternMode.IsEnabled = tglPatternMode.IsEnabled = true;
        }

        /// <summary>
        /// Records the mode and gives the pattern combo the matching pattern list. The zone combo
        /// is usable only in user mode, since standard mode stores single values rather than
        /// per-zone ones.
        /// </summary>
        private void SetPatternMode(PatternMode mode)
        {
            headerZone.IsEnabled = cboZones.IsEnabled = (mode == PatternMode.User);

            patternMode = mode;
            if (mode == PatternMode.Standard)
            {
                cboPatterns.ItemsSource = Ddr4EneGen2.StandardPatterns;
            }
            else
            {
                cboPatterns.ItemsSource = Ddr4EneGen2.UserPatterns;
            }
            cboPatterns.DisplayMemberPath = "Key";
            cboPatterns.SelectedValuePath = "Value";

            
            headerPatternMode.IsEnabled = tglPatternMode.IsEnabled = true;
        }

        /// <summary>
        /// Runs on every module-combo change, with no ControlChangedEnabled check. An entry with
        /// more than one module is treated as Sync All. With a single installed module, Sync All
        /// also holds one module and takes the single-module path.
        /// </summary>
        private void cboModules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedModules = (IList<Module>)cboModules.SelectedValue;
            if (selectedModules.Count > 1)
            {
                cmdRestartPatterns.IsEnabled = true;
                SyncAll();
            }
            else
            {
                cmdRestartPatterns.IsEnabled = false;
                // The controls are loaded from the module's configuration before that
                // configuration is sent to the module.
                SetControlToMatchModule(selectedModules[0]);
                SetModuleToMatchSettings(selectedModules[0]);
            }
            // The SyncAll setting is written here, and InitializeAllModules reads it to choose the
            // entry the next time it runs.
            Properties.Settings.Default.SyncAll = selectedModules.Count > 1;
        }

        /// <summary>
        /// Sends the first selected module's configuration to all selected modules and loads it
        /// into the controls. cmdRestartPatterns_Click calls only this.
        /// </summary>
        private void SyncAll()
        {
            if (modules == null)
            {
                return;
            }
            SetModuleToMatchSettings(selectedModules, GetConfiguration(selectedModules[0]));
            SetControlToMatchModule(selectedModules[0]);
        }

        /// <summary>
        /// Blocks the calling thread for 10 ms. It is called each time ControlChangedEnabled is set
        /// to true.
        /// </summary>
        private void WaitForUiEventsToFinish()
        {
            Thread.Sleep(10);
        }

        /// <summary>
        /// Turning the lights off sets brightness 0 on all zones of every module without touching
        /// the stored brightness values, so turning them on can restore them.
        /// </summary>
        private void tglDisableLights_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!ControlChangedEnabled)
            {
                return;
            }
            Ddr4EneGen2.SetBrightness(modules, 0xff, 0x00, true);

            AllControlsVisible = false;
            Properties.Settings.Default.LedsEnabled = false;
        }

        /// <summary>
        /// Turning the lights on runs InitializeAllModules, which does nothing once initialized. It
        /// then restores each module's stored brightness directly through module.Leds, per zone
        /// where user mode stores Individual values.
        /// </summary>
        private void tglDisableLights_Checked(object sender, RoutedEventArgs e)
        {
            if (!ControlChangedEnabled || modules == null)
            {
                return;
            }

            InitializeAllModules();

            foreach (var module in modules)
            {
                IModuleConfiguration moduleConfig = GetConfiguration(module);
                if (moduleConfig.PatternMode == PatternMode.Standard)
                {
                    module.Leds.SetBrightness(0xff, moduleConfig.StandardModeConfiguration.Brightness, true);
                }
                else
                {
                    if (moduleConfig.UserModeConfiguration.ZoneBrightnessSelection == ZoneSelection.Individual)
                    {
                        for (int i = 0; i < 8; i++)
                        {
                            module.Leds.SetBrightness((byte)Math.Pow(2.0, i), moduleConfig.UserModeConfiguration.Brightness[i], true);
                        }
                    }
                    else
                    {
                        module.Leds.SetBrightness(0xff, moduleConfig.UserModeConfiguration.Brightness[0], true);
                    }

                }
            }

            AllControlsVisible = true;
            // Reloading the controls uses selectedModules, which is set only after a module-combo
            // entry has been chosen.
            SetControlToMatchModule(selectedModules[0]);
            Properties.Settings.Default.LedsEnabled = true;
        }

        private void cmdRestartPatterns_Click(object sender, RoutedEventArgs e)
        {
            SyncAll();
        }

        /// <summary>
        /// Writes the whole configuration collection to the chosen file with BinaryFormatter.
        /// FileMode.Create replaces an existing file.
        /// </summary>
        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "Jalrevel files (*.bxp)|*.bxp";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                IFormatter formatter = new BinaryFormatter();
                using (Stream stream = new FileStream(saveFileDialog1.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    formatter.Serialize(stream, Properties.Settings.Default.Modules);
                }
            }
        }

        /// <summary>
        /// Loads a configuration collection from a file and sends it to the modules.
        /// </summary>
        private void cmdOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Jalrevel files (*.bxp)|*.bxp";
            openFileDialog.FilterIndex = 2;
            openFileDialog.RestoreDirectory = true;


            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                IFormatter formatter = new BinaryFormatter();
                // The binder decides which types the stream may create. A rejected type ends
                // Deserialize with a SerializationException, which the catch below shows as a
                // message.
                formatter.Binder = new ModuleSettingsBinder();
                using (Stream stream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The loaded collection replaces all module configurations. A file that can't
                    // be read as one leaves them as they are.
                    try
                    {
                        Properties.Settings.Default.Modules = (ObservableCollection<IModuleConfiguration>)formatter.Deserialize(stream);
                    }
                    catch (Exception exception)
                    {
                        System.Windows.MessageBox.Show(exception.Message);
                    }
                }
            }
            // Clearing the flag makes InitializeAllModules run again. It sends the configuration
            // to the modules whether a file was loaded, the load failed, or the dialog was
            // cancelled.
            initialized = false;
            InitializeAllModules();
        }

        /// <summary>
        /// Maps each type name in the stream to a type and refuses any type that IsAllowed rejects.
        /// </summary>
        private sealed class ModuleSettingsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType with throwOnError false returns null for a name that can't be
                // resolved, and that case is rejected like a disallowed type.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not allowed in settings file: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Checks a type recursively: arrays by their element type, generic types by their
            /// definition and every type argument, and others by kind or assembly. For example,
            /// List&lt;Color&gt;[] passes through the array, then through List&lt;&gt; with Color.
            /// Dictionary&lt;string, int&gt; fails because its definition isn't listed.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    // Besides the two collection definitions, nested types declared inside
                    // ObservableCollection<> are also accepted.
                    bool allowedDefinition = definition == typeof(ObservableCollection<>)
                        || definition == typeof(List<>)
                        || (definition.IsNested && definition.DeclaringType == typeof(ObservableCollection<>));
                    return allowedDefinition && type.GetGenericArguments().All(IsAllowed);
                }
                // Color here is System.Drawing.Color through the using alias. Any type from this
                // control's assembly or from Module's assembly is accepted.
                return type.IsPrimitive
                    || type.IsEnum
                    || type == typeof(string)
                    || type == typeof(Color)
                    || type.Assembly == typeof(Ddr4Gen1).Assembly
                    || type.Assembly == typeof(Module).Assembly;
            }
        }
    }
}
