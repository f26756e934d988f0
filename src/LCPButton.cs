namespace TallyConsoleApplication
{
    /// <summary>
    /// A button of an LCP panel or profile; it is assigned a profile, a source or a tally area.
    /// </summary>
    public class LCPButton : _PButton
    {
        public LCPButton(_PanelObject panel, _ButtonOverlay overlay)
            : base(panel, overlay)
        {
        }
    }
}
