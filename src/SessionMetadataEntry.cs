/*
 * Holds one named metadata value for a session as a pair of strings, with FieldName acting as the
 * key. The parameterless constructor leaves both null, and both can be changed after construction.
 */
namespace TallyConsoleApplication
{
    public class SessionMetadataEntry 
    {
        private string _metadataField;     //Key
        private string _metadataValue;

        public SessionMetadataEntry()
        {
            
        }

        public SessionMetadataEntry(string fieldName, string fieldValue)
        {
            _metadataField = fieldName;
            _metadataValue = fieldValue;
        }

        public string FieldName
        {
            get
            {
                return _metadataField;
            }
            set
            {
                _metadataField = value;
            }
        }

        public string Value
        {
            get
            {
                return _metadataValue;
            }
            set
            {
                _metadataValue = value;
            }
        }
    }
}
