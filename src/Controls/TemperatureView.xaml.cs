/*
 * Lays out one Temperature control per module in a grid, rebuilt each time the module list is
 * assigned.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MODAPI;

namespace MOD.Controls {
    /// <summary>
    /// Interaction logic for TemperatureView.xaml
    /// </summary>
    public partial class TemperatureView : UserControl {
        private List<Module> temperatureModules;

        public TemperatureView() { InitializeComponent(); }

        public List<Module> TemperatureModules {
            get { return temperatureModules; }

            // Each assignment clears the old controls first, so null leaves the grid empty and
            // setting the same list twice gives fresh controls, each with a 5-unit margin.
            set {
                temperatureModules = value;
                grid.Children.Clear();
                if (temperatureModules == null)
                    return;

                foreach (var module in temperatureModules) {
                    var temperature = new Temperature(module);
                    temperature.Margin = new Thickness(5);
                    grid.Children.Add(temperature);
                }
            }
        }
    }
}
