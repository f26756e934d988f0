using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Pairs a target name with its value.
    /// </summary>
    public class XmlEntensionSourceTargetEntry
    {
        public string target;
        public string value;

    }
}
