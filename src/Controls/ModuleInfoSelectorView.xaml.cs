using System.Collections.Generic;
using System.Windows.Controls;
using MODAPI;

namespace MOD.Controls {
    /// <summary>
    /// Interaction logic for ModuleInfoSelectorView.xaml
    /// </summary>
    public partial class ModuleInfoSelectorView : UserControl {
        private List<Module> modules;

        public ModuleInfoSelectorView() { InitializeComponent(); }

        /// <summary>
        /// Setting the list builds one info tab per module, in list order, and selects the first.
        /// </summary>
        public List<Module> Modules {
            get { return modules; }
            set {
                modules = value;
                tabs.Items.Clear();
                foreach (var module in modules) {
                    tabs.Items.Add(new DimmTabInfoItem(module));
                }
                tabs.SelectedIndex = 0;
            }
        }
    }
}
