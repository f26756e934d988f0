using System;
using System.Collections.Generic;
using System.Drawing;

namespace TallyConsoleApplication
{
	// This object is part of the tally management program.
	// It defines behaviors and properties that are important
	// to the operation of the tally log.  The defining object
	// is a monitoring output device, which etsablishes parameters
	// uniquely linked to the operation of the device.  Resource device
	// and I/O spec are configuration properties.  Position within
	// the destination list of the tally area configures the destination, 
	// and effects sorting of the output within the tally log.
	//
	public class Destination : TallyConsoleApplication.TableEntry, TallyConsoleApplication.ITableEntry, TallyConsoleApplication.IPortDevice, TallyConsoleApplication.IMonitorControl, TallyConsoleApplication.IRawExpression
	{
		// This section provides the private elements of the destination
		// object class.
		//
		private IOSpec _deviceOutput = new IOSpec();
		private string _rawControl;
		/// <summary>
		/// The monitor control looks up style expressions through the filtered output control
		/// table.
		/// </summary>
		private MonitorControl monitorControl = new MonitorControl(Tables.GetOutputControlExpressionFromFilteredTable);
		private MonitorControl originalStyleControl;
		private RichEdit50 userRawControlRTF = new RichEdit50();
		private DescriptiveExpression _rawExpression;
		private System.Guid _uniqueID;
		private PrimaryKeyType _pkType;

		public Destination()
		{
			// The original and current control start as the same object, so changes show in both
			// until BackupStyleParameters clones it.
			originalStyleControl = monitorControl;

			_rawExpression = new DescriptiveExpression();
			userRawControlRTF.Font = new Font("Tahoma", 9);
			userRawControlRTF.Multiline = false;

			_uniqueID = System.Guid.NewGuid();
			_pkType = PrimaryKeyType.UNIQUE_ID; // Destination uses unique ID key type.
		}

		/// <summary>
		/// Only references are copied; both destinations then share the spec, controls and raw
		/// expression, the RTF box text is copied into the copy's own, and the copy keeps the same
		/// unique ID.
		/// </summary>
		public override void CopyTo(TableEntry e)
		{
			base.CopyTo(e);
			Destination dest = (Destination)e;
			dest._deviceOutput = _deviceOutput;
			dest._rawControl = _rawControl;
			dest._rawExpression = _rawExpression;
			dest.monitorControl = monitorControl;
			dest.originalStyleControl = originalStyleControl;
			dest.userRawControlRTF.Rtf = userRawControlRTF.Rtf;

			dest._uniqueID = _uniqueID;
			dest._pkType = _pkType;
		}

		public string GetFallbackName()
		{
			return this.Name;
		}

		public override string UniqueID
		{
			get
			{
				_ = _uniqueID;
				return _uniqueID.ToString();
			}
		}
		public PrimaryKeyType PrimaryKeyType
		{
			get
			{
				return _pkType;
			}
		}

