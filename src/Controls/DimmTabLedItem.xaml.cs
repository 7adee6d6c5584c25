/*
 * Builds an LED tab for one or more modules, giving the first module to the base tab and all of
 * them to the LED selector.
 */
using System.Collections.Generic;
using System.Drawing;
using MOD.Controls.Led;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MODAPI;
using MODAPI.SPD;
using Colors = System.Drawing.Color;

namespace MOD.Controls {
    /// <summary>
    ///   Interaction logic for DimmTabLedItem.xaml
    /// </summary>
    public partial class DimmTabLedItem : DimmTabItem {
        public DimmTabLedItem() { InitializeComponent(); }
        /// <summary>
        /// An empty list fails at modules[0]. With one module the header shows that module's name;
        /// with several it shows "Sync All".
        /// </summary>
        public DimmTabLedItem(IList<Module> modules) : base(modules[0]) {
            InitializeComponent();
            ledSelector.Modules = modules;
            if (modules.Count == 1)
                header.Label.Text = modules[0].Name;
            else
                header.Label.Text = "Sync All";
        }
    }
}
