using System;
using MODAPI.Leds;

namespace MOD.Modules
{
	/// <summary>
	/// The saved LED configuration of one module, in settings and in .bxp profiles.
	/// </summary>
	[Serializable]
	public class ModuleConfiguration : IModuleConfiguration
	{
		/// <summary>
		/// A new configuration starts in standard mode with the default settings of both modes.
		/// </summary>
		public ModuleConfiguration(int systemIndex, string name)
		{
			SystemIndex = systemIndex;
			Name = name;
			PatternMode = PatternMode.Standard;
			StandardModeConfiguration = new StandardModeConfiguration();
			UserModeConfiguration = new UserModeConfiguration();
		}

		public int SystemIndex { get; set; }

		public string Name { get; set; }

		public PatternMode PatternMode { get; set; }

		public StandardModeConfiguration StandardModeConfiguration { get; set; }

		public UserModeConfiguration UserModeConfiguration { get; set; }
	}
}
