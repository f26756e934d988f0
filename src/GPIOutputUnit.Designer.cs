using System;
using System.Collections.Generic;


namespace TallyConsoleApplication
{
    public class GPIOutputUnit : TableEntry, ITableEntry, System.ICloneable
    {
        public GPIOutputUnit(ParallelInterfaceDevice unit)
        {
            pkGPIOutputHash = new System.Collections.Hashtable();
            nameGPIOutputHash = new System.Collections.Hashtable();
            _gpiOutputTable = new SortableBindingList<GPIOutput>();
            
            _gpiOutputTable.AllowEdit = true;
            _gpiOutputTable.AllowNew = true;
            _gpiOutputTable.AllowRemove = true;
            
            InterfaceUnit = unit;
        }
        
        public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);
            
            GPIOutputUnit other = (GPIOutputUnit)e;
            other._gpiOutputTable = this._gpiOutputTable;
            other._unit = this._unit;
            other.pkGPIOutputHash = this.pkGPIOutputHash;
            other.nameGPIOutputHash = this.nameGPIOutputHash;
            other._pkType = this._pkType;
        }
        
        public override string PrimaryKey { get { return Name; } set { } }
        public override string Name { get { return _unit.Name; } }
        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;
        public PrimaryKeyType PrimaryKeyType { get { return _pkType; } }
        private SortableBindingList<GPIOutput> _gpiOutputTable;
        public SortableBindingList<GPIOutput> GPIOutput { get { return _gpiOutputTable; } }
        private ParallelInterfaceDevice _unit;
        public ParallelInterfaceDevice InterfaceUnit { get { return _unit; } set { _unit = value; } }

        public System.Collections.Hashtable pkGPIOutputHash;
        public System.Collections.Hashtable nameGPIOutputHash;

        public object Clone()
        {
            return Clone(new Dictionary<object, object>());
        }

        public object Clone(Dictionary<object, object> cloneMap = null)
        {
            if (cloneMap == null)
                cloneMap = new Dictionary<object, object>();

            if (cloneMap.ContainsKey(this))
                return cloneMap[this];

            GPIOutputUnit clone = new GPIOutputUnit(this._unit != null ? (ParallelInterfaceDevice)this._unit.Clone(cloneMap) : null);
            cloneMap[this] = clone;

            // Clone output table items
            clone._gpiOutputTable = new SortableBindingList<GPIOutput>();
            foreach (GPIOutput output in _gpiOutputTable)
            {
                GPIOutput outputClone = (GPIOutput)output.Clone(cloneMap);
                outputClone.GPIOutputUnit = clone;
                cloneMap[output] = outputClone;
                clone._gpiOutputTable.Add(outputClone);
            }

            // Clone hash tables
            clone.pkGPIOutputHash = CloneHash(this.pkGPIOutputHash, cloneMap);
            clone.nameGPIOutputHash = CloneHash(this.nameGPIOutputHash, cloneMap);

            return clone;
        }

        private static System.Collections.Hashtable CloneHash(System.Collections.Hashtable source, Dictionary<object, object> cloneMap)
        {
            System.Collections.Hashtable result = (System.Collections.Hashtable)source.Clone();
            foreach (System.Collections.DictionaryEntry entry in source)
            {
                if (entry.Value != null && cloneMap.ContainsKey(entry.Value))
                    result[entry.Key] = cloneMap[entry.Value];
            }
            return result;
        }

        // Strongly-typed version
        public GPIOutputUnit CloneTyped()
        {
            return (GPIOutputUnit)this.Clone();
        }
    }
}
