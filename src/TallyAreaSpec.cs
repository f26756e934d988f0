using System;
using System.Linq;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Designates a Tally Area specification (tallytype / destination name pair) that can
    /// be used to associate a Destination with a Tally Type within a Tally Area
    /// </summary>
    public class TallyAreaSpec
    {
        TallyType _tallyType = null;
        Destination _destination = null;
        bool _valid = false;

        /// <summary>
        /// The spec counts as valid only when both arguments are non-null, the type name resolves
        /// through Tables, and the exact destination is in Tables.destList. The result is fixed
        /// here at construction and never re-checked.
        /// </summary>
        public TallyAreaSpec(TallyType tallyType, Destination dest)
        {
            _tallyType = tallyType;
            _destination = dest;

            // both the source (tallyType) and destination need to exist, otherwise we 
            // can't use this as the basis for a Tally Area specification

            if (_tallyType != null && _destination != null)
            {
                if (Tables.GetTallyType(_tallyType.Name) != null)
                {
                    // This test uses Contains, so a separate Destination with the same name fails
                    // unless Destination overrides equality.
                    if (Tables.destList.Contains(dest))
                    {
                        _valid = true;
                    }
                    else
                    { _valid = false; }
                }
                else
                {
                    _valid = false;
                }
            }
            else
            {
                _valid = false;
            }
        }

        public Destination Destination
        {
            get
            {
                if (_destination != null)
                {
                    return (_destination);
                }
                else
                {
                    return (null);
                }
            }
        }

        public TallyType TallyType
        {
            get
            {
                if (_tallyType != null)
                {
                    return (_tallyType);
                }
                else
                {
                    return (null);
                }
            }
        }

        /// <summary>
        /// A missing part is simply left out. A spec with only a destination gives "::name", and
        /// one with neither gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string desc = "";
            if (_tallyType != null)
            {
                desc += _tallyType.Name;
            }
            if (_destination != null)
            {
                desc += "::" + _destination.Name;
            }

            return (desc);
        }
    }
}
