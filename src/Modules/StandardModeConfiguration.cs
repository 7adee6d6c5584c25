using System;
using System.Drawing;
using System.Linq;
using MODAPI.Leds;

namespace MOD.Modules
{
	/// <summary>
	/// Standard mode: one pattern, colour, brightness and speed for the whole module.
	/// </summary>
	[Serializable]
	public class StandardModeConfiguration
	{
		public byte Pattern { get; set; } = Ddr4EneGen2.StandardPatterns.First().Value;

		/// <summary>
		/// An alpha of 0 (the controller's RAINBOW) means rainbow.
		/// </summary>
		public Color Color { get; set; } = Color.FromArgb(255, 0, 0);

		public byte Brightness { get; set; } = 100;

		/// <summary>
		/// Flashing timing in ms, 250 or more.
		/// </summary>
		public int FlashingSpeed { get; set; } = 1000;

		/// <summary>
		/// Pattern speed from 0 to 128.
		/// </summary>
		public byte PatternSpeed { get; set; } = 64;
	}
}
