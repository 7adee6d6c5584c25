/*
 * Initializes a HeaderedContentControl subclass whose appearance comes from its XAML markup.
 */
namespace MOD.Controls
{
	using System.Windows.Controls;
	using System.Windows;

	/// <summary>
	/// Tab-like content control
	/// </summary>
	public partial class DimmHeaderedContentControl : HeaderedContentControl
	{
		public DimmHeaderedContentControl()
		{
			InitializeComponent();
		}
	}
}
