/*
 * Pairs a tally area with a tally type, given either as two names or as one "Area::Type" string,
 * and resolves both against Tables. Area names are looked up in the legacy list first and then in
 * the multi-CR list. The spec is valid only when both lookups succeed, and each setter or parse
 * step recomputes that flag. The getters check again that the resolved objects are still in the
 * Tables lists, so an entry removed after resolution reads as null even though ToString still uses
 * it.
 */
using System;
using System.Linq;

namespace TallyConsoleApplication
{
    public class TallyTypeSpec
    {
        
        TallyArea _tallyArea = null;
        TallyType _tallyType = null;
        /// <summary>
        /// True only when both resolved objects are non-null; the default constructor leaves it
        /// false.
        /// </summary>
        bool _valid = false;

        /// <summary>
        /// The raw names are kept as given even when their lookup fails.
        /// </summary>
        string _tallyAreaName = null;
        string _tallyTypeName = null;

        public TallyTypeSpec()
        {
            _valid = false;
        }

        /// <summary>
        /// Must be TALLYAREA NAME :: CELL TYPE
        /// </summary>
        public TallyTypeSpec(string tallyAreaName, string tallyTypeName)
        {
            SetTallyTypeSpec(tallyAreaName, tallyTypeName);
        }


        public TallyTypeSpec(string tallytypespec)
        {
            _valid = Parse(tallytypespec);
        }


        public void SetTallyTypeSpec(string tallyAreaName, string tallyTypeName)
        {
            // A name present in both area lists resolves to the legacy entry, since the multi-CR
            // list is only consulted when this lookup returns null.
            _tallyArea = Tables.GetLegacyTallyArea(tallyAreaName);

            if (_tallyArea == null)
            {
                _tallyArea = Tables.GetMultiCRTallyArea(tallyAreaName);
            }
            
            _tallyType = Tables.GetTallyType(tallyTypeName);

            _tallyAreaName = tallyAreaName;
            _tallyTypeName = tallyTypeName;
            if (_tallyArea != null && _tallyType != null)
            {
                _valid = true;
            }
            else
            {
                _valid = false;
            }
            
        }


        public TallyArea TallyArea
        {
            get 
            {
                //  make sure the tally area is on one of the tables
                if (_tallyArea != null)
                {
                    // This checks list membership, not just non-null, so a spec whose area was
                    // dropped from both lists returns null here while IsValidFormat can still be
                    // true.
                    if ((Tables.multiCRTallyAreaList.Contains(_tallyArea)) ||
                        (Tables.legacyTallyAreaList.Contains(_tallyArea)))
                    {
                        return _tallyArea;
                    }
                    
                }
                return null;
                
            }
            set 
            { 
                _tallyArea = value;
                if (_tallyArea != null && _tallyType != null)
                {
                    _valid = true;
                }
                else
                {
                    _valid = false;
                }
                
            }
        }

        public TallyType TallyType
        {
            get 
            {

                //  make sure the tally type is on one of the tables
                if (_tallyType != null)
                {
                    if (Tables.tallyTypeList.Contains(_tallyType))
                    {
                        return _tallyType;
                    }
                }

                return null;
                
            }
            set 
            { 
                _tallyType = value;
 
                   if (_tallyArea != null && _tallyType != null)
                {
                    _valid = true;
                }
                else
                {
                    _valid = false;
                }
                
            }
        }


        /// <summary>
        /// in the form of TallyArea::TallyType
        /// </summary>
        /// <param name="ttspec"></param>
        private bool Parse(string ttspec)
        {
            // A null spec string makes this call throw NullReferenceException.
            int idx = ttspec.IndexOf("::");
            // idx > 0 rejects both a missing separator and an empty area part: "::Cell" gives idx
            // 0 and is invalid, while "Zone::Cell" gives idx 4, area "Zone" and type "Cell".
            if (idx > 0)
            {
                _tallyAreaName = ttspec.Substring(0, idx);
                // Everything after the first separator becomes the type name, so "A::B::C" gives
                // type "B::C", and "A::" gives an empty type name.
                _tallyTypeName = ttspec.Substring(idx + 2);
                _tallyArea = Tables.GetLegacyTallyArea(_tallyAreaName);

                if (_tallyArea == null)
                {
                    _tallyArea = Tables.GetMultiCRTallyArea(_tallyAreaName);
                }

                _tallyType = Tables.GetTallyType(_tallyTypeName);
                if (_tallyArea != null && _tallyType != null)
                {
                    _valid = true;
                }
                else
                {
                    _valid = false;
                }
            }
            else
            {
                _tallyArea = null;
                _tallyType = null;
                _tallyAreaName = "";
                _tallyTypeName = "";           
                _valid = false;
            }
            return _valid;
        }

        /// <summary>
        /// This reports whether both lookups resolved, not only whether the text had the right
        /// form.
        /// </summary>
        public bool IsValidFormat()
        {
            return _valid; 
        }

        public override string ToString()
        {
            // This reads the stored fields rather than the checked getters, and returns an empty
            // string unless both the area and the type resolved.
            if (_tallyArea != null && _tallyType != null)
            {
                return _tallyArea.Name + "::" + _tallyType.Name;
            }
            else
                return "";
        }


        

 
    }
}
