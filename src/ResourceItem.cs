/*
 * Holds the naming, style, redirect and input-type settings of a table entry that is keyed by a
 * Guid generated when the item is constructed. CopyTo writes every field onto another ResourceItem
 * after the base class copies its own state, so a copy keeps the same UniqueID. The static Get*
 * helpers turn strings held in the Constants arrays into enum values. EntryInfo appends the item's
 * fields to the base entry's text.
 */
using System;

namespace TallyConsoleApplication{
    public class ResourceItem:TableEntry{
		/// <summary>
		/// Generated once in the constructor and exposed only as text through UniqueID; nothing but
		/// CopyTo replaces it afterwards.
		/// </summary>
		private Guid _uniqueID;
		private String _shortName;
		private String _longName;
		private String _aliasName;
        private String _styleA;
        private String _styleB;
        private String _redirectStyle;
        private String _inputType;
        private Boolean _redirectModified = false;
        private Boolean _reentryModified = false;
        /// <summary>
        /// The three per-name Modifier flags start as UNKNOWN and, like the two Boolean flags
        /// above, change only through their properties or CopyTo.
        /// </summary>
        private Modifier _shortNameModified = Modifier.UNKNOWN;
        private Modifier _longNameModified = Modifier.UNKNOWN;
        private Modifier _aliasNameModified = Modifier.UNKNOWN;
        /// <summary>
        /// Stays UNIQUE_ID unless CopyTo brings a different value from another instance; the class
        /// has no setter for it.
        /// </summary>
        private PrimaryKeyType _pkType = PrimaryKeyType.UNIQUE_ID;

        public ResourceItem():base(){
			_uniqueID = Guid.NewGuid();
		}

        public override string UniqueID {
			get{
				return _uniqueID.ToString();	
			}
		}
		public PrimaryKeyType PrimaryKeyType{
			get{
				return _pkType;
			}
		}
		/// <summary>
		/// Runs the base copy first, then overwrites each field of this class on e; e must be a
		/// ResourceItem or subclass, otherwise the cast throws InvalidCastException.
		/// </summary>
		public override void CopyTo(TableEntry e){
			base.CopyTo (e);
			((ResourceItem)e)._uniqueID = _uniqueID;
			((ResourceItem)e)._shortName = _shortName;
			((ResourceItem)e)._longName = _longName;
			((ResourceItem)e)._styleA = _styleA;
			((ResourceItem)e)._styleB = _styleB;
			((ResourceItem)e)._redirectStyle = _redirectStyle;
			((ResourceItem)e)._inputType = _inputType;
			((ResourceItem)e)._redirectModified = _redirectModified;
			((ResourceItem)e)._reentryModified = _reentryModified;
			((ResourceItem)e)._pkType = _pkType;
			((ResourceItem)e)._aliasName = _aliasName;
			((ResourceItem)e)._shortNameModified = _shortNameModified;
			((ResourceItem)e)._longNameModified = _longNameModified;
			((ResourceItem)e)._aliasNameModified = _aliasNameModified;
		}

		public String ShortName{
			get{
				return _shortName;		
			}
			set{
				_shortName = value;	
			}
		}
		public String LongName{
			get{
				return _longName;		
			}
			set{
				_longName = value;	
			}
		}
		public String SourceAlias {
			get {
				return _aliasName;		
			}
			set {
				_aliasName = value;	
			}
		}
        public String StyleA {
			get{
				return _styleA;	
			}
			set{
				_styleA = value;	
			}
		}
        public String StyleB {
			get{
				return _styleB;	
			}
			set{
				_styleB = value;	
			}
		}
        public String InputType {
            get {
                return _inputType;
            }
            set {
                _inputType = value;
            }
        }
        public String RedirectStyle {
            get{
				return _redirectStyle;	
			}
			set{
				_redirectStyle = value;
			}
		}
        public Boolean RedirectModified {
            get {
                return _redirectModified;
            }
            set {
                _redirectModified = value;
            }
        }
        public Modifier ShortNameModified {
            get {
                return _shortNameModified;
            }
            set {
                _shortNameModified = value;
            }
        }
        public Modifier LongNameModified {
            get {
                return _longNameModified;
            }
            set {
                _longNameModified = value;
            }
        }
        public Modifier AliasNameModified {
            get {
                return _aliasNameModified;
            }
            set {
                _aliasNameModified = value;
            }
        }
        public Boolean ReentryModified {
            get {
                return _reentryModified;
            }
            set {
                _reentryModified = value;
            }
        }

