namespace TallyConsoleApplication
{
    public class GPIInputDefinition : TableEntry, ITableEntry
    { public override void CopyTo(TableEntry e)
        { base.CopyTo(e); GPIInputDefinition o = (GPIInputDefinition)e;
            o._inputValue = _inputValue; o._address = _address; o._pkType = _pkType;
            o._selectedColor = _selectedColor; o._triggerLiveUpdate = _triggerLiveUpdate; }
        private string _inputValue;
        private string _address;
        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;
        protected string _selectedColor = null;  
        protected LiveStatus _triggerLiveUpdate;

        public PrimaryKeyType PrimaryKeyType { get { return _pkType; } }
        public string Value { get { return _inputValue; } set { _inputValue = value; } }
        public string Address { get { return _address; } set { _address = value; } }
        public override string PrimaryKey { get { return Name; } set { Name = value; } }
        public LiveStatus TriggerLiveUpdate { get { return _triggerLiveUpdate; } set { _triggerLiveUpdate = value; } }
        public string SelectedColor { get { return _selectedColor; } set {_selectedColor = value; } }
        public override string EntryInfo
        {
            get { return string.Format("{0}\r\nInput #: {1}\r\nAddress: {2}\r\n" + "Color: {3}\r\n", base.EntryInfo, Value, Address, SelectedColor); }//3.8- added color display, {3}
        }
    }
}
