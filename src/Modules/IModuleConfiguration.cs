using MODAPI.Leds;

namespace MOD.Modules
{
	/// <summary>
	/// Interface for mode configuration classes.
	/// </summary>
	public interface IModuleConfiguration
	{
		/// <summary>
		/// The index of the system this configuration applies to.
		/// </summary>
		int SystemIndex
		{
			// Every member here needs a setter, so implementations must allow writing each value.
			get;
			set;
		}

		/// <summary>
		/// The name of this configuration to be displayed to the user.
		/// </summary>
		string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the handling of colors for this configuration.
		/// </summary>
		PatternMode PatternMode
		{
			// Both colour configurations are kept side by side; this value picks which one
			// applies.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the configuration for standard PatternMode colors.
		/// </summary>
		StandardModeConfiguration StandardModeConfiguration
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the configuration for UserDefined PatternMode colors.
		/// </summary>
		UserModeConfiguration UserModeConfiguration
		{
			get;
			set;
		}
	}
}
