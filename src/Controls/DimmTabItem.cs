/*
 * Shows a module as a WPF tab whose custom header holds the module's name and a swatch that
 * follows the module's LED colour. The header's strips switch between two theme brushes when the
 * tab is selected. The parameterless constructor builds the header and paints the unselected look.
 * The module overload then sets the swatch and subscribes to LED colour changes, running each
 * update on the UI thread.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using MODAPI;

namespace MOD.Controls
{
    public class DimmTabItem : TabItem
    {
        private SolidColorBrush selectedBrush;
        private SolidColorBrush unselectedBrush;

        protected Module module;

        protected DimmHeaderedContentControl header;

        public DimmTabItem()
        {
            Color control = (Color)FindResource("Control");
            Color controlDark = (Color)FindResource("ControlDark");

            selectedBrush = new SolidColorBrush(controlDark);
            unselectedBrush = new SolidColorBrush(control);

            Header = header = new DimmHeaderedContentControl();
            // Passing null paints the initial unselected look without calling the base routed
            // handler, because OnUnselected skips base when e is null.
            OnUnselected(null);
        }

        public DimmTabItem(Module module) : this()
        {
            this.module = module;

            if (module.HasLeds)
            {
                // Painted as a colour change is, so zero alpha shows the rainbow brush.
                Leds_ColorChanged(module.Leds.Color);

                module.Leds.ColorChanged += Leds_ColorChanged;
            }

            header.Label.Text = module.Name;
        }

        private void Leds_ColorChanged(System.Drawing.Color color)
        {
            // Invoke runs the brush change on the control's dispatcher thread and blocks the
            // caller until it finishes, so ColorChanged can be raised from any thread.
            Dispatcher.Invoke(() =>
            {
                if(color.A == 0)
                {
                    var rainbow = (LinearGradientBrush)this.FindResource("RainbowBrush");
                    header.Color.Fill = rainbow;
                }
                else
                {
                    // Alpha is dropped here, so (128, 255, 0, 0) paints opaque red.
                    header.Color.Fill = new SolidColorBrush(Color.FromRgb(color.R, color.G, color.B));
                }
            });
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            header.TopBorder.Fill = selectedBrush;
            header.Label.Background = selectedBrush;
            header.BottomBorder.Fill = selectedBrush;
            base.OnSelected(e);
        }

        protected override void OnUnselected(RoutedEventArgs e)
        {
            header.TopBorder.Fill = unselectedBrush;
            header.Label.Background = unselectedBrush;
            header.BottomBorder.Fill = unselectedBrush;

            if(e != null)
                base.OnUnselected(e);
        }
    }
}
