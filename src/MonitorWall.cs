namespace TallyConsoleApplication
{
    /// <summary>
    /// A monitor wall layout: a named layout table whose grid holds the display objects.
    /// </summary>
    public class MonitorWall : LayoutTable
    {
        public MonitorWall()
            : base()
        {
        }
    }
}
