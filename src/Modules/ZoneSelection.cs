namespace MOD.Modules
{
	/// <summary>
	/// Module option to determine what Zones should be
	/// changed based on a user's selection.
	/// </summary>
	public enum ZoneSelection
	{
		/// <summary>
		/// All zones are to be changed based on a user's selection
		/// </summary>
		All,
	
		/// <summary>
		/// Individual module allows a user to select 
		/// individual zones to change
		/// </summary>
		Individual
	}
}
