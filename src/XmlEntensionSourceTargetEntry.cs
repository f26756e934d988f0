/*
 * Holds one target name and its value as two public fields.
 */
using System.Xml.Serialization;

namespace TallyConsoleApplication
{
    public class XmlEntensionSourceTargetEntry
    {
        public string target;
        public string value;
    }
}
