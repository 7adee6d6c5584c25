using System.Windows;
using System.Windows.Input;

namespace MOD
{
    /// <summary>
    /// The temperature widget: the modules with a sensor, in a window without chrome that fades
    /// with its Opacity and is dragged anywhere.
    /// </summary>
    public partial class WidgetWindow : Window
    {
        public WidgetWindow()
        {
            InitializeComponent();
            temperatureView.TemperatureModules = App.TemperatureModules;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
