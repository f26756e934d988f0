namespace TallyConsoleApplication
{
    /// <summary>
    /// Per-table interface template of a DynamicTableGridView (looked up by table type in its
    /// interfaceList). No template carries any settings yet.
    /// </summary>
    public class InterfaceTemplate
    {
    }
}
