namespace TallyConsoleApplication
{
    /// <summary>
    /// One router/switcher level name. Setting Name keeps the name the node had at the last
    /// InitLevelNode in OldName, so a rename can be followed through the resource devices and
    /// IO specs that still use the old level name. InitLevelNode commits the rename.
    /// </summary>
    public class LevelNode
    {
        private string _name;
        private string _oldName;

        public LevelNode(string name)
        {
            _name = name;
            _oldName = name;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string OldName
        {
            get { return _oldName; }
        }

        public bool IsRename
        {
            get { return _oldName != _name; }
        }

        public void InitLevelNode()
        {
            _oldName = _name;
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
