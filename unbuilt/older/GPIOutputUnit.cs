/*
 * Groups the GPI outputs of one parallel interface device as a table entry. The constructor
 * creates an empty sortable binding list of GPIOutput items, open to edits, additions and
 * removals, plus two empty public hashtables. It then stores the device. The entry's name and
 * primary key are read from that device rather than stored here. CopyTo gives the copy the same
 * list, hashtables and device objects, so both entries share that state.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TallyConsoleApplication
{
    public class GPIOutputUnit : TableEntry, ITableEntry
    {
        /// <summary>
        /// Fixed at NAME: there is no setter, and only CopyTo passes it on to a copy.
        /// </summary>
        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;

        SortableBindingList<GPIOutput> _gpiOutputTable;
        ParallelInterfaceDevice _unit;
        public Hashtable pkGPIOutputHash;
        public Hashtable nameGPIOutputHash;

        public GPIOutputUnit(ParallelInterfaceDevice unit)
            : base()
        {
            pkGPIOutputHash = new Hashtable();
            nameGPIOutputHash = new Hashtable();
            _gpiOutputTable = new SortableBindingList<GPIOutput>();
            _gpiOutputTable.AllowEdit = true;
            _gpiOutputTable.AllowNew = true;
            _gpiOutputTable.AllowRemove = true;
            InterfaceUnit = unit;
        }


        /// <summary>
        /// Copy entries into another object.
        /// 
        /// Overridden by inheriting classes to add its items.
        /// </summary>
        /// <param name="e">Object creating copy.</param>
        public override void CopyTo(TableEntry e)
        {
            // Base fields go first. The copy then receives references to this entry's list, tables
            // and device, not new instances, so a row added through either entry shows in both.
            // The cast throws InvalidCastException if e is not a GPIOutputUnit.
            base.CopyTo(e);
            ((GPIOutputUnit)e)._gpiOutputTable = _gpiOutputTable;
            ((GPIOutputUnit)e)._unit = _unit;
            ((GPIOutputUnit)e).pkGPIOutputHash = pkGPIOutputHash;
            ((GPIOutputUnit)e).nameGPIOutputHash = nameGPIOutputHash;
            ((GPIOutputUnit)e)._pkType = _pkType;
        }

        #region Properties
        public override string PrimaryKey
        {
            get
            {
                return Name;
            }
            // The setter discards its value, so the key always follows the device name.
            set
            {
            }
        }

        public override string Name
        {
            get
            {
                // Reads through _unit, so a null InterfaceUnit makes this throw
                // NullReferenceException.
                return _unit.Name;
            }
        }
        public PrimaryKeyType PrimaryKeyType
        {
            get
            {
                return _pkType;
            }
        }


        public SortableBindingList<GPIOutput> GPIOutput
        {
            get
            {
                return _gpiOutputTable;
            }
        }

        public ParallelInterfaceDevice InterfaceUnit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
            }
        }
        #endregion Properties
    }
}
