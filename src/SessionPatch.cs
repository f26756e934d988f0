/*
 * Rewrites a GPI input target string saved in session format 1.0, of the form device::n|n|...,
 * into the current form. Targets of any other drag-drop type come back unchanged and are not
 * logged.
 */
using System;

namespace TallyConsoleApplication
{
    public class SessionPatch
    {
        public static string Patch_1_0_GPIInputObject(string target, DragDropObjectType ddType)
        {
            string original = target;
            if (ddType == DragDropObjectType.GPI_INPUTS)
            {
                int index = target.IndexOf("::");
                if (index > 0)
                {
                    string[] parts = target.Substring(index + 2).Split('|');
                    string fixedTarget = "";
                    string portDeviceName = target.Substring(0, index);

                    // The device is looked up by name first as a PARALLEL_4211, then as a
                    // PARALLEL_4212 and then as an RCP port device, and the first match is used.
                    PortDevice pd = PortDeviceList.GetPortDevice(portDeviceName, PortDeviceType.PARALLEL_4211);

                    if (pd == null)
                    {
                        pd = PortDeviceList.GetPortDevice(portDeviceName, PortDeviceType.PARALLEL_4212);
                        if (pd == null)
                        {
                            pd = PortDeviceList.GetPortDevice(portDeviceName, PortDeviceType.RCP);
                        }
                    }

                    if (pd != null)
                    {
                        // Only numeric parts are kept. The first part, if numeric, becomes an
                        // offset from the device's ParallelAddressBlock, and the remaining parts
                        // are re-printed as integers. For example, 130|5|x with an address block
                        // of 128 becomes 2|5, prefixed by pd.Name and ::.
                        for (int i = 0; i < parts.Length; i++)
                        {
                            if (Utils.IsNumeric(parts[i]))
                            {
                                if (!string.IsNullOrEmpty(fixedTarget))
                                {
                                    fixedTarget += "|";
                                }

                                if (i == 0)
                                {
                                    int firstInputIndex = Convert.ToInt32(parts[i]) - Convert.ToInt32(pd.ParallelAddressBlock);
                                    fixedTarget += firstInputIndex.ToString();
                                }
                                else
                                {
                                    fixedTarget += Convert.ToInt32(parts[i]).ToString();
                                }
                            }
                        }
                        target = pd.Name + "::" + fixedTarget;
                    }
                    else
                    {
                        Trace.LogError("Unable to patch from session 1.0 - GPI Input object fix:  Cannot find port device " + portDeviceName);
                    }
                }
                // This is logged whenever the type is GPI_INPUTS, even when no :: was found after
                // the first character or the device was missing and target is unchanged.
                Trace.TraceEvent("Patching from session 1.0 - GPI Input object fix:  original=" + original + "     fixed=" + target);
            }
            return target;
        }
    }
}
