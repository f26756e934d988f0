/*
 * Holds the tally map table and its input entries, plus a thin wrapper that evaluates an input's
 * expression. Each TallyMapInput keeps an output device type as a display string, a user-entered
 * raw control in plain and RTF form, and a monitor control whose expression fills one of two
 * DescriptiveExpression objects. Setting the raw control or its RTF form writes the text into both
 * expressions and then re-evaluates the local one. When no raw control is set, evaluation loads
 * the monitor control's expression and parameters instead. TallyMap owns the sortable list of
 * inputs, default styles per device type and checked axis font settings.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
	/// <summary>
	/// One row of a tally map: an output device type, a user-entered raw control and a monitor
	/// control that supplies the expression when no raw control is set.
	/// </summary>
	public class TallyMapInput : TableEntry, ITableEntry, IMonitorControl, IRawExpression
	{
		/// <summary>
		/// Must stay in the same order as outputDeviceTypeStr, because GetOutputDeviceType casts
		/// the array index straight to this enum.
		/// </summary>
		public enum OPDeviceType
		{
			UMD_DEVICE,
			GPI_OUTPUT,
			LED_OUTPUT,
			OUTPUT_CTRL,
			UNKNOWN
		};
		/// <summary>
		/// Each value is a single bit, so several device types can be OR-ed into one mask.
		/// </summary>
		public enum OPDeviceTypeBitmap
		{
			UMD_DEVICE = 0x0001,
			GPI_OUTPUT = 0x0002,
			LED_OUTPUT = 0x0004,
			OUTPUT_CTRL = 0x0008,
			UNKNOWN = 0x0010
		};
		private Guid _uniqueName;
		private PrimaryKeyType _pkType;

		/// <summary>
		/// Display names indexed by OPDeviceType; "n/a" sits at index 4, which is UNKNOWN.
		/// </summary>
		private string[] outputDeviceTypeStr = {"UMD Device", "GPI Output", "RCP LED Output", "Output Control", "n/a"};
		/// <summary>
		/// Stored as the display string, not the enum; any text not in outputDeviceTypeStr reads
		/// back as UNKNOWN.
		/// </summary>
		private string _outputDeviceType;

		private string _rawControl;

		private TallyMap _tallyMap;

		private MonitorControl monitorControl = new MonitorControl (new MonitorControl.SearchTableDelegate (Tables.GetAnyControlExpressionsForTallyMapInputs));
		/// <summary>
		/// Evaluated when the caller passes no DescriptiveExpression; RawExpression and ToString
		/// read this one.
		/// </summary>
		private DescriptiveExpression _localRawExpression = new DescriptiveExpression();
		/// <summary>
		/// Evaluated only when the caller passes a DescriptiveExpression, so RawExpression does not
		/// change after a remote evaluation.
		/// </summary>
		private DescriptiveExpression _remoteRawExpression = new DescriptiveExpression();

		/// <summary>
		/// Holds the RTF form of the raw control; the RTF setter reads its Text back to get the
		/// plain form.
		/// </summary>
		private RichEdit50 userRawControlRTF = new RichEdit50();

		public TallyMapInput () : this(null)
		{
		}
		/// <summary>
		/// tallyMap is null when built through the parameterless constructor. Each instance gets a
		/// fresh GUID, which the UniqueID setter can replace.
		/// </summary>
		public TallyMapInput(TallyMap tallyMap) : base()
		{
			_tallyMap = tallyMap;
			_uniqueName = Guid.NewGuid();
			monitorControl.UseExpression = MonitorControl.ExpressionSelection.SECONDARY;

			userRawControlRTF.Font = new Font ("Tahoma", 9f);
			userRawControlRTF.Multiline = false;
		}

		/// <summary>
		/// e must be a TallyMapInput, or the as-casts yield null and the first assignment throws.
		/// The RTF box itself is not handed over; only its Rtf text is written into the target's
		/// own box.
		/// </summary>
		public override void CopyTo (TableEntry e)
		{
			base.CopyTo (e);
			(e as TallyMapInput)._uniqueName = _uniqueName;
			(e as TallyMapInput)._outputDeviceType = _outputDeviceType;
			(e as TallyMapInput)._rawControl = _rawControl;
			(e as TallyMapInput)._tallyMap = _tallyMap;
			(e as TallyMapInput).monitorControl = monitorControl;
			(e as TallyMapInput)._localRawExpression = _localRawExpression;
			(e as TallyMapInput)._remoteRawExpression = _remoteRawExpression;
			(e as TallyMapInput).userRawControlRTF.Rtf = userRawControlRTF.Rtf;
			(e as TallyMapInput)._pkType = _pkType;
		}

		public override string UniqueID {
			get { return _uniqueName.ToString(); }
			// new Guid throws for a string that is not in a GUID format.
			set { _uniqueName = new Guid (value); }
		}
		public PrimaryKeyType PrimaryKeyType {
			get { return _pkType; }
		}
		/// <summary>
		/// Both expressions get the text before UpdateRawExpression runs. Because the raw control
		/// is then non-empty, evaluation keeps this text rather than loading the monitor control's
		/// expression.
		/// </summary>
		public string UserDefinedRawControl {
			get { return _rawControl; }
			set {
				_localRawExpression.SetExpression (value);
				_remoteRawExpression.SetExpression (value);
				_rawControl = value;
				userRawControlRTF.Text = value;
				UpdateRawExpression();
			}
		}
		/// <summary>
		/// Formatting goes only into the RTF box; _rawControl and both expressions get the plain
		/// Text taken from it.
		/// </summary>
		public string RTFUserDefinedRawControl {
			get { return userRawControlRTF.Rtf; }
			set {
				userRawControlRTF.Rtf = value;
				_localRawExpression.SetExpression (userRawControlRTF.Text);
				_remoteRawExpression.SetExpression (userRawControlRTF.Text);
				_rawControl = userRawControlRTF.Text;
				UpdateRawExpression();
			}
		}

		/// <summary>
		/// The %TM parameter is assigned before PropagateExpressionParameters, so the parameters
		/// that get propagated include it.
		/// </summary>
		public string ControlStyleName {
			get { return monitorControl.ControlStyleName; }
			set {
				monitorControl.ControlStyleName = value;
				ApplyPredefinedObjectParameters (monitorControl);
				monitorControl.PropagateExpressionParameters();
			}
		}
		public string ControlDescription {
			get { return monitorControl.ControlDescription; }
			set { monitorControl.ControlDescription = value; }
		}
		/// <summary>
		/// Write-only: it replaces the control expression text and then calls
		/// UpdateExpressionObject.
		/// </summary>
		public string ControlExpression {
			set {
				monitorControl.GetControlExpressionObject().Expression = value;
				monitorControl.UpdateExpressionObject();
			}
		}
		public MonitorControl GetMonitorControl()
		{
			return(monitorControl);
		}
		public ControlExpression GetControlExpression()
		{
			return(monitorControl.GetControlExpressionObject());
		}
		public DescriptiveExpression GetSecondaryDescriptionLevelParameters()
		{
			return(monitorControl.GetSecondaryDescriptionLevelParameters());
		}
		public DescriptiveExpression GetDescriptionLevelParameters()
		{
			return(monitorControl.GetDescriptionLevelParameters());
		}
		public DescriptiveExpression GetExpressionLevelParameters()
		{
			return(monitorControl.GetExpressionLevelParameters());
		}
		public DescriptiveExpression GetTallyMapInputLabelParameters()
		{
			return(monitorControl.GetTallyMapInputLabelParameters());
		}

		public string OutputDeviceType {
			get { return(_outputDeviceType); }
			set { _outputDeviceType = value; }
		}

		/// <summary>
		/// Maps the parsed device type to its bit, e.g. "GPI Output" gives GPI_OUTPUT and returns
		/// 0x0002.
		/// </summary>
		public int OutputDeviceTypeBitmap {
			get {
				OPDeviceType dType = GetOutputDeviceType();

				if (dType == OPDeviceType.UMD_DEVICE)
					return (int)OPDeviceTypeBitmap.UMD_DEVICE;
				else if (dType == OPDeviceType.GPI_OUTPUT)
					return (int)OPDeviceTypeBitmap.GPI_OUTPUT;
				else if (dType == OPDeviceType.LED_OUTPUT)
					return (int)OPDeviceTypeBitmap.LED_OUTPUT;
				else if (dType == OPDeviceType.OUTPUT_CTRL)
					return (int)OPDeviceTypeBitmap.OUTPUT_CTRL;
				else
					return (int)OPDeviceTypeBitmap.UNKNOWN;
			}
		}

		public TallyMap TallyMap {
			get { return(_tallyMap); }
			set { _tallyMap = value; }
		}

		/// <summary>
		/// Case-sensitive linear search. "n/a" is skipped, which makes no difference because the
		/// fallback is also UNKNOWN; a null or unknown string returns UNKNOWN.
		/// </summary>
		public OPDeviceType GetOutputDeviceType()
		{
			for (int i=0; i<outputDeviceTypeStr.Length; i++) {
				if (outputDeviceTypeStr[i] == OutputDeviceType && i != (int)OPDeviceType.UNKNOWN)
					return (OPDeviceType)i;
			}
			return(OPDeviceType.UNKNOWN);
		}
		/// <summary>
		/// Passing UNKNOWN stores "n/a"; a cast value outside 0..4 throws IndexOutOfRangeException.
		/// </summary>
		public void SetOutputDeviceType(OPDeviceType deviceType)
		{
			OutputDeviceType = outputDeviceTypeStr[(int)deviceType];
		}

		/// <summary>
		/// Returns the expression's description and sets evaluatedResult from IsComplete. Any value
		/// the caller passed in evaluatedResult is overwritten.
		/// </summary>
		public string EvaluateRawExpression (DescriptiveExpression de, ref bool evaluatedResult)
		{
			DescriptiveExpression expr;

			if (de != null)
				expr = _remoteRawExpression;
			else
				expr = _localRawExpression;

			// Only an empty raw control makes the monitor control's expression replace what the
			// setters put into expr.
			if (String.IsNullOrEmpty (UserDefinedRawControl)) {
				if (monitorControl.GetControlExpressionObject() != null) {
					// PRIMARY always uses Expression; otherwise SecondaryExpression is used when
					// it is non-empty, falling back to Expression.
					if (monitorControl.UseExpression == MonitorControl.ExpressionSelection.PRIMARY)
						expr.SetExpression (monitorControl.GetControlExpressionObject().Expression);
					else if (!String.IsNullOrEmpty (monitorControl.GetControlExpressionObject().SecondaryExpression))
						expr.SetExpression (monitorControl.GetControlExpressionObject().SecondaryExpression);
					else
						expr.SetExpression (monitorControl.GetControlExpressionObject().Expression);

					// Rebinds each expression-level parameter by name to its associated input
					// parameter.
					foreach (ParameterStructure p in monitorControl.GetExpressionLevelParameters().GetParameterList())
						expr.ReassignParameter (p.ParameterName, p.GetAssociatedInputParameter(), false);
					// A shallow clone, so the caller's % overrides below change this copy and not
					// the monitor control's own table. The overrides are written into it after it
					// is passed to expr.
					Hashtable plistHash = (Hashtable)monitorControl.GetExpressionLevelParameters().GetParameterHashTable().Clone();
					expr.SetParameterHashTable (plistHash);

					if (de != null) {		// reassign any incoming parameters given by routine calling this function
						IDictionaryEnumerator itr = de.GetParameterHashTable().GetEnumerator();
						while (itr.MoveNext()) {
							// Only keys starting with '%' are copied, such as "%TM" set by
							// ApplyPredefinedObjectParameters.
							if (itr.Key.ToString()[0] == '%')		// only copy location type parameters
								plistHash [itr.Key.ToString()] = itr.Value;
						}
					}
				}
				else
					expr.SetExpression (null);
			}

			string st = expr.GetDescription();
			evaluatedResult = expr.IsComplete();
			return(st);
		}

		/// <summary>
		/// Refreshes the local expression after the raw control changes; the completeness flag is
		/// thrown away.
		/// </summary>
		public void UpdateRawExpression ()
		{
			bool eval = false;
			EvaluateRawExpression (null, ref eval);
		}

		public string RawExpression {
			get { return _localRawExpression.GetDescription(); }
		}

		public void ApplyPredefinedObjectParameters (MonitorControl mc)
		{
			// Binds %TM to this input under the "TallyMapInputs" tag at expression level, where
			// EvaluateRawExpression picks it up.
			mc.GetExpressionLevelParameters().ReassignParameter ("%TM", new InputParameter (this, "TallyMapInputs"), true);
		}

		public override string ToString()
		{
			return(Name);
		}

		public void BackupStyleParameters()
		{
		}

		public void RestoreStyleParameters()
		{
		}

		public MonitorControl GetOriginalStyleControl()
		{
			return(monitorControl);
		}

		public void ResetOriginalStyleControl()
		{
		}

		/// <summary>
		/// Appends CRLF-terminated lines to the base text; Raw Expression shows the last local
		/// evaluation.
		/// </summary>
		public override string EntryInfo {
			get { return base.EntryInfo + "\r\n" +
				    "Output Device Type: " + OutputDeviceType + "\r\n" +
				    "Style: " + ControlStyleName + "\r\n" +
				    "Description: " + ControlDescription + "\r\n" +
				    "Raw Control: " + UserDefinedRawControl + "\r\n" +
				    "Raw Expression: " + RawExpression + "\r\n";
			}
		}
	}

	/// <summary>
	/// Layout table that owns the tally map inputs, two hashtables, the main control, default
	/// styles per device type and axis font settings.
	/// </summary>
	public class TallyMap : LayoutTable
	{
		/// <summary>
		/// Exposed through pkTallyMapHash.
		/// </summary>
		private Hashtable _tallyMapHashTable;
		public Hashtable nameTallyMapHash;
		private TallyMapControl _mainTallyMapControl;

		private ControlExpression _defaultUMDTallyMapStyle;
		private ControlExpression _defaultGPITallyMapStyle;
		private ControlExpression _defaultLEDTallyMapStyle;
		private ControlExpression _defaultOpCtlTallyMapStyle;

		private bool _profilePanelCollapsed;

		private string _inputAxisFontName;
		private string _outputAxisFontName;
		private int _inputAxisFontSize;
		private int _outputAxisFontSize;

		private SortableBindingList<TallyMapInput> _tallyMapInputs = new SortableBindingList<TallyMapInput>();

		/// <summary>
		/// Goes through the property setters, so font names are checked and sizes range-checked.
		/// Because _profilePanelCollapsed starts false, setting it to true here calls
		/// SetModifiedSession.
		/// </summary>
		public TallyMap() : base()
		{
			_tallyMapHashTable = new Hashtable();
			nameTallyMapHash = new Hashtable();
			ProfilePanelCollapsed = true;

			InputAxisFontName = "Arial";
			OutputAxisFontName = "Arial";
			InputAxisFontSize = 9;
			OutputAxisFontSize = 9;
		}

		/// <summary>
		/// e must be a TallyMap, or the as-casts yield null and the first assignment throws.
		/// </summary>
		public override void CopyTo (TableEntry e)
		{
			base.CopyTo (e);
			(e as TallyMap)._tallyMapInputs = _tallyMapInputs;
			(e as TallyMap)._tallyMapHashTable = _tallyMapHashTable;
			(e as TallyMap)._mainTallyMapControl = _mainTallyMapControl;
			(e as TallyMap)._defaultUMDTallyMapStyle = _defaultUMDTallyMapStyle;
			(e as TallyMap)._defaultGPITallyMapStyle = _defaultGPITallyMapStyle;
			(e as TallyMap)._defaultLEDTallyMapStyle = _defaultLEDTallyMapStyle;
			(e as TallyMap)._defaultOpCtlTallyMapStyle = _defaultOpCtlTallyMapStyle;
			(e as TallyMap)._profilePanelCollapsed = _profilePanelCollapsed;
			(e as TallyMap)._inputAxisFontName = _inputAxisFontName;
			(e as TallyMap)._inputAxisFontSize = _inputAxisFontSize;
			(e as TallyMap)._outputAxisFontName = _outputAxisFontName;
			(e as TallyMap)._outputAxisFontSize = _outputAxisFontSize;
		}

		/// <summary>
		/// Font substitutes a fallback family for a name it cannot match, so Name differs and
		/// "Arial" is stored. The compare is case-sensitive: "arial" yields Name "Arial", which
		/// differs, so "Arial" is stored anyway. The probe font is disposed right away.
		/// </summary>
		public string InputAxisFontName {
			get { return(_inputAxisFontName); }
			set {
				Font f = new Font (value, 9f);
				if (f.Name == value)
					_inputAxisFontName = f.Name;
				else
					_inputAxisFontName = "Arial";
				f.Dispose();
			}
		}

		public string OutputAxisFontName {
			get { return(_outputAxisFontName); }
			set {
				Font f = new Font (value, 9f);
				if (f.Name == value)
					_outputAxisFontName = f.Name;
				else
					_outputAxisFontName = "Arial";
				f.Dispose();
			}
		}

		/// <summary>
		/// Accepts 8 to 16 inclusive; anything else becomes 9, e.g. 16 stays 16 and 20 becomes 9.
		/// </summary>
		public int InputAxisFontSize {
			get { return(_inputAxisFontSize); }
			set {
				if (value >= 8 && value <= 16)
					_inputAxisFontSize = value;
				else
					_inputAxisFontSize = 9;
			}
		}

		public int OutputAxisFontSize {
			get { return(_outputAxisFontSize); }
			set {
				if (value >= 8 && value <= 16)
					_outputAxisFontSize = value;
				else
					_outputAxisFontSize = 9;
			}
		}

		public SortableBindingList<TallyMapInput> GetTallyMapInputs()
		{
			return(_tallyMapInputs);
		}

		public Hashtable pkTallyMapHash {
			get { return(_tallyMapHashTable); }
			set { _tallyMapHashTable = value; }
		}

		/// <summary>
		/// Returns the first input whose Name and parsed device type both match, or null when none
		/// match.
		/// </summary>
		public TallyMapInput FindTallyMapInput (string tallyMapInputName, TallyMapInput.OPDeviceType outputDeviceType)
		{
			foreach (TallyMapInput mapInput in _tallyMapInputs) {
				if (mapInput.Name == tallyMapInputName && mapInput.GetOutputDeviceType() == outputDeviceType) {
					return (mapInput);
				}
			}
			return (null);
		}

		public void AssociateTallyMapControl (TallyMapControl tallyMapControl)
		{
			_mainTallyMapControl = tallyMapControl;
		}
		public TallyMapControl GetTallyMapControl()
		{
			return(_mainTallyMapControl);
		}
		/// <summary>
		/// Default style for UMD inputs; the inequality check only skips a redundant assignment.
		/// </summary>
		public ControlExpression DefaultUMDTallyMapStyle {
			get { return(_defaultUMDTallyMapStyle); }
			set {
				if (_defaultUMDTallyMapStyle != value) {
					_defaultUMDTallyMapStyle = value;
				}
			}
		}
		public ControlExpression DefaultGPITallyMapStyle {
			get { return(_defaultGPITallyMapStyle); }
			set {
				if (_defaultGPITallyMapStyle != value) {
					_defaultGPITallyMapStyle = value;
				}
			}
		}
		public ControlExpression DefaultLEDTallyMapStyle {
			get { return(_defaultLEDTallyMapStyle); }
			set {
				if (_defaultLEDTallyMapStyle != value) {
					_defaultLEDTallyMapStyle = value;
				}
			}
		}
		public ControlExpression DefaultOpCtlTallyMapStyle {
			get { return(_defaultOpCtlTallyMapStyle); }
			set {
				if (_defaultOpCtlTallyMapStyle != value) {
					_defaultOpCtlTallyMapStyle = value;
				}
			}
		}
		/// <summary>
		/// Only a real change marks the session modified, so setting the same value again has no
		/// side effect.
		/// </summary>
		public bool ProfilePanelCollapsed {
			get { return (_profilePanelCollapsed); }
			set {
				if (_profilePanelCollapsed != value) {
					_profilePanelCollapsed = value;
					frmTallySystem.SetModifiedSession (true, false);
				}
			}
		}
	}

	/// <summary>
	/// Wraps a TallyMapInput so an expression parameter can evaluate it or show its text.
	/// </summary>
	public class TallyMapInputParameterObject
	{
		private TallyMapInput _tallyMapInput;

		public TallyMapInputParameterObject (TallyMapInput mapInput)
		{
			_tallyMapInput = mapInput;
		}

		public TallyMapInput TallyMapInput {
			get { return (_tallyMapInput); }
		}

		/// <summary>
		/// A null input returns an empty string and leaves evaluatedResult as the caller set it.
		/// </summary>
		public string EvaluateExpression (DescriptiveExpression de, ref bool evaluatedResult)
		{
			if (_tallyMapInput != null)
				return(_tallyMapInput.EvaluateRawExpression (de, ref evaluatedResult));
			return("");
		}

		/// <summary>
		/// Shows the last local evaluation, not the user-entered raw control text.
		/// </summary>
		public override string ToString()
		{
			if (_tallyMapInput != null)
				return(_tallyMapInput.RawExpression);
			return("");
		}
	}
}
