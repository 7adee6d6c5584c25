using System.Windows.Controls;

namespace MOD.Controls {
    public partial class ListViewControl : ListView { public ListViewControl() { InitializeComponent(); } }
}