        /// <summary>
        /// Takes the first non-empty of LongName, then ShortName; for example, with LongName empty
        /// and ShortName set, ShortName is returned. Name is returned without any check, so it may
        /// itself be null or empty.
        /// </summary>
        public virtual string GetFallbackName()
        {
            if (!String.IsNullOrEmpty(LongName))
                return LongName;
            else if (!String.IsNullOrEmpty(ShortName))
                return ShortName;
            else
            {
                // An item without short and long name falls back to its Name,
                // which holds the alternate name referring to the original name.
                return Name;
            }
        }

        /// <summary>
        /// Compares by string value against fixed entries of Constants in order, so an earlier test
        /// wins if two entries are equal. STYLE_A is tested against STYLEB_TYPES[4] and STYLE_B
        /// against STYLEA_TYPES[4]. Any string matching none of the entries gives UNKNOWN.
        /// </summary>
        public static ResourceItemStyle GetItemStyle(String styleString)
        {
            if (styleString == Constants.STYLEA_TYPES[0])
                return ResourceItemStyle.PRIMARY;
            else if (styleString == Constants.STYLEA_TYPES[1])
                return ResourceItemStyle.SECONDARY;
            else if (styleString == Constants.STYLEA_TYPES[2])
                return ResourceItemStyle.SHORT_NAME;
            else if (styleString == Constants.STYLEA_TYPES[3])
                return ResourceItemStyle.LONG_NAME;
            else if (styleString == Constants.STYLEB_TYPES[4])
                return ResourceItemStyle.STYLE_A;
            else if (styleString == Constants.STYLEA_TYPES[4])
                return ResourceItemStyle.STYLE_B;
            else
                return ResourceItemStyle.UNKNOWN;
        }
        /// <summary>
        /// Only entries 0, 3, 4 and 5 of REDIRECT_TYPES are tested; a string equal to none of them
        /// yields UNKNOWN.
        /// </summary>
        public static RedirectItemStyle GetRedirectStyle(String redirectString)
        {
            if (redirectString == Constants.REDIRECT_TYPES[0])
                return RedirectItemStyle.NONE;
            else if (redirectString == Constants.REDIRECT_TYPES[3])
                return RedirectItemStyle.SHORT_NAME;
            else if (redirectString == Constants.REDIRECT_TYPES[4])
                return RedirectItemStyle.LONG_NAME;
            else if (redirectString == Constants.REDIRECT_TYPES[5])
                return RedirectItemStyle.BOTH;
            else 
                return RedirectItemStyle.UNKNOWN;
        }
        /// <summary>
        /// Maps INPUT_TYPES[0] to STANDARD and INPUT_TYPES[1] to REENTRY; any other string yields
        /// UNKNOWN.
        /// </summary>
        public static ItemInputType GetInputType(String inputTypeString)
        {
            if (inputTypeString == Constants.INPUT_TYPES[0])
                return ItemInputType.STANDARD;
            else if (inputTypeString == Constants.INPUT_TYPES[1])
                return ItemInputType.REENTRY;
            else
                return ItemInputType.UNKNOWN;
        }
        /// <summary>
        /// Uses the enum's numeric value as the index into INPUT_TYPES, so agreeing with the string
        /// overload above needs STANDARD and REENTRY to be 0 and 1. Any other value returns null.
        /// </summary>
        public static String GetInputType(ItemInputType inputType)
        {
            if(inputType == ItemInputType.STANDARD || inputType == ItemInputType.REENTRY)
                return Constants.INPUT_TYPES[(int)inputType];
            else
                return null;
        }
        /// <summary>
        /// Adds one CRLF-terminated labelled line per field after the base text, printing a null
        /// field as an empty string so every label still appears.
        /// </summary>
        public override string EntryInfo {
            get { return String.Format("{0}\r\nShort Name: {1}\r\nLong Name: {2}\r\nStyle A: {3}\r\nStyle B: {4}\r\nRedirect: {5}\r\nInput Type: {6}\r\n", base.EntryInfo, (ShortName != null) ? ShortName : "", (LongName != null) ? LongName : "", (StyleA != null) ? StyleA : "", (StyleB != null) ? StyleB : "", (RedirectStyle != null) ? RedirectStyle : "", (InputType != null) ? InputType : ""); }
        }
    }
}
