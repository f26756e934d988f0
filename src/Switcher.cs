/*
 * Switcher topology object that ignores level names: assigning any value clears the stored levels,
 * and reading always returns empty.
 */
namespace TallyConsoleApplication
{
	internal class Switcher : TopologyObject
	{
        public override string LevelNames  // HD switchers don't support levels
        {
		    set      
            { 
                _crossPointLevels.Levels = "";
            }
		    get      
            { 
                return ""; 
            } 
	    }
    }
}
