/*
 * Represents a GPI output that carries a monitor control whose style comes from the GPI control
 * expression table. It can also hold a GPIOutputUnit that links it to an interface port. Both
 * constructors build the MonitorControl with Tables.GetGPIControlExpressionFromFilteredTable as
 * its lookup and point originalStyleControl at that same instance. ApplyPredefinedObjectParameters
 * writes the port's device type into the control's %DT parameter after the base parameters are
 * applied. RestoreStyleParameters reapplies the stored style and reports the change to the main
 * form. Clone builds a copy that shares one cloneMap with the output unit's clone, so shared or
 * cyclic references are copied once.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Drawing;
using System.Windows.Forms;
using static TallyConsoleApplication.StatusDeviceTemplate;

namespace TallyConsoleApplication
{
    public class GPIOutput : StatusIndicatorOutputs, ICloneable
    {
        private GPIOutputUnit _gpiOutputUnit;
        private bool _sendVirtualOutput;
        // A normal GPIOutput

        public GPIOutput()
        {
            // originalStyleControl is the same object as monitorControl, not a copy, so reading
            // the original style later reads whatever the current control holds.
            monitorControl = new MonitorControl(Tables.GetGPIControlExpressionFromFilteredTable);
            originalStyleControl = monitorControl;
        }

        public GPIOutput(GPIOutputUnit gpiOutputUnit)
        {
            monitorControl = new MonitorControl(Tables.GetGPIControlExpressionFromFilteredTable);
            originalStyleControl = monitorControl;

            _gpiOutputUnit = gpiOutputUnit;
        }

        public GPIOutputUnit GPIOutputUnit
        {
            get { return _gpiOutputUnit; }
            set { _gpiOutputUnit = value; }
        }

        public override void ApplyPredefinedObjectParameters(MonitorControl mc)
        {
            base.ApplyPredefinedObjectParameters(mc);

            // Take care of device type.
            if (this.GPIOutputUnit != null && this.GPIOutputUnit.InterfaceUnit != null
                 && this.GPIOutputUnit.InterfaceUnit.Port != null)
            {
                // The hard cast requires deviceInfo to be a StatusDeviceInfo or null, and any
                // other type throws InvalidCastException here. A null result skips the %DT update
                // and leaves the base parameters as they are.
                StatusDeviceInfo sdi = (StatusDeviceInfo)this.GPIOutputUnit.InterfaceUnit.Port.deviceInfo;
                if (sdi != null)
                {
                    DescriptiveExpression der = mc.GetExpressionLevelParameters();
                    // Replace the %DT node's value.
                    if (der.GetParameterHashTable().ContainsKey("%DT"))
                    {
                        // An existing %DT InputParameter is updated in place; only when the key is
                        // missing is a new one added through ReassignParameter with pad: true.
                        InputParameter ip = (InputParameter)(der.GetParameterHashTable()["%DT"]);
                        ip.objectReference = sdi.DeviceType; // This is an enumeration value.
                        ip.objectType = "Generic";
                    }
                    else
                    {
                        der.ReassignParameter("%DT", new InputParameter(sdi.DeviceType, "Generic"), pad: true);
                    }
                }
            }
        }
        public override void RestoreStyleParameters()
        {
            // The style is looked up by name in the filtered table; when no entry of that name is
            // found, the else branch clears the style name instead of reapplying parameters.
            ControlExpression ce = Tables.GetGPIControlExpressionFromFilteredTable(originalStyleControl.ControlStyleName);
            if (ce != null)
            {
                monitorControl.AssignStyleNameAndParameters(ce.Name,
                    originalStyleControl.GetExpressionLevelParameters().GetParameterList(),
                    originalStyleControl.GetExpressionLevelParameters().GetParameterHashTable());
            }
            else
            {
                // User has deleted the predefined style
                monitorControl.ControlStyleName = null;
            }
            // The raw expression is rebuilt first, so the configuration update that follows runs
            // after the expression reflects the restored or cleared style.
            UpdateRawExpression();
            frmTallySystem.mainFormControl.UpdateTSIConfiguration(this, "RestoreStyleParameters");
        }


        public override bool SendVirtualOutput
        {
            get { return _sendVirtualOutput; }
            set { _sendVirtualOutput = value; }
        }

        public override StatusIndicatorOutputs ReferencedVirtualGPIOutput
        {
            get
            {
                return base.ReferencedVirtualGPIOutput;
            }

            set
            {
                // The setter writes the backing field directly, so any logic in the base class
                // setter does not run, while the getter still goes through the base getter.
                _referencedVirtualGPIOutput = value;
            }
        }

        public object Clone()
        {
            return Clone(new Dictionary<Object, Object>());
        }
        public object Clone(Dictionary<Object, Object> cloneMap = null)
        {

            // Passing null is treated like the parameterless Clone: a fresh map is created, so
            // each top-level clone starts with no recorded objects.
            if (cloneMap == null)
            { cloneMap = new Dictionary<Object, Object>(); }
            // Check if this object is already cloned.
            if (cloneMap.ContainsKey(this))
            {
                return cloneMap[this];
            }
            GPIOutput cloned = new GPIOutput();
            // The new object is registered before any referenced object is cloned, so if cloning
            // the output unit leads back to this output, the map returns this same clone instead
            // of recursing again.
            cloneMap[this] = cloned;
            cloned._name = this._name;
            cloned._sendVirtualOutput = this._sendVirtualOutput;
            cloned._readOnly = this._readOnly;
            cloned._wasReadFromFile = this._wasReadFromFile;
            cloned._renameInProgress = this._renameInProgress;

            cloned.Address = this.Address;
            cloned.Size = this.Size;
            cloned.TallyArea = this.TallyArea;
            cloned.TriggeredOutput = this.TriggeredOutput;
            cloned.DisplayColor = this.DisplayColor;
            // The clone gets its own MonitorControl, with originalStyleControl pointing at it as
            // in the constructors; the style name, descriptions and expression are then set
            // through properties rather than by copying the control object.
            cloned.monitorControl = new MonitorControl(Tables.GetGPIControlExpressionFromFilteredTable);
            cloned.originalStyleControl = cloned.monitorControl;
            cloned.ControlStyleName = this.ControlStyleName;
            cloned.ControlDescription = this.ControlDescription;
            cloned.SecondaryControlDescription = this.SecondaryControlDescription;

            if (this.GetControlExpression() != null)
            {
                cloned.ControlExpression = this.GetControlExpression().Expression;
            }

            cloned._rawControl = this._rawControl;
            cloned._rawExpression = this._rawExpression;
            // The referenced virtual output is copied by reference, so the original and the clone
            // point at the same object.
            cloned._referencedVirtualGPIOutput = this._referencedVirtualGPIOutput;

            // Now clone all referenced objects.
            cloned._gpiOutputUnit = null; // Dangerous - must clone this !
            // The unit is cloned with the same cloneMap, so objects already copied during this
            // operation are reused rather than duplicated.
            cloned._gpiOutputUnit = (this._gpiOutputUnit != null) ? (GPIOutputUnit)this._gpiOutputUnit.Clone(cloneMap) : null;

            return cloned;
        }
        public GPIOutput CloneTyped()
        {
            // Goes through the parameterless Clone, so it always starts with a new cloneMap.
            return (GPIOutput)(Clone());
        }
    }
}
