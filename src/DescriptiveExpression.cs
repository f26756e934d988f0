using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace TallyConsoleApplication
{
    /// <summary>
    /// An expression or description text with parameters, and the objects assigned to them.
    ///
    /// A parameter is written in the text as a token in angle brackets: its ID, optionally
    /// followed by a chain of members separated by "." or "->", each member optionally with one
    /// argument in parentheses, e.g. &lt;P1.ioname&gt;, &lt;%TA&gt;, &lt;P2->Resource->Name(0)&gt;.
    /// IDs starting with "%" are predefined parameters that the owning object fills in itself
    /// (%TA tally area, %THIS the object, %DT, %DS, %ID, %PN, %BT, ...). Text in angle brackets
    /// that does not have this form (e.g. comparisons "a &lt; b") is plain text.
    ///
    /// The parameter table (GetParameterHashTable) maps a parameter ID to the InputParameter
    /// assigned to it; it is the one record of the assignments and may be shared between several
    /// expressions (SetParameterHashTable). GetParameterList gives one ParameterStructure per
    /// token, with the assignment of its ID. An ID can carry more than one object: further
    /// objects are kept under "ID#2", "ID#3", ... (AddParameterToTallyMapOutput, several tally
    /// map inputs on one output) and are listed after the token's own entry; their values are
    /// joined with the parameter's FieldDelimiter (default ",").
    ///
    /// GetDescription replaces each token by the value of its assigned object: the assigned
    /// object is wrapped in its expression object (DEsource, DEdestination, DEiospec, ...), the
    /// member chain is followed on it (names compared without case), and the result is the
    /// text reached, or the expression object's DefaultEvaluation / Name. A tally map input
    /// gives its own raw expression evaluated with this expression's "%" parameters. A token
    /// that cannot be resolved stays as it is and makes the expression incomplete (IsComplete).
    /// </summary>
    public class DescriptiveExpression : ICloneable
    {
        private const string TALLY_AREA_PARAMETER = "%TA";
        private const char EXTRA_SEPARATOR = '#';
        private const string DEFAULT_FIELD_DELIMITER = ",";
        private const int MAX_EVALUATION_DEPTH = 16;

        private static readonly Regex TokenRegex = new Regex(
            @"<(%?[A-Za-z_]\w*(?:\([^()<>]*\))?(?:(?:\.|->)[A-Za-z_]\w*(?:\([^()<>]*\))?)*)>",
            RegexOptions.Compiled);
        private static readonly Regex IdRegex = new Regex(@"^%?[A-Za-z_][\w#]*", RegexOptions.Compiled);
        private static readonly Regex SegmentRegex = new Regex(@"^([A-Za-z_]\w*)(?:\(([^()<>]*)\))?$", RegexOptions.Compiled);

        [ThreadStatic]
        private static int _evaluationDepth;

        private string _originalExpression;
        private List<ParameterStructure> _parameterList = new List<ParameterStructure>();
        private Hashtable _parameters = new Hashtable();
        private string _description = "";
        private bool _complete = true;

        public DescriptiveExpression()
        {
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Same text, own parameter list, and an own copy of the parameter table holding the
        /// same InputParameter objects.
        /// </summary>
        public DescriptiveExpression Clone()
        {
            DescriptiveExpression de = new DescriptiveExpression();
            de.SetExpression(_originalExpression);
            de._parameters = (Hashtable)_parameters.Clone();
            de._description = _description;
            de._complete = _complete;
            return de;
        }

        /// <summary>
        /// The text last given to SetExpression, with its tokens.
        /// </summary>
        public string OriginalExpression
        {
            get { return _originalExpression; }
        }

        /// <summary>
        /// Sets the text and rebuilds the parameter list from its tokens. The parameter table is
        /// kept, so assignments of IDs that the new text also uses stay in effect.
        /// </summary>
        public void SetExpression(string expression)
        {
            _originalExpression = expression;
            _parameterList = new List<ParameterStructure>();

            if (!string.IsNullOrEmpty(expression))
            {
                List<string> ids = new List<string>();
                foreach (Match m in TokenRegex.Matches(expression))
                {
                    ParameterStructure ps = new ParameterStructure();
                    ps.ParameterName = m.Groups[1].Value;
                    ps.FieldDelimiter = DEFAULT_FIELD_DELIMITER;
                    _parameterList.Add(ps);

                    string id = GetParameterID(ps.ParameterName);
                    if (!ids.Contains(id))
                        ids.Add(id);
                }

                // Drop order: IDs in natural order ("P2" before "P10"), whatever their order in
                // the text.
                ids.Sort((a, b) => TokenSort.TokenSortCoreByOrderedSequence(a, b));
                foreach (ParameterStructure ps in _parameterList)
                    ps.PriorityLevel = ids.IndexOf(GetParameterID(ps.ParameterName));
            }

            ApplyInputParameters();
        }

        /// <summary>
        /// The ID part of a parameter name: "P1.ioname" gives "P1", "%CS->Name(*)" gives "%CS".
        /// An ID gives itself.
        /// </summary>
        public static string GetParameterID(string parameterName)
        {
            if (parameterName == null)
                return null;
            Match m = IdRegex.Match(parameterName.Trim());
            return m.Success ? m.Value : parameterName.Trim();
        }

        private static string BaseID(string id)
        {
            int idx = id.IndexOf(EXTRA_SEPARATOR);
            return idx > 0 ? id.Substring(0, idx) : id;
        }

        public Hashtable GetParameterHashTable()
        {
            return _parameters;
        }

        /// <summary>
        /// Uses the given table itself (not a copy), so expressions given the same table share
        /// their assignments.
        /// </summary>
        public void SetParameterHashTable(Hashtable parameterTable)
        {
            _parameters = parameterTable ?? new Hashtable();
            ApplyInputParameters();
        }

        /// <summary>
        /// One entry per token of the text, in text order, each with the current assignment of
        /// its ID; entries for the extra objects of an ID ("ID#2", ...) follow. The list is a new
        /// one; its entries are this expression's own.
        /// </summary>
        public List<ParameterStructure> GetParameterList()
        {
            ApplyInputParameters();
            List<ParameterStructure> list = new List<ParameterStructure>(_parameterList);

            List<string> listedIds = new List<string>();
            foreach (ParameterStructure ps in _parameterList)
            {
                string id = GetParameterID(ps.ParameterName);
                if (listedIds.Contains(id))
                    continue;
                listedIds.Add(id);
                foreach (string extraId in GetExtraIDs(id))
                {
                    ParameterStructure extra = new ParameterStructure();
                    extra.ParameterName = extraId;
                    extra.PriorityLevel = ps.PriorityLevel;
                    extra.FieldDelimiter = ps.FieldDelimiter;
                    extra.SetAssignedInputParameter((InputParameter)_parameters[extraId]);
                    list.Add(extra);
                }
            }
            return list;
        }

        /// <summary>
        /// The extra IDs of an ID that are in the parameter table, in number order.
        /// </summary>
        private List<string> GetExtraIDs(string id)
        {
            List<string> extras = new List<string>();
            string prefix = id + EXTRA_SEPARATOR;
            foreach (object key in _parameters.Keys)
            {
                string k = key.ToString();
                if (k.StartsWith(prefix, StringComparison.Ordinal))
                    extras.Add(k);
            }
            extras.Sort((a, b) => TokenSort.TokenSortCoreByOrderedSequence(a, b));
            return extras;
        }

        /// <summary>
        /// Gives every parameter of the list the assignment its ID has in the parameter table
        /// (or an empty one).
        /// </summary>
        public void ApplyInputParameters()
        {
            foreach (ParameterStructure ps in _parameterList)
            {
                InputParameter ip = _parameters[GetParameterID(ps.ParameterName)] as InputParameter;
                if (ip != null)
                    ps.SetAssignedInputParameter(ip);
                else
                    ps.ClearAssignedInputParameter();
            }
        }

        /// <summary>
        /// Brings the evaluated text and the completeness state up to date with the text and
        /// the assignments.
        /// </summary>
        public void UpdateInternalXML()
        {
            Evaluate();
        }

        /// <summary>
        /// Assigns the parameter's ID (the ID of a full parameter name). The table entry is set
        /// in any case; with pad, an ID that no token uses also gets an entry in the parameter
        /// list.
        /// </summary>
        public void ReassignParameter(string parameterName, InputParameter inputParameter, bool pad = false)
        {
            string id = GetParameterID(parameterName);
            if (string.IsNullOrEmpty(id))
                return;

            _parameters[id] = inputParameter;

            bool found = false;
            foreach (ParameterStructure ps in _parameterList)
            {
                if (GetParameterID(ps.ParameterName) == id)
                {
                    ps.SetAssignedInputParameter(inputParameter);
                    found = true;
                }
            }

            if (!found && pad && id.IndexOf(EXTRA_SEPARATOR) < 0)
            {
                ParameterStructure ps = new ParameterStructure();
                ps.ParameterName = parameterName;
                ps.FieldDelimiter = DEFAULT_FIELD_DELIMITER;
                ps.PriorityLevel = _parameterList.Count;
                ps.SetAssignedInputParameter(inputParameter);
                _parameterList.Add(ps);
            }
        }

        /// <summary>
        /// Removes the assignment of the parameter's ID; the parameter stays in the text,
        /// unassigned.
        /// </summary>
        public void RemoveParameter(string parameterName)
        {
            string id = GetParameterID(parameterName);
            if (string.IsNullOrEmpty(id))
                return;

            _parameters.Remove(id);
            foreach (ParameterStructure ps in _parameterList)
            {
                if (GetParameterID(ps.ParameterName) == id)
                    ps.ClearAssignedInputParameter();
            }
        }

        /// <summary>
        /// Assigns a dropped object to the first free parameter (in drop order; "%" parameters
        /// are never drop targets). Returns false when every parameter is taken.
        /// </summary>
        public bool AddParameter(TargetReferenceObject targetObject, string objectType)
        {
            if (targetObject == null)
                return false;

            foreach (string id in GetDropOrderIDs())
            {
                InputParameter ip = _parameters[id] as InputParameter;
                if (ip == null || ip.objectReference == null)
                {
                    ReassignParameter(id, NewInputParameter(targetObject, objectType), false);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// As AddParameter, but a tally map output takes any number of objects: with no free
        /// parameter the object is added to the first parameter that holds an object of the same
        /// type (else the first parameter) under its next extra ID. Returns false only when the
        /// text has no parameter to take it.
        /// </summary>
        public bool AddParameterToTallyMapOutput(TargetReferenceObject targetObject, string objectType)
        {
            if (targetObject == null)
                return false;
            if (AddParameter(targetObject, objectType))
                return true;

            List<string> ids = GetDropOrderIDs();
            if (ids.Count == 0)
                return false;

            string targetId = ids[0];
            foreach (string id in ids)
            {
                InputParameter ip = _parameters[id] as InputParameter;
                if (ip != null && ip.objectType == objectType)
                {
                    targetId = id;
                    break;
                }
            }

            int n = 2;
            while (_parameters.ContainsKey(targetId + EXTRA_SEPARATOR + n))
                n++;
            _parameters[targetId + EXTRA_SEPARATOR + n] = NewInputParameter(targetObject, objectType);
            return true;
        }

        private static InputParameter NewInputParameter(TargetReferenceObject targetObject, string objectType)
        {
            InputParameter ip = new InputParameter(targetObject.reference, objectType);
            ip.objectDestination = targetObject.target;
            return ip;
        }

        private List<string> GetDropOrderIDs()
        {
            List<ParameterStructure> sorted = new List<ParameterStructure>(_parameterList);
            sorted.Sort((a, b) => a.PriorityLevel.CompareTo(b.PriorityLevel));
            List<string> ids = new List<string>();
            foreach (ParameterStructure ps in sorted)
            {
                string id = GetParameterID(ps.ParameterName);
                if (!id.StartsWith("%") && !ids.Contains(id))
                    ids.Add(id);
            }
            return ids;
        }

        /// <summary>
        /// The text with every token replaced by its value (see the class summary). An empty or
        /// unset text gives "".
        /// </summary>
        public string GetDescription()
        {
            Evaluate();
            return _description;
        }

        /// <summary>
        /// Whether every token of the text has a value, as of now.
        /// </summary>
        public bool IsComplete()
        {
            Evaluate();
            return _complete;
        }

        /// <summary>
        /// Whether the text uses the tally area parameter %TA.
        /// </summary>
        public bool HasTallyAreaCommand()
        {
            foreach (ParameterStructure ps in _parameterList)
            {
                if (GetParameterID(ps.ParameterName) == TALLY_AREA_PARAMETER)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Whether a tally area is assigned to %TA.
        /// </summary>
        public bool IsTallyAreaParameterComplete()
        {
            InputParameter ip = _parameters[TALLY_AREA_PARAMETER] as InputParameter;
            return ip != null && ip.objectReference != null;
        }

        private void Evaluate()
        {
            if (string.IsNullOrEmpty(_originalExpression))
            {
                _description = "";
                _complete = true;
                return;
            }

            if (_evaluationDepth >= MAX_EVALUATION_DEPTH)
            {
                // A tally map input that leads back here; stop instead of recursing further.
                _description = _originalExpression;
                _complete = false;
                return;
            }

            _evaluationDepth++;
            try
            {
                bool complete = true;
                string text = TokenRegex.Replace(_originalExpression, m =>
                {
                    string value = EvaluateToken(m.Groups[1].Value, ref complete);
                    return value ?? m.Value;
                });
                _description = text;
                _complete = complete;
            }
            finally
            {
                _evaluationDepth--;
            }
        }

        /// <summary>
        /// Value of one token (null when it has none).
        /// </summary>
        private string EvaluateToken(string parameterName, ref bool complete)
        {
            string id = GetParameterID(parameterName);
            string chain = parameterName.Substring(id.Length);

            List<string> ids = new List<string>();
            ids.Add(id);
            ids.AddRange(GetExtraIDs(id));

            List<string> values = new List<string>();
            foreach (string pid in ids)
            {
                InputParameter ip = _parameters[pid] as InputParameter;
                if (ip == null || ip.objectReference == null)
                    continue;

                string value = EvaluateParameter(ip, chain, ref complete);
                if (value != null)
                    values.Add(value);
            }

            if (values.Count == 0)
            {
                complete = false;
                return null;
            }
            return string.Join(DEFAULT_FIELD_DELIMITER, values);
        }

        private string EvaluateParameter(InputParameter ip, string chain, ref bool complete)
        {
            TallyMapInputParameterObject tallyMapInput = ip.objectReference as TallyMapInputParameterObject;
            if (tallyMapInput != null)
            {
                bool evaluated = true;
                string value = tallyMapInput.EvaluateExpression(this, ref evaluated);
                if (!evaluated)
                    complete = false;
                return value;
            }

            object current = WrapReference(ip.objectReference, ip.objectType);
            List<string> segments = SplitChain(chain);
            if (segments == null)
                return null;

            for (int i = 0; i < segments.Count && current != null; i++)
                current = ResolveSegment(current, segments[i], i == segments.Count - 1);

            if (current == null)
                return null;
            return ValueText(current);
        }

        /// <summary>
        /// The expression object for an assigned object; objects without one are used as they
        /// are.
        /// </summary>
        private static object WrapReference(object reference, string objectType)
        {
            if (reference is DEobject) return reference;
            if (reference is Source) return new DEsource((Source)reference);
            if (reference is Destination) return new DEdestination((Destination)reference);
            if (reference is InputDefinition) return new DEinputdefinition((InputDefinition)reference);
            if (reference is IOSpec) return new DEiospec((IOSpec)reference);
            if (reference is TallyArea) return new DEtallyarea((TallyArea)reference);
            if (reference is TallyTypeSpec) return new DEtallytype(((TallyTypeSpec)reference).TallyArea, ((TallyTypeSpec)reference).TallyType);
            if (reference is GPIGroupSpec) return new DEgpi(((GPIGroupSpec)reference).Input);
            if (reference is GlobalExpression) return new DEsubroutine((GlobalExpression)reference);
            if (reference is StatusDeviceControlExpression) return new DEstatusexpression((StatusDeviceControlExpression)reference, objectType);
            if (reference is ControlExpression) return new DEoutputexpression((ControlExpression)reference);
            if (reference is PortDevice) return new DEport((PortDevice)reference);
            if (reference is RCPButton) return new DErcpButton((RCPButton)reference);
            if (reference is RCPPanelObject) return new DErcppanel((RCPPanelObject)reference);
            return reference;
        }

        /// <summary>
        /// ".a.b(1)->c" gives "a", "b(1)", "c"; "" gives an empty list, a malformed chain null.
        /// </summary>
        private static List<string> SplitChain(string chain)
        {
            List<string> segments = new List<string>();
            int pos = 0;
            while (pos < chain.Length)
            {
                if (chain[pos] == '.')
                    pos++;
                else if (chain[pos] == '-' && pos + 1 < chain.Length && chain[pos + 1] == '>')
                    pos += 2;
                else if (pos == 0 && chain[pos] == '(')
                {
                    // An argument right after the ID applies to the object itself.
                    int close = chain.IndexOf(')', pos);
                    if (close < 0)
                        return null;
                    segments.Add(chain.Substring(pos, close - pos + 1));
                    pos = close + 1;
                    continue;
                }
                else
                    return null;

                int end = pos;
                int depth = 0;
                while (end < chain.Length)
                {
                    char c = chain[end];
                    if (c == '(') depth++;
                    else if (c == ')') depth--;
                    else if (depth == 0 && (c == '.' || (c == '-' && end + 1 < chain.Length && chain[end + 1] == '>')))
                        break;
                    end++;
                }
                segments.Add(chain.Substring(pos, end - pos));
                pos = end;
            }
            return segments;
        }

        /// <summary>
        /// Follows one member: "name" or "name(arg)". Returns null when there is no such member
        /// or its value is null.
        /// </summary>
        private static object ResolveSegment(object current, string segment, bool isLast)
        {
            if (segment.StartsWith("("))
                return ApplyIndex(current, segment.Substring(1, segment.Length - 2).Trim());

            Match m = SegmentRegex.Match(segment);
            if (!m.Success)
                return null;
            string name = m.Groups[1].Value;
            bool hasArg = m.Groups[2].Success;
            string arg = hasArg ? m.Groups[2].Value.Trim() : null;

            if (!hasArg)
                return GetMember(current, name, isLast);

            // Name(*) long, Name(0) / Name(2) short, Name(1) I/O name, Name(style_a/style_b).
            if (string.Equals(name, "name", StringComparison.OrdinalIgnoreCase) && current is DEobject)
            {
                DEobject de = (DEobject)current;
                string value = null;
                switch (arg.ToLowerInvariant())
                {
                    case "*": value = de.Long; break;
                    case "0":
                    case "2": value = de.Short; break;
                    case "1": value = de.IOName; break;
                    case "style_a": value = de.StyleA; break;
                    case "style_b": value = de.StyleB; break;
                }
                return value ?? de.Name;
            }

            int index;
            bool isIndex = int.TryParse(arg, out index);
            Type type = current.GetType();
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            foreach (string methodName in new string[] { "Get" + name, name })
            {
                foreach (MethodInfo mi in type.GetMethods(flags))
                {
                    if (!string.Equals(mi.Name, methodName, StringComparison.OrdinalIgnoreCase) || mi.DeclaringType == typeof(object))
                        continue;
                    ParameterInfo[] pars = mi.GetParameters();
                    if (pars.Length != 1)
                        continue;
                    if (pars[0].ParameterType == typeof(int) && isIndex)
                        return mi.Invoke(current, new object[] { index });
                    if (pars[0].ParameterType == typeof(string))
                        return mi.Invoke(current, new object[] { arg });
                }
            }

            // Otherwise the argument indexes the member's value: Resource(1) is the second
            // resource device.
            object member = GetMember(current, name, false);
            return member == null ? null : ApplyIndex(member, arg);
        }

        private static object ApplyIndex(object current, string arg)
        {
            int index;
            if (!int.TryParse(arg, out index))
                return null;
            if (current is DEobject)
                return ((DEobject)current)[index];
            IList list = current as IList;
            if (list != null)
                return (index >= 0 && index < list.Count) ? list[index] : null;
            return null;
        }

        /// <summary>
        /// A property, or a parameterless Get method, of that name. Inside a chain the member
        /// that gives an object to go on with is preferred (Resource-> uses GetResource()); at the
        /// end the text property is preferred.
        /// </summary>
        private static object GetMember(object current, string name, bool isLast)
        {
            Type type = current.GetType();
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

            object propertyValue = null;
            bool propertyFound = false;
            PropertyInfo pi = null;
            try
            {
                pi = type.GetProperty(name, flags);
            }
            catch (AmbiguousMatchException)
            {
                foreach (PropertyInfo p in type.GetProperties(flags))
                {
                    if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) && p.GetIndexParameters().Length == 0 && p.DeclaringType == type)
                        pi = p;
                }
            }
            if (pi != null && pi.GetIndexParameters().Length == 0 && pi.CanRead)
            {
                propertyValue = pi.GetValue(current, null);
                propertyFound = true;
            }

            object methodValue = null;
            bool methodFound = false;
            foreach (MethodInfo mi in type.GetMethods(flags))
            {
                if (string.Equals(mi.Name, "Get" + name, StringComparison.OrdinalIgnoreCase) && mi.GetParameters().Length == 0
                    && mi.ReturnType != typeof(void) && mi.DeclaringType != typeof(object))
                {
                    methodValue = mi.Invoke(current, null);
                    methodFound = true;
                    break;
                }
            }

            if (!isLast && methodFound && !(methodValue is string) && methodValue != null)
                return methodValue;
            if (propertyFound && propertyValue != null)
                return propertyValue;
            return methodFound ? methodValue : null;
        }

        private static string ValueText(object value)
        {
            if (value is string)
                return (string)value;
            DEobject de = value as DEobject;
            if (de != null)
            {
                string text = de.DefaultEvaluation ?? de.Name;
                if (text == null && de.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object))
                    text = de.ToString();
                return text;
            }
            return value.ToString();
        }

        public override string ToString()
        {
            return GetDescription();
        }
    }
}
