namespace TallyConsoleApplication
{
    /// <summary>
    /// One session option (the option_data section): a key with its value and a description.
    /// Key acts as the key.
    /// </summary>
    public class OptionParameterEntry
    {
        public string _key;
        public string _value;
        public string _description;

        public OptionParameterEntry()
        {
        }

        public OptionParameterEntry(string key, string value, string description)
        {
            _key = key;
            _value = value;
            _description = description;
        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
}
