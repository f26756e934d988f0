/*
 * Exposes an RCP button's properties to expression evaluation as strings. Index values are
 * zero-based, and each matching Number value adds one. A button's group position is found by
 * searching Tables.RCPButtonGroupList, and macro values come from the button's group. Most
 * properties return null when no button is wrapped, while the group-dependent ones return
 * bracketed placeholder text when the group is missing.
 */
using System;

namespace TallyConsoleApplication
{
    public class DErcpButton : DEobject
    {
        private RCPButton _rcpButton;

        //--------------------------------------------------------------------------------------------------
        public DErcpButton(RCPButton button)
        {
            _rcpButton = button;
        }

        //--------------------------------------------------------------------------------------------------
        public override string RCPIndex
        {
            get
            {
                if (_rcpButton != null)
                {
                    // Zero-based, so a button whose Index is 0 gives RCPIndex "0" and RCPNumber
                    // "1".
                    return (_rcpButton.Index.ToString());
                }

                return (null);
            }
        }

        //--------------------------------------------------------------------------------------------------
        public override string RCPNumber
        {
            get
            {
                if (_rcpButton != null)
                {
                    return ((_rcpButton.Index + 1).ToString());
                }

                return (null);
            }
        }

        //--------------------------------------------------------------------------------------------------
        public override string GPI
        {
            get
            {
                if (_rcpButton != null)
                {
                    return (_rcpButton.GPIInputAddress.ToString());
                }

                return (null);
            }
        }

        //--------------------------------------------------------------------------------------------------
        public override string LogicalIndexInGroup
        {
            get
            {
                if (_rcpButton != null)
                {
                    // A button with no group yields readable placeholder text instead of null, so
                    // the missing group is visible in the evaluated result.
                    if (_rcpButton.Group != null)
                    {
                        // The group only gates this value; the result comes from
                        // PhysicalOrderIndex, not from the button's Index.
                        return (_rcpButton.PhysicalOrderIndex.ToString());
                    }

                    return ("[lgindex=? no group assigned]");
                }

                return (null);
            }
        }

        //--------------------------------------------------------------------------------------------------
        public override string LogicalNumberInGroup
        {
            get
            {
                if (_rcpButton != null)
                {
                    if (_rcpButton.Group != null)
                    {
                        return ((_rcpButton.PhysicalOrderIndex + 1).ToString());
                    }

                    return ("[lgnumber=? no group assigned]");
                }

                return (null);
            }
        }

        //--------------------------------------------------------------------------------------------------
        public override string LogicalBitmapInGroup
        {
            get
            {
                if (_rcpButton != null)
                {
                    // Unlike the index and number properties above, this value does not require a
                    // group.
                    return (_rcpButton.OrderBitmap.ToString());
                }

                return (null);
            }
        }

        //--------------------------------------------------------------------------------------------------
        public override string RCPBitmap
        {
            get
            {
                if (_rcpButton != null)
                {
                    return (_rcpButton.IndexBitmap.ToString());
                }

                return (null);
            }
        }

        //--------------------------------------------------------------------------------------------------
        public override string GroupIndex
        {
            get
            {
                if (_rcpButton != null && _rcpButton.Group != null)
                {
                    // Searches the global group list with ==; if the button's group is third in
                    // the list, GroupIndex is "2" and GroupNumber is "3".
                    for (int a = 0; a < Tables.RCPButtonGroupList.Count; a++)
                    {
                        if (Tables.RCPButtonGroupList[a] == _rcpButton.Group)
                        {
                            return (a.ToString());
                        }
                    }
                }

                // Also returned when no button is wrapped or its group is not in the list, rather
                // than null.
                return ("[grindex=? no group assigned]");
            }
        }

        //--------------------------------------------------------------------------------------------------
        public override string GroupNumber
        {
            get
            {
                if (_rcpButton != null && _rcpButton.Group != null)
                {
                    for (int a = 0; a < Tables.RCPButtonGroupList.Count; a++)
                    {
                        if (Tables.RCPButtonGroupList[a] == _rcpButton.Group)
                        {
                            return ((a + 1).ToString());
                        }
                    }
                }

                return ("[grnumber=? no group assigned]");
            }
        }

        //--------------------------------------------------------------------------------------------------
        public override string GetRCPMacroDefinition(string macroName)
        {
            if (_rcpButton != null && _rcpButton.Group != null)
            {
                // The first macro in the group whose name matches macroName exactly, with
                // case-sensitive string equality, supplies the value. The method returns null when
                // there is no group or no match.
                foreach (RCPMacroDefinition m in _rcpButton.Group.GetAssignedMacroList())
                {
                    if (m.Name == macroName)
                    {
                        return (m.Value);
                    }
                }
            }

            return (null);
        }

        //--------------------------------------------------------------------------------------------------
        public override string DefaultEvaluation
        {
            get
            {
                // Evaluates to the GPI input address, so it is null when no button is wrapped.
                return (GPI);
            }
        }

    }
}
