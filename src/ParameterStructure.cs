/*
 * Carries one parameter's settings: its name, priority, required flag, validation code, default
 * text and field delimiter. Reference, Target and NodeType are not stored here but read and
 * written through the attached InputParameter. Swapping that object with SetAssignedInputParameter
 * or ClearAssignedInputParameter therefore changes what those three properties return.
 * CloneParameterList builds a new list of new structures from an existing one.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class ParameterStructure
    {
        /// <summary>
        /// A new instance is required, has priority 0 and empty strings, and owns a fresh
        /// InputParameter so the delegating properties work at once.
        /// </summary>
        public ParameterStructure()
        {
            _parameter = new InputParameter();

            _parameterName = "";
            _validationType = "";
            _defaultText = "";
            _priorityLevel = 0;
            _required = true;
            _fieldDelim = "";
        }
        
        private String   _parameterName;
        private Int32    _priorityLevel;
        private Boolean  _required;
        private String   _validationType;
        private String   _defaultText;
        private String   _fieldDelim;
        private InputParameter  _parameter;
        
        public String ParameterName {
            get { return _parameterName;}
            set { _parameterName = value;}
        }       
        
        public Int32 PriorityLevel {
            get { return _priorityLevel;}
            set { _priorityLevel = value;}
        }
        public String ValidationCode {
            
            get{ return _validationType;}
            set{ _validationType = value;}
        }
        
        public String DefaultText {
            get{ return _defaultText;}
            set{ _defaultText = value;}
        }

        public Boolean Required {
            get { return _required;}
            set { _required = value;}
        }
        
        public String FieldDelimiter {
            get { return _fieldDelim;}
            set { _fieldDelim = value;}
        }
        public Object Reference {
            get { return _parameter.objectReference;}
            set { _parameter.objectReference = value;}
        }


        public String Target {
            get { return _parameter.objectDestination;}
            set { _parameter.objectDestination = value;}
        }
        
        public String NodeType {
            get { return _parameter.objectType;}
            set { _parameter.objectType = value;}
        }

        public void SetAssignedInputParameter(InputParameter iParam)
        {
        	_parameter = iParam;
        }
        
        /// <summary>
        /// Replaces the attached parameter with a new blank one rather than null, so Reference,
        /// Target and NodeType stay readable.
        /// </summary>
        public void ClearAssignedInputParameter()
        {
        	_parameter = new InputParameter();
        }

        public InputParameter GetAssociatedInputParameter()
        {
        	return _parameter;
        }
        
        /// <summary>
        /// Returns a list of the same length and order, with a new ParameterStructure per entry.
        /// Null strings are skipped by the checks, so the new instance keeps its own defaults for
        /// them.
        /// </summary>
        public static List<ParameterStructure> CloneParameterList(List<ParameterStructure> _parameterList)
        {
        	List<ParameterStructure> _parameters = new List<ParameterStructure>();

        	foreach(ParameterStructure pStruct in _parameterList)
        	{
        		ParameterStructure newStruct = new ParameterStructure();
	        	if (pStruct.ParameterName != null)
	        	{
	        		newStruct.ParameterName = (String) pStruct.ParameterName.Clone();
	        	}
	        	if (pStruct.Target != null) 
	        	{
	        		newStruct.Target = (String) pStruct.Target.Clone();
	        	}
	        	if (pStruct.ValidationCode != null)
	        	{
	        		newStruct.ValidationCode = (String) pStruct.ValidationCode.Clone();
	        	}
	        	if (pStruct.NodeType != null)
	        	{
	        		newStruct.NodeType = (String) pStruct.NodeType.Clone();
	        	}
	        	if (pStruct.DefaultText != null)
	        	{
	        		newStruct.DefaultText = (String) pStruct.DefaultText.Clone();
	        	}
	        	newStruct.PriorityLevel = pStruct.PriorityLevel;
	        	// Reference is handed on as the same object, not copied.
	        	newStruct.Reference = pStruct.Reference;
	        	newStruct.Required = pStruct.Required;
	        	if (pStruct.FieldDelimiter != null)
	        	{
	        		newStruct.FieldDelimiter = (String) pStruct.FieldDelimiter.Clone();
	        	}
	        	
	        	// now, clone the control input parameter
	        	if (pStruct.GetAssociatedInputParameter() != null)
        		{
	        		InputParameter newIParam = pStruct.GetAssociatedInputParameter().Clone();
	        		newStruct.SetAssignedInputParameter(newIParam);
        		}
	        	
        		_parameters.Add(newStruct);
        	}
        	return _parameters;       	
        }
    }
}
