using System;

namespace TallyConsoleApplication
{
    /// <summary>
    /// A button of a remote control panel. It registers itself with its button group, which keeps
    /// the group's order indexes.
    /// </summary>
    public class RCPButton : _PButton
    {
        private int _physicalPendingOrderIndex;

        public RCPButton(_PanelObject panel, _ButtonOverlay overlay, _CPButtonGroup group)
            : base(panel, overlay)
        {
            if (group != null)
                AddToGroup(group);
        }

        /// <summary>
        /// Order position shown for the button: its order index inside its group, -1 when it has
        /// no group.
        /// </summary>
        public int LogicalOrderIndex
        {
            get { return (_group != null) ? PhysicalOrderIndex : -1; }
        }

        /// <summary>
        /// Order index being prepared while the group's buttons are re-ordered.
        /// </summary>
        public int PhysicalPendingOrderIndex
        {
            get { return _physicalPendingOrderIndex; }
        }

        public void SetPendingOrderIndex(int orderIndex)
        {
            _physicalPendingOrderIndex = orderIndex;
        }

        /// <summary>
        /// GPI input address the panel reports for the button: its position on the panel.
        /// </summary>
        public int GPIInputAddress
        {
            get { return Index; }
        }

        /// <summary>
        /// Bit of the button's position on the panel (bit 0 for the first button).
        /// </summary>
        public long IndexBitmap
        {
            get { return (Index >= 0) ? (1L << Index) : 0; }
        }

        /// <summary>
        /// Bit of the button's order position in its group; 0 without an order.
        /// </summary>
        public long OrderBitmap
        {
            get { return (PhysicalOrderIndex >= 0) ? (1L << PhysicalOrderIndex) : 0; }
        }

        public static int CompareRCPButtonOrderIndex(RCPButton a, RCPButton b)
        {
            return a.PhysicalOrderIndex.CompareTo(b.PhysicalOrderIndex);
        }

        /// <summary>
        /// Joins the group after the group's last button.
        /// </summary>
        public override void AddToGroup(_CPButtonGroup group)
        {
            RemoveFromGroup();
            _group = group as RCPButtonGroup;
            if (_group != null)
                _group.AssignButton(this);
        }

        public override void RemoveFromGroup()
        {
            if (_group != null)
                _group.RemoveButton(this);
            _group = null;
        }

        /// <summary>
        /// Joins the group at the given order position; the group moves the later buttons up.
        /// </summary>
        public override void InsertIntoGroup(RCPButtonGroup group, int orderIndex)
        {
            RemoveFromGroup();
            _group = group;
            if (_group != null)
                _group.AssignButton(this, orderIndex);
            else
                SetOrderIndex(orderIndex);
        }
    }
}
