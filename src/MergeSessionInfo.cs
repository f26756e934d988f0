/*
 * Holds the settings for merging one file into a session: the file name, the read mode and the
 * merge mode. Each mode is kept twice, as a display string and as a bool or MergeType, and every
 * setter keeps the two forms in step. ToMetadataStringExpression writes the settings out as a
 * compact "mode;type;filename" string, and ToMergeSessionInfoObject parses that string back.
 * IsSupportFile and IsLibraryFile are independent flags and are not part of that string.
 */
using System;

namespace TallyConsoleApplication
{
    public class MergeSessionInfo
    {
        private string _filename;
        /// <summary>
        /// _readModeString mirrors _readOnly, and _mergeModeString mirrors _mergeType. Both strings
        /// stay null until one of their setters runs.
        /// </summary>
        private string _readModeString;
        private string _mergeModeString;
        private MergeType _mergeType;
        private bool _readOnly;
        private bool _isSupportFile;
        private bool _isLibraryFile;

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

        public string ReadModeString
        {
            get
            {
                return _readModeString;
            }
            // Only the exact, case-sensitive texts "Read-Only" and "Read-Write" are accepted. Any
            // other value, including null, is ignored and leaves both the string and the flag
            // unchanged.
            set
            {
                if ( value == "Read-Only" )
                {
                    _readModeString = value;
                    _readOnly = true;
                }
                else if ( value == "Read-Write" )
                {
                    _readModeString = value;
                    _readOnly = false;
                }
            }
        }

        public string MergeModeString
        {
            get
            {
                return _mergeModeString;
            }
            // Accepts only "Leave", "Replace" and "Ask", with "Replace" mapping to OVERWRITE. Any
            // other text, including null, leaves both fields as they were.
            set
            {
                if ( value == "Leave" )
                {
                    _mergeModeString = value;
                    _mergeType = MergeType.LEAVE;
                }
                else if ( value == "Replace" )
                {
                    _mergeModeString = value;
                    _mergeType = MergeType.OVERWRITE;
                }
                else if ( value == "Ask" )
                {
                    _mergeModeString = value;
                    _mergeType = MergeType.ASK_USER;
                }
            }
        }

        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            // Always rewrites the display string, so once ReadOnly has been set, ReadModeString is
            // never null.
            set
            {
                _readOnly = value;

                if ( _readOnly )
                {
                    _readModeString = "Read-Only";
                }
                else
                {
                    _readModeString = "Read-Write";
                }
            }
        }

        public bool IsSupportFile
        {
            get
            {
                return _isSupportFile;
            }
            set
            {
                _isSupportFile = value;
            }
        }

        public bool IsLibraryFile
        {
            get
            {
                return _isLibraryFile;
            }
            set
            {
                _isLibraryFile = value;
            }
        }

        public MergeType MergeType
        {
            get
            {
                return _mergeType;
            }
            // A value other than the three handled members is stored, but the previous mode string
            // is kept.
            set
            {
                _mergeType = value;

                if ( _mergeType == MergeType.ASK_USER )
                {
                    _mergeModeString = "Ask";
                }
                else if ( _mergeType == MergeType.OVERWRITE )
                {
                    _mergeModeString = "Replace";
                }
                else if ( _mergeType == MergeType.LEAVE )
                {
                    _mergeModeString = "Leave";
                }
            }
        }

        /// <summary>
        /// All three strings are null, so IsEmpty returns true. _readOnly is false, and _mergeType
        /// holds the enum's zero value.
        /// </summary>
        public MergeSessionInfo()
        {
            _filename = null;
            _readModeString = null;
            _mergeModeString = null;
        }

        /// <summary>
        /// Routes through the property setters so the strings get filled. For example, passing
        /// read-only true and LEAVE gives "Read-Only" and "Leave".
        /// </summary>
        public MergeSessionInfo( string file, bool readOnly, MergeType mergeMethod )
        {
            Filename = file;
            ReadOnly = readOnly;
            MergeType = mergeMethod;
        }

        /// <summary>
        /// Only the three strings are checked; the flags and the enum are ignored.
        /// </summary>
        public bool IsEmpty()
        {
            if ( string.IsNullOrEmpty(_filename) && string.IsNullOrEmpty(_readModeString) && string.IsNullOrEmpty(_mergeModeString) )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// For example, ReadOnly set to true, LEAVE and a file "a.tly" give "ro;ml;a.tly". A
        /// MergeType outside the three handled values leaves type empty, giving "rw;;a.tly".
        /// </summary>
        public static string ToMetadataStringExpression( MergeSessionInfo mergeInfo )
        {
            string type = "";
            string mode = "";

            if ( mergeInfo.MergeType == MergeType.ASK_USER ) type = "ma";
            else if ( mergeInfo.MergeType == MergeType.LEAVE ) type = "ml";
            else if ( mergeInfo.MergeType == MergeType.OVERWRITE ) type = "mo";

            if ( mergeInfo.ReadOnly ) mode = "ro";
            else mode = "rw";

            return mode + ";" + type + ";" + mergeInfo.Filename;
        }

        /// <summary>
        /// Returns null when the input is empty, has fewer than two separators, has an empty mode
        /// or filename, or has an unknown type code. An unknown mode code instead returns an empty
        /// object, for which IsEmpty is true.
        /// </summary>
        public static MergeSessionInfo ToMergeSessionInfoObject( string mergeMetadataString )
        {
            if ( !(string.IsNullOrEmpty(mergeMetadataString) ) )
            {
                int firstSep = mergeMetadataString.IndexOf( ';' );
                // Everything after the second separator becomes the filename, so a filename may
                // itself contain ';'. For example, "rw;mo;a.tly" gives firstSep 2 and secondSep 5,
                // which yields "rw", "mo" and "a.tly".
                int secondSep = mergeMetadataString.IndexOf( ';', firstSep + 1 );

                // Requiring firstSep to be greater than 0 also rejects an empty mode such as
                // ";mo;a.tly".
                if ( firstSep > 0 && secondSep > 0 )
                {
                    string mode = mergeMetadataString.Substring( 0, firstSep );
                    string type = mergeMetadataString.Substring( firstSep + 1, secondSep - firstSep - 1 );
                    string filename = mergeMetadataString.Substring( secondSep + 1 );

                    bool ro;

                    MergeType mt;

                    if ( !string.IsNullOrEmpty( filename ) )
                    {
                        if ( mode == "ro" ) ro = true;
                        else if ( mode == "rw" ) ro = false;
                        else return new MergeSessionInfo();

                        if ( type == "ma" ) mt = MergeType.ASK_USER;
                        else if ( type == "ml" ) mt = MergeType.LEAVE;
                        else if ( type == "mo" ) mt = MergeType.OVERWRITE;
                        else return null;

                        return new MergeSessionInfo( filename, ro, mt );
                    }
                }
            }

            return null;
        }
    }
}
