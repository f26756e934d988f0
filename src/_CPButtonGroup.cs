/*
 * Button group table entry that ties RCP buttons to a style, comments and a list of assigned
 * macros. It keeps the buttons' PhysicalOrderIndex values in step as buttons join and leave.
 * Reordering runs in two phases: AddToPendingOrder and RemoveFromPendingOrder rewrite each
 * button's pending index, and ApplyPendingOrderIndexes copies those into the real indexes.
 * ClearPendingOrderIndexes empties the pending list afterwards, and NormalizeOrderIndexes shifts
 * the indexes so the smallest becomes 0. Style changes are announced through StyleChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class _CPButtonGroup : TableEntry, ITableEntry
    {
        public delegate void ChangeStyleEventHandler(object sender, EventArgs e);

        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;
        private String _styleName;
        private String _comments;
        private SortableBindingList<RCPMacroDefinition> _assignedMacros;
        /// <summary>
        /// This class only creates and exposes the two macro hashtables; it never reads or fills
        /// them.
        /// </summary>
        private Hashtable _assignedMacrosHash;
        private Hashtable _assignedMacrosNameHash;

        private List<RCPButton> _assignedButtons;
        /// <summary>
        /// Buttons picked for reordering, in the order they were picked; each one's position here
        /// becomes its pending index.
        /// </summary>
        private List<RCPButton> _pendingOrderAssignment;

        public event ChangeStyleEventHandler StyleChanged;



        public _CPButtonGroup()
            : base()
        {
            _assignedButtons = new List<RCPButton>();
            _assignedMacros = new SortableBindingList<RCPMacroDefinition>();
            _assignedMacrosHash = new Hashtable();
            _assignedMacrosNameHash = new Hashtable();
            _pendingOrderAssignment = new List<RCPButton>();
        }

        /// <summary>
        /// The copy shares this group's lists, hashtables and StyleChanged subscribers instead of
        /// getting its own, so changes made through either entry show in both.
        /// </summary>
        public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);
            ((_CPButtonGroup) e)._styleName = this._styleName;
            ((_CPButtonGroup) e)._comments = this._comments;
            ((_CPButtonGroup) e)._assignedMacros = this._assignedMacros;
            ((_CPButtonGroup) e)._assignedMacrosHash = this._assignedMacrosHash;
            ((_CPButtonGroup) e)._assignedMacrosNameHash = this._assignedMacrosNameHash;
            ((_CPButtonGroup) e)._assignedButtons = this._assignedButtons;
            ((_CPButtonGroup) e)._pendingOrderAssignment = this._pendingOrderAssignment;
            ((_CPButtonGroup) e)._pkType = this._pkType;
            ((_CPButtonGroup) e).StyleChanged = this.StyleChanged;
        }

        public override string PrimaryKey
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }

        public PrimaryKeyType PrimaryKeyType
        {
            get
            {
                return _pkType;
            }
        }

        public String StyleName
        {
            get
            {
                return _styleName;
            }
            // The event fires on every set, even when the name does not change.
            set
            {
                _styleName = value;
                this.OnChangedStyle(EventArgs.Empty);
            }
        }

        public String Comments
        {
            get
            {
                return _comments;
            }
            set
            {
                _comments = value;
            }
        }

        protected virtual void OnChangedStyle(EventArgs e)
        {
            if (StyleChanged != null)
                StyleChanged(this, e);
        }

        public override String ToString()
        {
            if (Name != null)
                return Name;
            return "";
        }

        public SortableBindingList<RCPMacroDefinition> GetAssignedMacroList()
        {
            return _assignedMacros;
        }

        public SortableBindingList<RCPMacroDefinition> AssignedMacrosList
        {
            get { return _assignedMacros; }
            set { _assignedMacros = value; }
        }

        public List<RCPButton> GetAssignedButtons()
        {

            return _assignedButtons;
        }

        public Hashtable GetAssignedMacroHash()
        {
            return _assignedMacrosHash;
        }

        public Hashtable GetAssignedMacroNameHash()
        {
            return _assignedMacrosNameHash;
        }

        /// <summary>
        /// A button already in the group, compared by reference, is ignored. Otherwise it goes
        /// after the current last, so with indexes 0, 1 and 2 the new button gets 3, and in an
        /// empty group it gets 0.
        /// </summary>
        public void AssignButton(RCPButton b)
        {
            bool found = false;
            for (int i = 0; i < _assignedButtons.Count; i++)
            {
                if (_assignedButtons[i] == b)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                b.SetOrderIndex(this.GetLargestOrderIndex() + 1);
                _assignedButtons.Add(b);
            }
        }

        /// <summary>
        /// Example: with indexes 0, 1 and 2, inserting at 1 moves the old 1 and 2 to 2 and 3.
        /// Buttons shift only when some button already holds orderIdx, so inserting at 5 leaves a
        /// gap.
        /// </summary>
        public void AssignButton(RCPButton b, Int32 orderIdx)
        {
            bool found = false;

            for (int i = 0; i < _assignedButtons.Count; i++)
            {
                if (_assignedButtons[i] == b)
                {
                    found = true;
                    break;
                }
            }
            
            if (!found)
            {
                InsertAndUpdateOrderIndex(orderIdx);
                b.SetOrderIndex(orderIdx);
                _assignedButtons.Add(b);
            }
        }

        public void RemoveButton(RCPButton b)
        {
            if (_assignedButtons.Contains(b))
            {
                // Runs before the removal so buttons above the gap move down. b itself is not
                // shifted, since only larger indexes change, so 0, 1, 2, 3 losing 1 becomes 0, 1,
                // 2.
                RemoveAndUpdateOrderIndex( b.PhysicalOrderIndex);       	
                _assignedButtons.Remove(b);
            }
        }

        /// <summary>
        /// Returns -1 for an empty group, which AssignButton turns into 0.
        /// </summary>
        public Int32 GetLargestOrderIndex()
        {
            Int32 orderIdx = -1;
            for (int i = 0; i < _assignedButtons.Count; i++)
            {
                if (_assignedButtons[i].PhysicalOrderIndex > orderIdx)
                {
                    orderIdx = _assignedButtons[i].PhysicalOrderIndex;
                }
            }
            return orderIdx;
        }

        /// <summary>
        /// Also returns -1 for an empty group, matching GetLargestOrderIndex.
        /// </summary>
        public Int32 GetSmallestOrderIndex()
        {
            Int32 orderIdx = Int32.MaxValue;
            for (int i = 0; i < _assignedButtons.Count; i++)
            {
                if (_assignedButtons[i].PhysicalOrderIndex < orderIdx)
                {
                    orderIdx = _assignedButtons[i].PhysicalOrderIndex;
                }
            }

            if (orderIdx == Int32.MaxValue)
                return -1;

            return orderIdx;
        }

        // this method checks for a button with a specific index; then,
        // it adjusts the buttons that have a larger index value.
        private void RemoveAndUpdateOrderIndex(Int32 idx)
        {
            bool found = false;
            for (int i = 0; i < _assignedButtons.Count; i++)
            {
                if (_assignedButtons[i].PhysicalOrderIndex == idx)
                {
                    found = true;
                    break;
                }
            }
            if (found)
            {
                for (int i = 0; i < _assignedButtons.Count; i++)
                {
                    if (_assignedButtons[i].PhysicalOrderIndex > idx)
                    {
                        _assignedButtons[i].SetOrderIndex((_assignedButtons[i].PhysicalOrderIndex - 1));
                    }
                }
            }
         
        }

        /// <summary>
        /// Opens a slot at idx by moving every button at or above it up by one, but only when idx
        /// is already taken.
        /// </summary>
        private void InsertAndUpdateOrderIndex(Int32 idx)
        {
            bool found = false;
            for (int i = 0; i < _assignedButtons.Count; i++)
            {
                if (_assignedButtons[i].PhysicalOrderIndex == idx)
                {
                    found = true;
                    break;
                }
            }
            if (found)
            {
                for (int i = 0; i < _assignedButtons.Count; i++)
                {
                    if (_assignedButtons[i].PhysicalOrderIndex >= idx)
                    {
                        _assignedButtons[i].SetOrderIndex((_assignedButtons[i].PhysicalOrderIndex + 1));
                    }
                }
            }
        }


        /// <summary>
        /// Pending buttons are numbered from 0 in the order they were picked, followed by the other
        /// assigned buttons on the same layout as button, in their current order. Example: with A,
        /// B and C at 0, 1 and 2, picking C gives C 0, A 1 and B 2. Buttons on other layouts get no
        /// new pending index.
        /// </summary>
        public void AddToPendingOrder(RCPButton button)
        {
            Int32 pOrderIdx = button.PhysicalPendingOrderIndex;

            _pendingOrderAssignment.Add(button);

            List<RCPButton> otherButtons = new List<RCPButton>();

            foreach (RCPButton b in this.GetAssignedButtons())
            {
                if (!_pendingOrderAssignment.Contains(b))
                {
                    // Layouts are compared by reference through each button's panel wall.
                    if (b.Panel.PanelLayoutWall.Layout == button.Panel.PanelLayoutWall.Layout)
                    {
                        otherButtons.Add(b);
                    }
                }
            }

            // Sorting by current order index keeps the unpicked buttons in their present relative
            // order.
            otherButtons.Sort(new Comparison<RCPButton>(RCPButton.CompareRCPButtonOrderIndex));
           
            for (int i = 0; i < _pendingOrderAssignment.Count; i++)
            {
                _pendingOrderAssignment[i].SetPendingOrderIndex(i);
            }

            for (int i = 0; i < otherButtons.Count; i++)
            {
                otherButtons[i].SetPendingOrderIndex(_pendingOrderAssignment.Count + i);                
            }

            otherButtons.Clear();

        }

        /// <summary>
        /// After dropping button, renumbers the same way as AddToPendingOrder, whether or not the
        /// button was pending.
        /// </summary>
        public void RemoveFromPendingOrder(RCPButton button)
        {
            _pendingOrderAssignment.Remove(button);

            List<RCPButton> otherButtons = new List<RCPButton>();

            foreach (RCPButton b in this.GetAssignedButtons())
            {
                if (!_pendingOrderAssignment.Contains(b))
                {
                    if (b.Panel.PanelLayoutWall.Layout == button.Panel.PanelLayoutWall.Layout)
                    {
                        otherButtons.Add(b);
                    }
                }
            }

            otherButtons.Sort(new Comparison<RCPButton>(RCPButton.CompareRCPButtonOrderIndex));

            for (int i = 0; i < _pendingOrderAssignment.Count; i++)
            {
                _pendingOrderAssignment[i].SetPendingOrderIndex(i);
            }

            for (int i = 0; i < otherButtons.Count; i++)
            {
                otherButtons[i].SetPendingOrderIndex(_pendingOrderAssignment.Count + i);
            }

            otherButtons.Clear();


        }

        /// <summary>
        /// Empties only the pick list; the buttons keep the pending indexes already written to
        /// them.
        /// </summary>
        public void ClearPendingOrderIndexes()
        {
            _pendingOrderAssignment.Clear();
        }

        /// <summary>
        /// Every assigned button, on any layout, takes its current pending index. Nothing happens
        /// while the pending list is empty, so ClearPendingOrderIndexes must come after this call,
        /// not before.
        /// </summary>
        public void ApplyPendingOrderIndexes()
        {
            if (_pendingOrderAssignment != null)
            {
                if (_pendingOrderAssignment.Count > 0)
                {
                    foreach (RCPButton b in _assignedButtons)
                    {
                        b.SetOrderIndex(b.PhysicalPendingOrderIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Joins macro names with a comma and a space, such as "M1, M2"; an empty list gives an
        /// empty string.
        /// </summary>
        public String AssignedMacros
        {
            get
            {
                String macroList = "";

                for (int i = 0; i < _assignedMacros.Count; i++)
                {
                    if (i > 0)
                    {
                        macroList += ", " + _assignedMacros[i].Name;
                    }
                    else
                    {
                        macroList = _assignedMacros[i].Name;
                    }
                }
                return macroList;
            }
        }

        /// <summary>
        /// Subtracts the smallest index from every button, so 3, 5 and 6 become 0, 2 and 3. Gaps
        /// stay, and an empty group is left alone.
        /// </summary>
        public void NormalizeOrderIndexes()
        {
            Int32 minIndex = GetSmallestOrderIndex();

            if (minIndex > -1)
            {
                foreach (RCPButton b in _assignedButtons)
                {
                    Int32 nIdx = b.PhysicalOrderIndex - minIndex;
                    b.SetOrderIndex(nIdx);
                }
            }            
          
        }

        /// <summary>
        /// Adds style and comment lines to the base entry text.
        /// </summary>
        public override string EntryInfo
        {
            get
            {
                return String.Format("{0}\r\nStyle: {1}\r\nComment: {2}\r\n",
                    base.EntryInfo,
                    StyleName,
                    Comments);
            }
        }

        
    }
}
