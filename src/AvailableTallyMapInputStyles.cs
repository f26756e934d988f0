/*
 * Gathers the control expressions of four shared tables (UMD, GPI, LED and output) into one list
 * of selectable tally map input styles. It also maps a displayed style name back to an output
 * device type. UpdateAvailabilityList reads each table's unfiltered list and then applies the
 * tables' filters. GetOutputDeviceType is static and enumerates the tables themselves.
 */
using System.Collections;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Used to generated the availability list for tally map styles (tally map
    /// inputs UMD, LED & GPO).
    /// </summary>
    public class AvailableTallyMapInputStyles
    {
        private List<ControlExpression> availableStyles;

        public AvailableTallyMapInputStyles()
        {
            availableStyles = new List<ControlExpression>();
        }
        public List<ControlExpression> AvailabilityList
        {
            get
            {
                return availableStyles;
            }
        }

        public void UpdateAvailabilityList()
        {
            // Clearing first keeps repeated updates from duplicating entries; the result keeps
            // table order UMD, GPI, LED, output.
            availableStyles.Clear();
            
            IList[] lists = { Tables.umdControlExpList.GetUnfilteredList(), Tables.gpiControlExpList.GetUnfilteredList(), Tables.LEDControlExpList.GetUnfilteredList(), Tables.outputControlExpList.GetUnfilteredList()};
            foreach (IList list in lists)
            {
                foreach (ControlExpression cnExp in list)
                {
                    availableStyles.Add(cnExp);
                }
            }
            
            // The tables' filters are applied only after the unfiltered contents have been copied.
            Tables.umdControlExpList.ApplyFilter();
            Tables.umdControlExpList.ApplyFilter();
            Tables.gpiControlExpList.ApplyFilter();
            Tables.LEDControlExpList.ApplyFilter();
            Tables.outputControlExpList.ApplyFilter();
        }

        public static TallyMapInput.OPDeviceType GetOutputDeviceType(string displayedStyleName)
        {
            IList[] lists = { Tables.umdControlExpList, Tables.gpiControlExpList, Tables.LEDControlExpList, Tables.outputControlExpList };
            foreach (IList list in lists)
            {
                foreach (ControlExpression cnExp in list)
                {
                    // The first match in table order wins, so a name found in two tables resolves
                    // to the earlier table.
                    if (cnExp.DisplayedName == displayedStyleName)
                    {
                        // The result depends on the expression's runtime subtype: UMD, LED and GPI
                        // output expressions map to their own types, and any other matching
                        // expression counts as an output control.
                        if (cnExp is UMDControlExpression)
                            return TallyMapInput.OPDeviceType.UMD_DEVICE;
                        else if (cnExp is LEDControlExpression)
                            return TallyMapInput.OPDeviceType.LED_OUTPUT;
                        else if (cnExp is GPIOutputControlExpression)
                            return TallyMapInput.OPDeviceType.GPI_OUTPUT;
                        else
                            return TallyMapInput.OPDeviceType.OUTPUT_CTRL;
                    }
                }
            }
            // Reached only when no expression's displayed name equals the argument.
            return TallyMapInput.OPDeviceType.UNKNOWN;
        }
    }
}
