/*
 * Declares a delegate type for handlers that take a single WPF Color value.
 */
using System.Windows.Media;

namespace MOD.Controls
{
	public delegate void ColorChangedEventHandler(Color color);
}
