/*
 * Holds one LCP profile's type, group and default tally area, plus the layout object drawn for it,
 * as a table entry. Its number in generated configuration comes from its position in
 * Tables.LCPProfileList, and the lookup helpers walk that same shared list.
 */
using System;

namespace TallyConsoleApplication
{
	public class LCPProfile : TableEntry, ICloneable, ITableEntry
	{
	    public String _typename;
		public String _groupname;
		public String _tallyarea;

        private LCPProfileObject _profileObject;
        PrimaryKeyType _pkType;

        public LCPProfileObject ProfileObject
        {
            get 
            { 
                return _profileObject; 
            }
            set 
            { 
                _profileObject = value; 
            }
        }

        public LCPProfile()
		{
            _typename = null;
            _groupname = null;
            _tallyarea = null;
        }
		
		public String TypeName
		{
			get
			{
                if (_typename != null)
                    return _typename.ToString();
                else
				    return null;
			}			
			set
			{
                _typename = value;
			}
		}
        public String GroupName
        {
            get
            {
                if (_groupname != null)
                    return _groupname.ToString();
                else
                    return null;
            }
            set
            {
                _groupname = value;
            }
        }
        public String DefaultTallyArea
        {
            get
            {
                if (_tallyarea != null)
                    return _tallyarea.ToString();
                else
                    return null;
            }
            set
            {
                _tallyarea = value;
            }
        }

        /// <summary>
        /// Ignores name and returns the profile at index in Tables.LCPProfileList, then advances
        /// index, so callers loop until it returns false. With index 2 and three profiles it yields
        /// the last profile and leaves index at 3.
        /// </summary>
        public bool IterateList(String name, ref int index, ref LCPProfile obj)
        {
            if (index < Tables.LCPProfileList.Count)
            {
                obj = Tables.LCPProfileList[index];
                index++;
                return true;
            }
            return false;
        }//IterateList

        /// <summary>
        /// A linear search by Name in which the first profile with that name wins; device is left
        /// untouched when nothing matches.
        /// </summary>
        public bool GetObject(String name, ref LCPProfile device)
        {
            foreach (LCPProfile obj in Tables.LCPProfileList) 
            {
                if (obj.Name == name) {
                    device = obj;
                    return true;
                }
            }
            return false;
        }//GetObject

        public String GetName(LCPProfile obj)
        {
            return obj.Name;
        }//GetName

        #region ICloneable Members

        /// <summary>
        /// Cloning through ICloneable always throws.
        /// </summary>
        object ICloneable.Clone()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region ITableEntry Members

        public PrimaryKeyType PrimaryKeyType
        {
            get { return _pkType; }
        }//PrimaryKeyType

        #endregion

        #region Properties

        public Int32 LcpProfileIndex
        {
            get
            {
                // IndexOf makes this -1 for a profile that is not in the list. Removing or
                // reordering earlier profiles changes the value, which renumbers the pf names the
                // generator derives from it with +1.
                return Tables.LCPProfileList.IndexOf(this);
            }
        }

        #endregion
    }//LCPProfile
}
