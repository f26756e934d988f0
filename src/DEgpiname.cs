/*
 * Turns a list of GPI specs into an expression object. Indexing yields one DEgpinumber per entry,
 * and ToString joins each GPI's display number with commas. For each GPI, ToString scans nine
 * interface device lists in Tables in a fixed order, looking for a device on the same port that
 * has an alias for the GPI's physical address. The first alias found replaces the number, and
 * otherwise the physical address is printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TallyConsoleApplication
{
    public class DEgpiname : DEobject
    {
        private List<GPISpec> _gpiList;

        //--------------------------------------------------------------------------------------------------
        public DEgpiname(List<GPISpec> gpiList)
        {
            // Keeps the caller's list reference rather than a copy, so later additions or removals
            // by the caller show up in indexing and ToString.
            _gpiList = gpiList;
        }

        public DEgpiname(GPISpec gpispec)
        {
            // Wraps a single spec in a new one-element list so that both constructors share the
            // same code paths.
            _gpiList = new List<GPISpec>();
            _gpiList.Add(gpispec);
        }





        //--------------------------------------------------------------------------------------------------
        public override DEobject this[int idx]
        {
            get
            {
                // An out-of-range index returns null instead of throwing; with two GPIs, both
                // this[2] and this[-1] give null. Each call creates a new DEgpinumber.
                if (idx >= 0 && idx < _gpiList.Count)
                {
                    return (new DEgpinumber(_gpiList[idx]));
                }

                return (null);
            }
        }





        //--------------------------------------------------------------------------------------------------
        public override string ToString()
        {
            string s = "";
            // altGPINumber carries over between GPIs, but it is read only when parallelDevice was
            // set during the same pass, which happens only right after a non-null alias was
            // assigned.
            string altGPINumber = null;
            ParallelInterfaceDevice parallelDevice;

            foreach (GPISpec gpi in _gpiList)
            {
                // Reset for each GPI so that a match found for the previous GPI does not skip the
                // device search for this one.
                parallelDevice = null;
                foreach (Parallel4211Device d4211 in Tables.interfaceDevice4211List)
                {
                    if (d4211.Port == gpi.GPIPortDevice)
                    {
                        // A device on the matching port that returns a null alias does not end the
                        // search. The loop moves on to other devices on that port and then to the
                        // later lists.
                        altGPINumber = d4211.GetGPIInputAlias(gpi.PhysicalAddress);

                        if (altGPINumber != null)
                        {
                            parallelDevice = d4211;
                            break;
                        }
                    }
                }

                // Each later list is searched only when no earlier list produced an alias, so the
                // first list in this order that has an alias decides the text.
                if (parallelDevice == null)
                {
                    foreach (Parallel4212Device d4212 in Tables.interfaceDevice4212List)
                    {
                        if (d4212.Port == gpi.GPIPortDevice)
                        {
                            altGPINumber = d4212.GetGPIInputAlias(gpi.PhysicalAddress);

                            if (altGPINumber != null)
                            {
                                parallelDevice = d4212;
                                break;
                            }
                        }
                    }
                }

                if (parallelDevice == null)
                {
                    foreach (RCPDevice dRCP in Tables.interfaceDeviceRCPList)
                    {
                        if (dRCP.Port == gpi.GPIPortDevice)
                        {
                            altGPINumber = dRCP.GetGPIInputAlias(gpi.PhysicalAddress);

                            if (altGPINumber != null)
                            {
                                parallelDevice = dRCP;
                                break;
                            }
                        }
                    }
                }


                if (parallelDevice == null)
                {
                    foreach (ParallelEmberPlusDevice dEmberPlus in Tables.interfaceDeviceEmberPlusList)
                    {
                        if (dEmberPlus.Port == gpi.GPIPortDevice)
                        {
                            altGPINumber = dEmberPlus.GetGPIInputAlias(gpi.PhysicalAddress);

                            if (altGPINumber != null)
                            {
                                parallelDevice = dEmberPlus;
                                break;
                            }
                        }
                    }
                }



                if (parallelDevice == null)
                {
                    foreach (ParallelGrassValleyLDKDevice dGrassValleyLDK in Tables.interfaceDeviceGrassValleyLDKList)
                    {
                        if (dGrassValleyLDK.Port == gpi.GPIPortDevice)
                        {
                            altGPINumber = dGrassValleyLDK.GetGPIInputAlias(gpi.PhysicalAddress);

                            if (altGPINumber != null)
                            {
                                parallelDevice = dGrassValleyLDK;
                                break;
                            }
                        }
                    }
                }



                if (parallelDevice == null)
                {
                    foreach (ParallelModbusRtuDevice dModbusRtu in Tables.interfaceDeviceModbusRtuList)
                    {
                        if (dModbusRtu.Port == gpi.GPIPortDevice)
                        {
                            altGPINumber = dModbusRtu.GetGPIInputAlias(gpi.PhysicalAddress);

                            if (altGPINumber != null)
                            {
                                parallelDevice = dModbusRtu;
                                break;
                            }
                        }
                    }
                }



                if (parallelDevice == null)
                {
                    foreach (ParallelModbusAsciiDevice dModbusAscii in Tables.interfaceDeviceModbusAsciiList)
                    {
                        if (dModbusAscii.Port == gpi.GPIPortDevice)
                        {
                            altGPINumber = dModbusAscii.GetGPIInputAlias(gpi.PhysicalAddress);

                            if (altGPINumber != null)
                            {
                                parallelDevice = dModbusAscii;
                                break;
                            }
                        }
                    }
                }



                if (parallelDevice == null)
                {
                    foreach (ParallelSmpte2110Device dSmpte2110 in Tables.interfaceDeviceSmpte2110List)
                    {
                        if (dSmpte2110.Port == gpi.GPIPortDevice)
                        {
                            altGPINumber = dSmpte2110.GetGPIInputAlias(gpi.PhysicalAddress);

                            if (altGPINumber != null)
                            {
                                parallelDevice = dSmpte2110;
                                break;
                            }
                        }
                    }
                }

                if (parallelDevice == null)
                {
                    foreach (ParallelFutureDevice dFuture in Tables.interfaceDeviceFutureList)
                    {
                        if (dFuture.Port == gpi.GPIPortDevice)
                        {
                            altGPINumber = dFuture.GetGPIInputAlias(gpi.PhysicalAddress);

                            if (altGPINumber != null)
                            {
                                parallelDevice = dFuture;
                                break;
                            }
                        }
                    }
                }

                // A comma goes before every entry except the first; for GPIs 3 and 7 where 7 has
                // the alias "A1", the result is "3,A1".
                if (s.Length > 0)
                {
                    s += ",";
                }

                // Because the variable is declared as ParallelInterfaceDevice, this test is false
                // only when it is null. A matched device whose alias is an empty string still
                // falls back to the physical address.
                if (parallelDevice is ParallelInterfaceDevice)
                {
                    if (string.IsNullOrEmpty(altGPINumber))
                    {
                        s += (gpi.PhysicalAddress.ToString());
                    }
                    else
                    {
                        s += (altGPINumber);
                    }
                }
                else
                {
                    s += gpi.PhysicalAddress.ToString();
                }
            }

            // An empty GPI list returns an empty string.
            return (s);
        }



    }
}
