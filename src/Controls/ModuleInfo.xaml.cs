/*
 * Shows one memory module's details in grids once Module is set. The setter builds label-to-value
 * pairs from the module's SPD data, adding the firmware and LED rows only for modules with LEDs.
 * It then projects the JEDEC timings, and both XMP timing lists when XMP is supported, into
 * TimingRow items for binding. Each XMP grid and its header are hidden when they have no rows.
 */
using System.Collections.Generic;
using System.Linq;
using MOD.Converters;
using MOD.Properties;
using MODAPI;
using MODAPI.SPD;
using System.Windows.Controls;

namespace MOD.Controls {
    /// <summary>
    /// Read-only row holding one speed and four timing values. It is generic, so the grids bind
    /// whatever types the projections pass in.
    /// </summary>
    internal struct TimingRow<T1, T2, T3, T4, T5> {
        public T1 Speed { get; }
        public T2 CL { get; }
        public T3 RCD { get; }
        public T4 RAS { get; }
        public T5 RP { get; }

        public TimingRow(T1 speed, T2 cl, T3 rcd, T4 ras, T5 rp) {
            this.Speed = speed;
            this.CL = cl;
            this.RCD = rcd;
            this.RAS = ras;
            this.RP = rp;
        }
    }

    /// <summary>
    /// Interaction logic for ModuleInfo.xaml
    /// </summary>
    public partial class ModuleInfo : UserControl {
        private Module module;

        public ModuleInfo() { InitializeComponent(); }

        public Module Module {
            get { return module; }
            set {
                module = value;

                // Keys are localized label strings, so Dictionary.Add throws if a lookup returns
                // null or if two labels come out the same.
                var info = new Dictionary<string, string>();
                if (module.HasLeds) {
                    info.Add(Properties.Resources.ResourceManager.GetString("FirmwareLabel"), module.Leds.FirmwareVersion);
                    info.Add(Properties.Resources.ResourceManager.GetString("LedVersionLabel"), $"Gen {module.Spd.Byte[423]}");
                }
                info.Add(Properties.Resources.ResourceManager.GetString("DeviceTypeLabel"), module.Spd.ModuleType.ToString());
                info.Add(Properties.Resources.ResourceManager.GetString("CapacityLabel"), new ByteConverter().Convert(module.Spd.Capacity, typeof(string), null, null).ToString());
                info.Add(Properties.Resources.ResourceManager.GetString("PartNumberLabel"), module.Spd.PartNumber);
                info.Add(Properties.Resources.ResourceManager.GetString("BanksLabel"), module.Spd.Banks.ToString());
                info.Add(Properties.Resources.ResourceManager.GetString("RanksLabel"), module.Spd.Ranks.ToString());
                info.Add(Properties.Resources.ResourceManager.GetString("MemoryBusWidthLabel"), module.Spd.BusWidth.ToString());

                dgInfo.ItemsSource = info;

                // Select is deferred, so the timings are read again each time a grid or Count
                // enumerates the query.
                var jedec = module.Spd.Jedec.Timing.Select(timing => new TimingRow<double, int, int, int, int>(timing.Clock, timing.CAS, timing.RCD, timing.RAS, timing.RPD));
                dgJedec.ItemsSource = jedec;

                if (module.Spd.SupportsXmp) {
                    var xmpCertified = module.Spd.XmpCertified.Timing.Select(profile => new TimingRow<double, int, int, int, int>(profile.Clock, profile.CAS, profile.RCD, profile.RAS, profile.RPD));
                    dgXmp.ItemsSource = xmpCertified;
                    // The sections use Hidden rather than Collapsed, so an empty XMP section keeps
                    // its space in the layout.
                    headerXmp.Visibility = dgXmp.Visibility = xmpCertified.Count() > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

                    // Entries whose Clock is infinite are dropped, so a profile list made only of
                    // such entries hides the extreme section.
                    var xmpExtreme = module.Spd.XmpExtreme.Timing.Where(profile => !double.IsInfinity(profile.Clock)).Select(profile => new TimingRow<double, int, int, int, int>(profile.Clock, profile.CAS, profile.RCD, profile.RAS, profile.RPD));
                    dgExtreme.ItemsSource = xmpExtreme;
                    headerExtreme.Visibility = dgExtreme.Visibility = xmpExtreme.Count() > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                } else {
                    headerXmp.Visibility = dgXmp.Visibility = System.Windows.Visibility.Hidden;
                    headerExtreme.Visibility = dgExtreme.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }
    }
}
