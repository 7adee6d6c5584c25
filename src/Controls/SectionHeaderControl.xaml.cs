/*
 * Wraps a header text element, exposing its text and keeping its enabled state in step with the
 * control's own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MOD.Controls {
    /// <summary>
    /// Interaction logic for SectionHeaderControl.xaml
    /// </summary>
    public partial class SectionHeaderControl : UserControl {
        public SectionHeaderControl() { InitializeComponent(); }

        public string Text {
            get { return _textinput.Text; }
            set { _textinput.Text = value; }
        }

        /// <summary>
        /// IsEnabled carries a bool, so NewValue is copied straight onto the inner text element.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
            try {
                _textinput.IsEnabled = ((bool)e.NewValue);
            } catch (Exception) {

            }
        }
    }
}
