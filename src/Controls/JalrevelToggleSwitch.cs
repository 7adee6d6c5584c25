using System.Windows.Controls;

namespace MOD.Controls
{
    /// <summary>
    /// An on/off switch whose IsChecked is a plain bool. Setting it raises Checked or Unchecked
    /// when the state changes.
    /// </summary>
    public class JalrevelToggleSwitch : CheckBox
    {
        public new bool IsChecked
        {
            get { return base.IsChecked == true; }
            set { base.IsChecked = value; }
        }
    }
}
