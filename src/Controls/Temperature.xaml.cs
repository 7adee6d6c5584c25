/*
 * Shows one module's temperature as a bar and a two-decimal label. The display refreshes on module
 * events and is polled only while the control is visible.
 */
using System.Windows;
using System.Windows.Media.Animation;
using MODAPI;

namespace MOD.Controls {
    /// <summary>
    ///   Interaction logic for Temperature.xaml
    /// </summary>
    public partial class Temperature {
        private Module module;

        public Temperature(Module module) {
            this.module = module;
            InitializeComponent();
            this.module.TemperatureChanged += Module_TemperatureChanged;
            header.Text = module.Name;
        }

        /// <summary>
        /// Runs through the Dispatcher so that updates raised off the UI thread can still touch the
        /// controls. The bar shows 100 minus the reading, so 35.5 °C gives 64.5.
        /// </summary>
        private void Module_TemperatureChanged(Module module, decimal temperature) { this.Dispatcher.Invoke(() => { progessTemp.Value = 100 - (double)temperature; lblTemperature.Text = string.Format("{0:0.00} °C", module.Temperature); }); }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e) {

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            progessTemp.Value = 100 - (double)module.Temperature;
            lblTemperature.Text = string.Format("{0:0.00} °C", module.Temperature);
        }

        /// <summary>
        /// Becoming visible sets the module's update rate to 750, and hiding sets it to 0.
        /// </summary>
        private void Grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if ((bool)e.NewValue) {
                module.TemperatureUpdateRate = 750;
            } else {
                module.TemperatureUpdateRate = 0;
            }
        }
    }
}