		public void SetControlExpression(ControlExpression ce)
		{
			monitorControl.SetControlExpression(ce);
		}
		public string UserDefinedRawControl
		{
			get { return _rawControl; }
			set 
			{ 
				// The expression is set before UpdateRawExpression runs; when the text is empty,
				// that method replaces it with the expression derived from the style.
				_rawExpression.SetExpression(value);
				_rawControl = value; 
				userRawControlRTF.Text = value;
				UpdateRawExpression();	// note this sets the rawExpression
			}
		}
		public string RTFUserDefinedRawControl
		{
			get { return userRawControlRTF.Rtf; }
			set 
			{ 
				// The RTF box converts the rich text, and its plain Text becomes the raw control.
				userRawControlRTF.Rtf = value; 
				_rawExpression.SetExpression(userRawControlRTF.Text);
				_rawControl = userRawControlRTF.Text;
				UpdateRawExpression();	// note this sets the rawExpression
			}
		}
		public string DeviceOutput
		{
			get
			{
				return _deviceOutput.ToString();
			}
			set
			{
				_deviceOutput.SetIOSpec(value);
			}
		}
		public string AvailableDeviceName
		{
			get
			{
				string strRD = _deviceOutput.ResourceDevice;
				string strLevel = _deviceOutput.Level;
				if (!String.IsNullOrEmpty(strRD))
				{
					if (!String.IsNullOrEmpty(strLevel))
					{
						return strRD + " Level " + strLevel;
					}
					else
					{
						return strRD;
					}
				}
				else
				{
					return "";
				}
			}
			set
			{
				// Value has the form "<device> Level <level>"; "SUN03 Level 0" gives device
				// "SUN03" and level "0".
				if (value != null)
				{	// exaple value: SUN03 Level 0
					int iPos = value.IndexOf(" Level ");
					string strRD = value;
					string strLevel = "";

					// A match at position 0 is not split, so the whole value becomes the device
					// name.
					if (iPos > 0)
					{
						strRD = value.Substring(0, iPos);
						// Skips the 7 characters of " Level ".
						strLevel = value.Substring(iPos + 6+1);
					}
					else
					{
						strRD = value;
					}

					// The current IO is kept while the device and level change.
					_deviceOutput.SetIOSpec(strRD, _deviceOutput.IO, strLevel);
				}
				else
				{
					_deviceOutput.SetIOSpec("");
				}

				Trace.TraceEvent("Destination device output set to " + _deviceOutput?.ToString());
			}
		}
		public string AvailableDeviceIO
		{
			get
			{
				return _deviceOutput.IO;
			}
			set
			{
				_deviceOutput.IO = value;
				Trace.TraceEvent("Destination device output set to " + _deviceOutput?.ToString());
			}
		}
		public PortDevice Port
		{
			get
			{
				if ((_deviceOutput != null) && !String.IsNullOrEmpty(_deviceOutput.ResourceDevice))
				{
					TopologyObject router_switcher = Tables.GetSwitcherRouterEntry(_deviceOutput.ResourceDevice);
					if (router_switcher != null)
					{
						return router_switcher.Port;
					}
				}
				return null;
			}
			set
			{
				// expression / section need to be added to allow users to set the Port for a device that is communicated with through an LTC or similar device
			}
		}
		public string ControlStyleName
		{
			get
			{
				return monitorControl.ControlStyleName;
			}
			set
			{
				// The parameters are applied and propagated even when the style name has not
				// changed.
				if (monitorControl.ControlStyleName != value)
				{
					monitorControl.ControlStyleName = (value);
				}

				// %THIS must point at this destination before parameters are propagated so that
				// expressions refer to it.
				ApplyPredefinedObjectParameters(monitorControl);
				monitorControl.PropagateExpressionParameters();
			}
		}
		public string ControlDescription
		{
			get	
			{ 
				return monitorControl.ControlDescription;
			}
			set { monitorControl.ControlDescription = value; }
		}

		public string ControlExpression
		{
			set
			{
				// Setting the text alone does not update the parsed expression;
				// UpdateExpressionObject must follow.
				monitorControl.GetControlExpressionObject().Expression = value; // This property exists to support usage of the ControlExpression RichTextBox.
				monitorControl.UpdateExpressionObject();
			}
		}
		public MonitorControl GetMonitorControl()
		{
			return monitorControl;
		}
		public ControlExpression GetControlExpression()
		{
			return monitorControl.GetControlExpressionObject();
		}
		public DescriptiveExpression GetSecondaryDescriptionLevelParameters()
		{
			return monitorControl.GetSecondaryDescriptionLevelParameters();
		}
		public DescriptiveExpression GetDescriptionLevelParameters()
		{
			return monitorControl.GetDescriptionLevelParameters();
		}
		public DescriptiveExpression GetExpressionLevelParameters()
		{
			return monitorControl.GetExpressionLevelParameters();
		}
		public DescriptiveExpression GetTallyMapInputLabelParameters()
		{
			return monitorControl.GetTallyMapInputLabelParameters();
		}

		public void UpdateRawExpression()
		{
			// A user raw control takes precedence; only when it is empty is the raw expression
			// derived from the style expression.
			if (String.IsNullOrEmpty(this.UserDefinedRawControl))
			{
				ControlExpression ce = monitorControl.GetControlExpressionObject();
				if (ce != null)
				{
					string rawDescr = ce.Expression;
					List<ParameterStructure> wcList = monitorControl.GetExpressionLevelParameters().GetParameterList();
					_rawExpression.SetExpression(rawDescr);
					foreach (ParameterStructure p in wcList)
					{
						// Each parameter of the style expression is mapped to its associated input
						// parameter.
						_rawExpression.ReassignParameter(p.ParameterName, p.GetAssociatedInputParameter(), false);    //text - control expression parameter
					}
					// The hash table is cloned so that later edits to the style parameters do not
					// change this raw expression.
					System.Collections.Hashtable dupParameterHash = (System.Collections.Hashtable)monitorControl.GetExpressionLevelParameters().GetParameterHashTable().Clone();
					_rawExpression.SetParameterHashTable(dupParameterHash);
				}
				else
				{
					_rawExpression.SetExpression(null); // must update if the derived expression is null
				}
			}
			// otherwise use the untagged rawExpression
		}

