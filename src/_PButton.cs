using System;

namespace TallyConsoleApplication
{
    /// <summary>
    /// A button assigned on a control panel layout object (the logical button; its drawn area is
    /// the _ButtonOverlay it sits on). RCP buttons carry an LED output and a button group, LCP
    /// buttons a profile, source or tally area and an LCP group.
    /// </summary>
    public abstract class _PButton
    {
        private _PanelObject _panel;
        private _ButtonOverlay _pButtonOverlay;
        protected RCPButtonGroup _group;
        private _PanelObject.LCPGroup _assignedLcpGroup;
        private LCPProfile _assignedProfile;
        private Source _assignedSource;
        private TallyArea _assignedTallyArea;
        private string _buttonStyleName;
        private CPanelLED _ledOutputEntry;
        /// <summary>
        /// Position of the button in its group's order; -1 until an order is given.
        /// </summary>
        private int _physicalOrderIndex = -1;

        protected _PButton(_PanelObject panel, _ButtonOverlay overlay)
        {
            _panel = panel;
            _pButtonOverlay = overlay;
        }

        /// <summary>
        /// The panel layout object the button belongs to.
        /// </summary>
        public _PanelObject Panel
        {
            get { return _panel; }
        }

        public _ButtonOverlay PButtonOverlay
        {
            get { return _pButtonOverlay; }
            set { _pButtonOverlay = value; }
        }

        /// <summary>
        /// Position of the button on its panel (0 based), which is the index of its overlay.
        /// </summary>
        public int Index
        {
            get { return (_pButtonOverlay != null) ? _pButtonOverlay.Index : -1; }
        }

        public RCPButtonGroup Group
        {
            get { return _group; }
        }

        public _PanelObject.LCPGroup AssignedLcpGroup
        {
            get { return _assignedLcpGroup; }
            set { _assignedLcpGroup = value; }
        }

        public LCPProfile AssignedProfile
        {
            get { return _assignedProfile; }
            set { _assignedProfile = value; }
        }

        public Source AssignedSource
        {
            get { return _assignedSource; }
            set { _assignedSource = value; }
        }

        public TallyArea AssignedTallyArea
        {
            get { return _assignedTallyArea; }
            set { _assignedTallyArea = value; }
        }

        /// <summary>
        /// Style set on the button itself; null when the button follows its group's style.
        /// </summary>
        public string ButtonStyleName
        {
            get { return _buttonStyleName; }
            set { _buttonStyleName = value; }
        }

        /// <summary>
        /// Style in effect: the button's own style, else its group's style, else the style of its
        /// LED output.
        /// </summary>
        public string StyleName
        {
            get
            {
                if (!string.IsNullOrEmpty(_buttonStyleName))
                    return _buttonStyleName;
                if (_group != null && !string.IsNullOrEmpty(_group.StyleName))
                    return _group.StyleName;
                return (_ledOutputEntry != null) ? _ledOutputEntry.ControlStyleName : null;
            }
        }

        public CPanelLED LEDOutputEntry
        {
            get { return _ledOutputEntry; }
            set { _ledOutputEntry = value; }
        }

        public int PhysicalOrderIndex
        {
            get { return _physicalOrderIndex; }
        }

        public void SetOrderIndex(int orderIndex)
        {
            _physicalOrderIndex = orderIndex;
        }

        /// <summary>
        /// Copy of the button sharing its group, assignments and LED output.
        /// </summary>
        public _PButton Clone()
        {
            return (_PButton)MemberwiseClone();
        }

        /// <summary>
        /// Puts the button into a group (leaving any group it was in).
        /// </summary>
        public virtual void AddToGroup(_CPButtonGroup group)
        {
            RemoveFromGroup();
            _group = group as RCPButtonGroup;
        }

        public virtual void RemoveFromGroup()
        {
            _group = null;
        }

        /// <summary>
        /// Puts the button into a group at the given order position.
        /// </summary>
        public virtual void InsertIntoGroup(RCPButtonGroup group, int orderIndex)
        {
            RemoveFromGroup();
            _group = group;
            SetOrderIndex(orderIndex);
        }
    }
}
