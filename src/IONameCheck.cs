using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using static TallyConsoleApplication.ResourceDeviceTemplate;

namespace TallyConsoleApplication
{
    // Checking an IO name to see what kind of IO it is... we might need to strip off the prefix, convert to integer, do the check for input, then again do the check for output
    internal class IONameCheck
    {
        /// <summary>
        /// Tries the name as given, then as a number rendered through each display format with the
        /// prefix; the first format that matches wins and its text goes to outputString.
        /// </summary>
        private bool Check(string ioName, ResourceDeviceInfo rdi, string regexStr, ref string outputString)
        {
            Regex reg = new Regex(regexStr);
            try
            {
                if (reg.IsMatch(ioName))  // translate string input to representation: Aux1 stays Aux1 etc
                {
                    outputString = ioName;
                    return true;
                }

                // also check if it is just numeric, translating it with the display formats
                if (rdi.IODisplayPrefix != null && rdi.IODisplayPrefix != "")
                {
                    if (ioName.StartsWith(rdi.IODisplayPrefix))
                    {
                        // Only digits after the prefix are reformatted: with prefix "In", format
                        // "{0:D3}" and "In7", the candidate is "In007".
                        string bare = ioName.Substring(rdi.IODisplayPrefix.Length); // remove the prefix
                                                                                    // else check to see if it is numeric.
                        if (rdi.IOType == IOFormatType.NUMERIC && Utils.IsNumeric(bare))
                        {
                            // OK, convert the given number to number string 
                            int tryAgain = Convert.ToInt32(bare);
                            for (int i = 0; i < rdi.IODisplayFormat.Count; i++)
                            {
                                bare = string.Format(rdi.IODisplayFormat[i], tryAgain);
                                // now, compare patterns with the io name here as well ..
                                if (reg.IsMatch(rdi.IODisplayPrefix + bare))
                                {
                                    outputString = rdi.IODisplayPrefix + bare;
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A name without the prefix has the prefix added before matching, so "7"
                        // can match as "In007".
                        string bare2 = ioName;

                        // else check to see if it is numeric.
                        if (rdi.IOType == IOFormatType.NUMERIC)
                        {
                            if (Utils.IsNumeric(bare2))
                            {
                                // OK, convert the given number to number string 
                                int tryAgain = Convert.ToInt32(bare2);
                                for (int i = 0; i < rdi.IODisplayFormat.Count; i++)
                                {
                                    bare2 = string.Format(rdi.IODisplayFormat[i], tryAgain);
                                    // now, compare patterns with the io name here as well ..
                                    if (reg.IsMatch(rdi.IODisplayPrefix + bare2))
                                    {
                                        outputString = rdi.IODisplayPrefix + bare2;
                                        return true;
                                    }
                                }
                            }
                            else
                                throw new Exception("Unexpected case handling #2 in IONameCheck.  IO is " + bare2);
                        }
                        else
                        {
                            if (reg.IsMatch(rdi.IODisplayPrefix + ioName))
                            {
                                outputString = rdi.IODisplayPrefix + ioName;
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // else check to see if it is numeric.
                    string bare = ioName;
                    if (rdi.IOType == IOFormatType.NUMERIC && (Utils.IsNumeric(bare)))
                    {
                        // OK, convert the given number to number string 
                        int tryAgain = Convert.ToInt32(bare);
                        for (int i = 0; i < rdi.IODisplayFormat.Count; i++)
                        {
                            bare = string.Format(rdi.IODisplayFormat[i], tryAgain);
                            // now, compare patterns with the io name here as well ..
                            if (reg.IsMatch(bare))
                            {
                                outputString = bare;
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                return false;
            }
            // Every failed path clears outputString.
            outputString = "";
            return false;
        }

        public bool ValidDeviceInput(string deviceName, string valueToCheck, ref string ioName)
        {
            TopologyObject to = Tables.GetSwitcherRouterEntry(deviceName);
            // An unknown device or one without resource device info is always reported invalid.
            if (to != null)
            {
                ResourceDeviceInfo rdi = to.GetResourceDeviceInfo();
                if (rdi != null)
                {
                    string regEx = rdi.InputIORegExFilter;
                    if (regEx != null)
                    {
                        if (Check(valueToCheck.ToString(), rdi, regEx, ref ioName))
                        {
                            // See the note for ValidDeviceOutput - need:
                            // 1) regex check
                            // 2) inputlist (if it is non-zero)

                            // For each string in the dev inputlist, check it.  If it is, fine
                            // If the device list is empty, then the regex NEEDS to be comprehensive !!!
                            ResourceIO.ResourceIOSpec ioSpec = ResourceIO.GetResourceIOSpec(rdi.ProtocolName);
                            // A non-empty protocol input list must contain the name as well; an
                            // empty one leaves the regex as the only check.
                            if (ioSpec.InputList != null && ioSpec.InputList.Length > 0)
                            {
                                // The list is checked with the caller's original text, not the
                                // translated ioName.
                                if (ResourceIO.IsValidInputOutputName(ioSpec, valueToCheck))
                                    return true;
                            }
                            else
                                return true;
                        }
                        else
                            return false;
                    }
                    else
                        return true; // no input allowed on this device - anything goes
                }
            }

            return false;
        }

        public bool ValidDeviceOutput(string deviceName, string valueToCheck, ref string ioName)
        {

            // Unlike ValidDeviceInput, this scans the list by exact name, and a device without
            // info falls through to keep searching.
            foreach (TopologyObject to in Tables.switcherRouterDeviceList)
            {

                if (to.Name == deviceName)
                {
                    ResourceDeviceInfo rdi = to.GetResourceDeviceInfo();
                    if (rdi != null)
                    {
                        string regEx = rdi.OutputIORegExFilter;
                        if (regEx != null)
                        {
                            if (Check(valueToCheck.ToString(), rdi, regEx, ref ioName))
                            {
                                // Now, we could get something like:
                                // 
                                // regex: ^(\|Gen([1-9]([0-9])*|100))$
                                // protocol: GVG-Native
                                // * Physical Output List (will have some side information)
                                // 
                                // So, need:
                                // 1) regex match
                                // 2) (if outputlist is not empty){ make sure it is in the output list! }

                                ResourceIO.ResourceIOSpec ioSpec = ResourceIO.GetResourceIOSpec(rdi.ProtocolName);
                                if (ioSpec.OutputList != null && ioSpec.OutputList.Length > 0)
                                {
                                    // Again checks the untranslated value against the protocol
                                    // list.
                                    if (ResourceIO.IsValidInputOutputName(ioSpec, valueToCheck))
                                        return true;
                                }
                                else
                                    return true;
                            }
                            else
                                return false; // not valid if not in filter
                        }
                        else
                            return true; // no output allowed on this device - anything goes
                    }
                }
            }

            return false;
        }
    }
}