		public string RawExpression
		{
			get
			{
				return _rawExpression.GetDescription();
			}
		}
		public Destination This
		{
			get
			{
				return this;
			}
		}
		public string LongNameForTallyArea
		{
			get
			{
				string longName = this.Name;

				// Gives, for example, "Name (IO on DEV Level 2)"; the level part is left out when
				// empty.
				longName += " (" + _deviceOutput.IO + " on " + _deviceOutput.ResourceDevice;
				if (!String.IsNullOrEmpty(_deviceOutput.Level))
				{
					longName += " Level " + _deviceOutput.Level;
				}
				longName += ")";

				return longName;
			}
		}
		public override string ToString()
		{
			if (Name != null)
			{
				return Name;
			}

			return "";
		}

		public void ApplyPredefinedObjectParameters(MonitorControl mc)
		{
			// Apply predefined object parameter - %THIS must refer here to itself.
			DescriptiveExpression expDescription = mc.GetExpressionLevelParameters();
			// An existing %THIS entry is updated in place so other holders of that parameter see
			// this destination.
			if (expDescription.GetParameterHashTable().ContainsKey("%THIS"))
			{
				InputParameter ip = (InputParameter)(expDescription.GetParameterHashTable()["%THIS"]);
				ip.objectReference = this;
				ip.objectType = "Destination";
			}
			else
			{
				expDescription.ReassignParameter("%THIS", new InputParameter(this, "Destination"), true);
			}
		}

		public void BackupStyleParameters()
		{
			// After this call the original control is a separate copy that later edits do not
			// change.
			originalStyleControl = monitorControl.Clone();
		}

		public void RestoreStyleParameters()
		{
			// The style is looked up again by name; if it is no longer in the filtered table, the
			// style is cleared.
			ControlExpression ce = Tables.GetOutputControlExpressionFromFilteredTable(originalStyleControl.ControlStyleName);

			if (ce != null)
			{
				monitorControl.AssignStyleNameAndParameters(ce.Name, originalStyleControl.GetExpressionLevelParameters().GetParameterList(), originalStyleControl.GetExpressionLevelParameters().GetParameterHashTable());
			}
			else
			{
				monitorControl.ControlStyleName = null;
			}

			UpdateRawExpression();	// note this sets the rawExpression
			frmTallySystem.mainFormControl.UpdateTSIConfiguration(this, "RestoreStyleParameters", 448);
		}

		public MonitorControl GetOriginalStyleControl()
		{
			return originalStyleControl;
		}
		public void ResetOriginalStyleControl()
        {
			// Sharing the object again means edits will also change the original until the next
			// backup.
			originalStyleControl = monitorControl;
        }



		public string ResourceDevice
		{
			get
			{
				if (_deviceOutput != null)
				{
					return _deviceOutput.ResourceDevice;
				}
				else
				{
					return null;
				}
			}
		}
		public string Level
		{
			get
			{
				if (_deviceOutput != null)
				{
					return _deviceOutput.Level;
				}
				else
				{
					return null;
				}
			}
		}
		public string IO
		{
			get
			{
				if (_deviceOutput != null)
				{
					return _deviceOutput.IO;
				}
				else
				{
					return null;
				}
			}
		}

		public override string EntryInfo
		{
			get
			{
				return String.Format("{0}\r\nDevice: {1}\r\nDevice Output: {2}\r\nStyle: {3}\r\nDescription: {4}\r\nRaw Control: {5}\r\nRaw Expression: {6}\r\n",
					base.EntryInfo,
					AvailableDeviceName,
					AvailableDeviceIO,
					ControlStyleName,
					ControlDescription,
					UserDefinedRawControl,
					RawExpression);
			}
		}
	}
}
