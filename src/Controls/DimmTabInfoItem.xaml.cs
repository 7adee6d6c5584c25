/*
 * A tab item that, given a module, binds its info panel to that module and shows the module's name
 * as its header text.
 */
namespace MOD.Controls
{
	using System.Windows.Controls;
	using System.Windows;
	using MODAPI;

	/// <summary>
	/// Interaction logic for DimmTabInfoItem.xaml
	/// </summary>
	public partial class DimmTabInfoItem : TabItem
	{
		public DimmTabInfoItem()
		{
			InitializeComponent();
		}

		public DimmTabInfoItem(Module module)
		{
			this.InitializeComponent();

			moduleInfo.DataContext = module;
			moduleInfo.Module = module;

			HeaderText.Text = module.Name;
		}
	}
}
