/*
 * Ties the generic panel table entry to RCPDevice and CPanelLED and takes the panel's name from
 * the device. The generic entry holds the device, an editable bindable LED list, and two
 * hashtables for LED lookup. CopyTo shares these references rather than cloning them.
 */
using System;
using System.Collections;

namespace TallyConsoleApplication
{
    public class CPanel : _CPanel<RCPDevice, CPanelLED>
    {
	    public CPanel(RCPDevice controlPanel)
            : base(controlPanel)
	    {
		    // The name is read once, so later renames of the device are not followed.
		    this._panelName = controlPanel.Name;
	    }
    }

    public class _CPanel<_CP_Device, _CPanelLED> : TableEntry, ITableEntry
    {
        private _CP_Device _panel;

        private SortableBindingList<_CPanelLED> _panelLEDs;

        public Hashtable pkCPanelLEDHash;
        public Hashtable nameCPanelLEDHash;

        /// <summary>
        /// Name and PrimaryKey ignore writes, so this field is the only way to change them.
        /// </summary>
        public string _panelName;

        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;
	    
	    public _CPanel(_CP_Device controlPanel)
	    {
            pkCPanelLEDHash = new Hashtable();
		    nameCPanelLEDHash = new Hashtable();

            _panelLEDs = new SortableBindingList<_CPanelLED>();
            _panelLEDs.AllowEdit = true;
            _panelLEDs.AllowNew = true;
            _panelLEDs.AllowRemove = true;

		    _panel = controlPanel;
	    }

	    public override void CopyTo(TableEntry e)
	    {
		    // Assigns references, so the source and target share one LED list and one pair of
		    // hashtables. The cast throws if e has different type arguments.
		    base.CopyTo (e);
            ((_CPanel<_CP_Device, _CPanelLED>)e)._panel = this._panel;
            ((_CPanel<_CP_Device, _CPanelLED>)e)._panelLEDs = this._panelLEDs;
            ((_CPanel<_CP_Device, _CPanelLED>)e).pkCPanelLEDHash = this.pkCPanelLEDHash;
            ((_CPanel<_CP_Device, _CPanelLED>)e).nameCPanelLEDHash = this.nameCPanelLEDHash;
            ((_CPanel<_CP_Device, _CPanelLED>)e)._pkType = this._pkType;
	    }

        // Inherited From TableEntry
        public override string PrimaryKey { get { return Name; } set { } }
        public PrimaryKeyType PrimaryKeyType { get { return _pkType; } }
        public override string Name { get { return _panelName; } set { } }

        public SortableBindingList<_CPanelLED> PanelLEDs { get { return _panelLEDs; } }
        public _CP_Device ControlPanel { get { return _panel; } }
    }
}
