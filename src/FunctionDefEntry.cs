using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// One function of the function catalogue (Functions.def) shown by the Function Assistant:
    /// its name, its parameter names in call order, and a description.
    /// </summary>
    public class FunctionDefEntry
    {
        private string _functionName;
        private List<string> _parameters = new List<string>();
        private string _functionLongDescription;

        public FunctionDefEntry()
        {
        }

        public FunctionDefEntry(string functionName, List<string> parameters, string longDescription)
        {
            _functionName = functionName;
            if (parameters != null)
                _parameters = parameters;
            _functionLongDescription = longDescription;
        }

        public string FunctionName
        {
            get { return _functionName; }
            set { _functionName = value; }
        }

        public List<string> Parameters
        {
            get { return _parameters; }
        }

        public string FunctionLongDescription
        {
            get { return _functionLongDescription; }
            set { _functionLongDescription = value; }
        }

        /// <summary>
        /// The call form, e.g. "NAME(a, b)".
        /// </summary>
        public string FunctionUsage
        {
            get { return _functionName + "(" + string.Join(", ", _parameters) + ")"; }
        }

        /// <summary>
        /// The list box shows, and inserts, the function name.
        /// </summary>
        public override string ToString()
        {
            return _functionName;
        }
    }
}
