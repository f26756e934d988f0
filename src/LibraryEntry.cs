/*
 * Plain data holder describing one library. It records whether the library is active, and its file
 * name, name, description, version and notes. Each of these is a read-write property that stores
 * exactly what it is given, with no validation, so null and empty strings are both accepted.
 */
using System;

namespace TallyConsoleApplication
{
    public class LibraryEntry
    {
        private bool   _active;
        private string _filename;
        private string _name;
        private string _description;
        private string _version;
        private string _notes;


        /// <summary>
        /// Inactive with a null name and description. Filename, version and notes are also null
        /// until they are set, because they keep their default values.
        /// </summary>
        public  LibraryEntry()
        {
            _active      = false;
            _name        = null;
            _description = null;
        }

        /// <summary>
        /// Only stores the flag. Nothing in this class acts on whether the entry is active.
        /// </summary>
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
            }
        }

        public string Filename
        {
            get
            {
                return _filename;
            }
            set
            {
                _filename = value;
            }
        }

        public string Version
        {
            get 
            {
                return _version;
            }
            set
            {
                _version = value;
            }

        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }

        public string Notes
        {
            get
            {
                return _notes;
            }

            set
            {
                _notes = value;
            }
        }
    }
}
