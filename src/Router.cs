namespace TallyConsoleApplication
{
	internal class Router : TopologyObject
	{
        /// <summary>
		/// seize routers (like Pluto-16000) have the concept of "signal levels" that must match
        /// the source & dest for a given crosspoint to be valid
		/// </summary>
		public override string LevelNames
		{
			// Level names are stored and returned unchanged, unlike Switcher, which always clears
			// them.
			set		{ _crossPointLevels.Levels = value; }
			get		{ return _crossPointLevels.Levels; }
		}
    }

    class PortsTable
    {

    }
}
