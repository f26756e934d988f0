using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Indicator output whose state comes from a control expression. It is either a user-typed raw
    /// control or the MonitorControl's expression, and the user text takes priority.
    /// </summary>
    public abstract class StatusIndicatorOutputs : TableEntry, IMonitorControl
    {
        protected MonitorControl monitorControl;
        protected MonitorControl originalStyleControl;

        protected DescriptiveExpression _rawExpression;
        protected string _rawControl;

        // indicator only:
        // reference to a receiver virtual GPI (if configured) -sent by switcher
        protected StatusIndicatorOutputs _referencedVirtualGPIOutput;

        private RichEdit50 userRawControlRTF = new RichEdit50();

        private string _address;
        private string _size;
        private TallyArea _tallyArea;
        private bool _outputTriggered;
        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;
        private string _displayColor;
        private LiveStatus _liveDisplay;
        public StatusIndicatorOutputs()
        {
            _rawExpression = new DescriptiveExpression();
            _size = "1";  // one character by default
            _referencedVirtualGPIOutput = null;  // none assigned by default as of release 11.8.9

            userRawControlRTF.Font = new Font("Tahoma", 9);
            userRawControlRTF.Multiline = false;
        }

        public override void CopyTo(TableEntry e)
        {
            // Shallow copy: the copy shares the same MonitorControl and expression objects as
            // the source, so editing one changes both; the RTF box text is copied into its own.
            base.CopyTo(e);
            ((StatusIndicatorOutputs)e).monitorControl = monitorControl;
            ((StatusIndicatorOutputs)e).originalStyleControl = originalStyleControl;
            ((StatusIndicatorOutputs)e)._rawExpression = _rawExpression;
            ((StatusIndicatorOutputs)e)._rawControl = _rawControl;
            ((StatusIndicatorOutputs)e)._referencedVirtualGPIOutput = _referencedVirtualGPIOutput;
            ((StatusIndicatorOutputs)e)._address = _address;
            ((StatusIndicatorOutputs)e)._size = _size;
            ((StatusIndicatorOutputs)e)._tallyArea = _tallyArea;
            ((StatusIndicatorOutputs)e).userRawControlRTF.Rtf = userRawControlRTF.Rtf;
            ((StatusIndicatorOutputs)e)._pkType = _pkType;
            ((StatusIndicatorOutputs)e)._displayColor = _displayColor;
        }

        public override string PrimaryKey { get { return this.Name; } set { Name = value; } }
        public PrimaryKeyType PrimaryKeyType { get { return _pkType; } }

        public string UserDefinedRawControl 
        { 
            get 
            {
                return _rawControl;
            }
            set 
            {
                // First, while _rawControl is null, expression don't change
                _rawExpression.SetExpression(value);
                _rawControl = value;
                userRawControlRTF.Text = value;
                UpdateRawExpression();
            }
        }

        public string RTFUserDefinedRawControl
        {
            get
            {
                return userRawControlRTF.Rtf;
            }
            set
            {
                // Plain text is taken from the RTF box after assignment, so formatting is dropped
                // from the expression.
                userRawControlRTF.Rtf = value;
                // First, while _rawControl is null, uncompiled expression will remain null or default as set in the tsx file.
                _rawExpression.SetExpression(userRawControlRTF.Text);
                _rawControl = userRawControlRTF.Text;
                UpdateRawExpression();
            }
        }

        /// <summary>
        /// Returns the control style name associated with the element's MonitorControl.
        /// </summary>
        public virtual string ControlStyleName
        {
            get
            {
                return monitorControl.ControlStyleName;
            }

            set
            {
                // Parameters are reapplied even when the style name is unchanged, so %TA and %THIS
                // follow the current tally area and object.
                if(monitorControl.ControlStyleName != value)
                {
                    // Assign Style to Control
                    monitorControl.ControlStyleName = value;
                }
                // Apply new parameter values to the Monitor Control (whether or not style has changed)
                // (allows same style in new context)
                ApplyPredefinedObjectParameters(monitorControl);

                // Propagate any new parameters up to the top level (allows description changes to propagate)
                monitorControl.PropagateExpressionParameters();
            }
        }

        /// <summary>
        /// Getter and setter for the primary description of the UMD.
        /// </summary>
        public string ControlDescription
        {
            get
            {
                return monitorControl.ControlDescription;
            }
            set
            {
                monitorControl.ControlDescription = value;
            }
        }

        /// <summary>
        /// Getter and setter for the secondary description of the UMD.
        /// </summary>
        public string SecondaryControlDescription
        {
            get
            {
                return monitorControl.SecondaryControlDescription;
            }
            set
            {
                monitorControl.SecondaryControlDescription = value;
            }
        }

        public string ControlExpression
        {
            set
            {
                monitorControl.GetControlExpressionObject().Expression = value;
                monitorControl.UpdateExpressionObject();
            }
        }

        /// <summary>
        /// Standard getter for the Monitor Control contained within a specific
        /// UMD instance.  Nothing too fancy in this method.
        /// </summary>
        public MonitorControl GetMonitorControl()
        {
            return monitorControl;
        }

        /// <summary>
        /// Assigns the style name, list of parameters and levels to the UMD through its Monitor Control.
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="parameterList"></param>
        /// <param name="hashTable"></param>
        public void AssignStyleNameAndParameters(string styleName, List<ParameterStructure> parameterList, Hashtable hashTable)
        {
            monitorControl.AssignStyleNameAndParameters(styleName, parameterList, hashTable);
        }

        /// <summary>
        /// Checks the current state of the monitor controls expression object and assigns any predefined parameters that have values not currently in the table.
        /// Parameters supported by this function, at the time of writing: %TA, %THIS
        /// </summary>
        public virtual void ApplyPredefinedObjectParameters(MonitorControl mc)
        {
            // %TA and %THIS are updated in place when already present, so existing parameter
            // objects keep their identity; otherwise they are added.
            DescriptiveExpression exp = mc.GetExpressionLevelParameters();
            if(exp.GetParameterHashTable().ContainsKey("%TA"))
            {
                InputParameter ip = (InputParameter)exp.GetParameterHashTable()["%TA"];

                ip.objectReference = _tallyArea;
                ip.objectType = "TallyArea";
            }
            else
            {
                exp.ReassignParameter("%TA", new InputParameter(_tallyArea, "TallyArea"), true);
            }
            if (exp.GetParameterHashTable().ContainsKey("%THIS"))
            {
                InputParameter ip = (InputParameter)exp.GetParameterHashTable()["%THIS"];

                ip.objectReference = this;
                // GPIOutput instances are tagged GPIOUT; every other subclass is tagged CPanelLED.
                if (this is GPIOutput)
                    ip.objectType = "GPIOUT";
                else
                    ip.objectType = "CPanelLED";
            }
            else
            {
                if (this is GPIOutput)
                    exp.ReassignParameter("%THIS", new InputParameter(this, "GPIOUT"), true);
                else
                    exp.ReassignParameter("%THIS", new InputParameter(this, "CPanelLED"), true);
            }
        }

        /// <summary>
        /// Applys UMD object parameters and remote controller parameters, all of which are @GP indexed
        /// </summary>
        public virtual void ApplyPanelAndButtonObjectParameters()
        {
            // do nothing - overridden in inheriting classes that care
        }

        /// <summary>
        /// Method used to return the ControlExpression if one exists for the Monitor Control.
        /// </summary>
        public ControlExpression GetControlExpression()
        {
            return monitorControl.GetControlExpressionObject();
        }

        /// <summary>
        /// Returns the expression level parameters for this UMD by deferring the work to
        /// the MonitorControl object.  Nothing too fancy here.
        /// </summary>
        public DescriptiveExpression GetExpressionLevelParameters()
        {
            return monitorControl.GetExpressionLevelParameters();
        }

        /// <summary>
        /// Returns the secondary description level parameters for this UMD by deferring the work to
        /// the MonitorControl object.  Nothing too fancy here.
        /// </summary>
        public DescriptiveExpression GetSecondaryDescriptionLevelParameters()
        {
            return monitorControl.GetSecondaryDescriptionLevelParameters();
        }

        /// <summary>
        /// Returns the description level parameters for this UMD by deferring the work to
        /// the MonitorControl object.  Nothing too fancy here.
        /// </summary>
        public DescriptiveExpression GetDescriptionLevelParameters()
        {
            return monitorControl.GetDescriptionLevelParameters();
        }

        /// <summary>
        /// Returns the tally map input label parameters for this UMD by deferring the work to
        /// the MonitorControl object.  Nothing too fancy here.
        /// </summary>
        public DescriptiveExpression GetTallyMapInputLabelParameters()
        {
            return monitorControl.GetTallyMapInputLabelParameters();
        }

        /// <summary>
        /// Used to write the Monitor Control attributes into a raw format on-the-fly as part of the expression generation process.
        /// This method should be called before returning the raw expression to the client.
        /// </summary>
        public void UpdateRawExpression()
        {
            // A user raw control takes priority; the monitor expression is copied only when no
            // user text is set.
            if (string.IsNullOrEmpty(UserDefinedRawControl) == true)
            {
                if (monitorControl.GetControlExpressionObject() != null)
                {
                    _rawExpression.SetExpression(monitorControl.GetControlExpressionObject().Expression);
                    foreach (ParameterStructure ps in monitorControl.GetExpressionLevelParameters().GetParameterList())
                    {
                        _rawExpression.ReassignParameter(ps.ParameterName, ps.GetAssociatedInputParameter(), false);
                    }
                    // A clone is used so later edits to the monitor's parameter table do not
                    // change the raw expression's table.
                    Hashtable temp = (Hashtable)monitorControl.GetExpressionLevelParameters().GetParameterHashTable().Clone();
                    _rawExpression.SetParameterHashTable(temp);
                }
                else
                {
                    // Null marks the expression as invalid when the monitor has no control
                    // expression.
                    _rawExpression.SetExpression(null);  // to show that control expression is invalid
                }
            }
        }

        /// <summary>
        /// Property to access and generate the raw expression associated with the Monitor Control.
        /// </summary>
        public string RawExpression { get { return _rawExpression.GetDescription(); } }

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        }

        public string Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        public string TallyArea
        {
            get
            {
                return _tallyArea != null ? _tallyArea.Name : null;
            }
            set
            {
                // Set the Tally Area
                this._tallyArea = Tables.GetMultiCRTallyArea(value);

                // Apply the Tally Area Predefined Parameter (%TA) to the UMD
                ApplyPredefinedObjectParameters(monitorControl);
                monitorControl.PropagateExpressionParameters();
            }
        }

        public virtual void BackupStyleParameters()
        {
            // The backup is a clone, so later style edits do not touch it; restoring assigns that
            // clone back as the live control.
            originalStyleControl = monitorControl.Clone();
        }

        public virtual void RestoreStyleParameters()
        {
            monitorControl = originalStyleControl;
            UpdateRawExpression();

            // inform any active config pages that this UMD tally area has been modified (TSI does revision check)
            frmTallySystem.mainFormControl.UpdateTSIConfiguration(this, "RestoreStyleParameters", (int)TSIItemType.GPIO);

        }

        public MonitorControl GetOriginalStyleControl()
        {
            return originalStyleControl;
        }

        public void ResetOriginalStyleControl()
        {
            // Makes the backup the same object as the live control, so later edits show in both
            // until BackupStyleParameters runs again.
            originalStyleControl = monitorControl;
        }

        public virtual bool TriggeredOutput
        {
            get
            {
                return _outputTriggered;
            }
            set
            {
                _outputTriggered = value;
            }
        }

        // help support code that triggers output based on raw tally arrays (TSI)
        public virtual bool SendVirtualOutput
        {
            get
            {
                // Always returns false and the setter ignores any value.
                return false;  // deprecated - use linking to virtualOutputRequired[] boolean array
            }
            set
            {
            }
        }

        public virtual StatusIndicatorOutputs ReferencedVirtualGPIOutput
        {
            get
            {
                return _referencedVirtualGPIOutput;
            }
            // Setter ignores values; the reference only changes through the field.
            set
            {
                // deprecated - now bound by new parameter type in raw expression parser
            }
        }

        public override string EntryInfo
        {
            get
            {
                return String.Format(
                    "{0}\r\nAddress: {1}\r\nSize: {2}\r\nStyle: {3}\r\nDescription: {4}\r\nTally Area: {5}\r\nRaw Control: {6}\r\nRaw Expression: {7}\r\nColor : {8}\r\n",
                    base.EntryInfo,
                    Address,
                    Size,
                    ControlStyleName,
                    ControlDescription,
                    TallyArea,
                    UserDefinedRawControl,
                    RawExpression,
                    DisplayColor
                );
            }
        }

        public string DisplayColor
        {
            get
            {
                return _displayColor;
            }
            set
            {
                _displayColor = value;
            }
        }
        public LiveStatus LiveDisplay
        {
            get { return _liveDisplay; }
            set { _liveDisplay = value; }
        }
    }
}
