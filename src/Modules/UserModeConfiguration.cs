using System;
using System.Drawing;
using System.Linq;
using MODAPI.Leds;

namespace MOD.Modules
{
	/// <summary>
	/// User mode: each array holds one entry a zone, index 0 for zone 1 (0x01) to 7 for zone 8
	/// (0x80); each Zone…Selection says whether all zones share entry 0.
	/// </summary>
	[Serializable]
	public class UserModeConfiguration
	{
		public byte[] Pattern { get; set; } = Enumerable.Repeat(Ddr4EneGen2.UserPatterns.First().Value, 8).ToArray();

		public Color[] Color { get; set; } = Enumerable.Repeat(System.Drawing.Color.FromArgb(255, 0, 0), 8).ToArray();

		public byte[] Brightness { get; set; } = Enumerable.Repeat((byte)100, 8).ToArray();

		public int[] FlashingSpeed { get; set; } = Enumerable.Repeat(1000, 8).ToArray();

		public byte[] PatternSpeed { get; set; } = Enumerable.Repeat((byte)64, 8).ToArray();

		public ZoneSelection ZonePatternSelection { get; set; }

		public ZoneSelection ZoneColorSelection { get; set; }

		public ZoneSelection ZoneBrightnessSelection { get; set; }

		public ZoneSelection ZoneFlashingSpeedSelection { get; set; }

		public ZoneSelection ZonePatternSpeedSelection { get; set; }
	}
}
