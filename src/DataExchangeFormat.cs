/*
 * Wraps configuration objects (GPI specs, port devices, control expressions and IO specs) behind
 * one DEobject shape, so a caller can ask any wrapper for any named field as a string. The base
 * class returns null for every field, and each subclass overrides only the fields it can answer.
 * Several subclasses build other wrappers on the fly: DEgpi creates DEgpinumber and DEport
 * objects. Many getters first check that the wrapped object is still listed in a static table
 * (Tables, PortDeviceList, TSISystemList) and return null otherwise. The indexer splits a list
 * wrapper into single-item wrappers, and DefaultEvaluation picks the field each type yields by
 * default.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Renders a set of GPI specs as their physical addresses joined by commas.
    /// </summary>
    public class DEgpinumber : DEobject
    {
        /// <summary>
        /// Holds the caller's list by reference, so later changes to that list show up in ToString
        /// and in the indexer.
        /// </summary>
        List<GPISpec> _gpiList = null;

        public DEgpinumber(List<GPISpec> gpiList)
        {
            _gpiList = gpiList;
        }

        /// <summary>
        /// A single spec is wrapped in a new one-item list so that the indexer and ToString work
        /// the same way as for a group.
        /// </summary>
        public DEgpinumber(GPISpec gpispec)
        {
            _gpiList = new List<GPISpec>();
            _gpiList.Add(gpispec);
        }


        public override DEobject this[int idx]
        {
            get
            {
                // An index outside 0..Count-1 yields null rather than throwing; for example, index
                // 3 on three specs returns null.
                if (idx >= 0 && idx < _gpiList.Count)
                {
                    // Returns a fresh one-spec wrapper, so its ToString gives just that one
                    // address.
                    return new DEgpinumber(_gpiList[idx]);
                }
                return null;
            }
        }

        public override string ToString()
        {
            string rv = "";
            foreach (GPISpec gpi in _gpiList)
            {
                // The separator is a bare comma with no space, and entries stay in list order:
                // addresses 5, 7 and 2 give "5,7,2". An empty list gives "".
                if (rv.Length > 0) rv += ",";
                rv += gpi.PhysicalAddress.ToString();
            }
            return rv;
        }

        public override string DefaultEvaluation
        {
            get
            {
                return ToString();
            }
        }
    }

    /// <summary>
    /// Presents a group of GPI specs as one object, deriving numbers, ranges and port details from
    /// the whole list.
    /// </summary>
    public class DEgpi : DEobject
    {
        List<GPISpec> _gpiList;

        public DEgpi(List<GPISpec> gpiList)
        {
            _gpiList = gpiList;
        }

        public override string Number
        {
            get
            {
                // Same text as DEgpinumber over the whole group, for example "5,7,2".
                return (new DEgpinumber(_gpiList)).ToString();
            }
        }

        public override string Name
        {
            get
            {
                return (new DEgpiname(_gpiList)).ToString();
            }
        }

        public override string Start
        {
            get
            {
                // Finds the smallest physical address rather than the first one: addresses 5, 7
                // and 2 give "2". An empty list skips the loop and returns "-1".
                int start=-1;
                for(int i=0;i<_gpiList.Count;i++)
                {
                    if (i == 0) start = _gpiList[i].PhysicalAddress;
                    else if (start > _gpiList[i].PhysicalAddress) start = _gpiList[i].PhysicalAddress;
                }

                return start.ToString();
            }
        }

        public override string Length
        {
            get
            {
                return _gpiList.Count.ToString();
            }
        }

        public override string ListL
        {
            get
            {
                return GetGPIInputLogicalList();
            }
        }

        public override string TSIName
        {
            get
            {
				// Port details come from the first spec's device only. An empty list yields null.
				if (_gpiList.Count > 0)
					return _gpiList[0].GPIPortDevice.TSIName;
				else
					return null;
            }
        }

        public override string TSIID
        {
            get
            {
				if (_gpiList.Count > 0)
					return _gpiList[0].GPIPortDevice.TSISystem.InterfaceNumber;
				else
					return null;
            }
        }

        public override string Connector
        {
            get
            {
				// Each read of Port builds a new DEport, so this check and the call after it use
				// two separate wrappers over the same device.
				if (Port != null)
					return Port.Connector;
				else
					return null;
            }
        }

        public override DEport Port
        {
            get
            {
				if (_gpiList.Count > 0)
					return new DEport(_gpiList[0].GPIPortDevice);
				else
					return null;
            }
        }

        public override string GetGPINumber(int idx)
        {
            // An index at or past Count returns the marker text instead of an address.
            if (idx < _gpiList.Count)
            {
                // Wraps the whole list and then indexes it, so the result is the single address at
                // idx.
                return (new DEgpinumber(_gpiList))[idx].ToString();
            }
            return "[invalid gpi num idx]";
        }

        public override DEgpinumber GetGPINumber()
        {
            return new DEgpinumber(_gpiList);
        }

        /// <summary>
        /// Compresses the logical input numbers into ranges. A presence array is filled first, then
        /// scanned for runs of consecutive set slots. Inputs 1, 2, 3, 5, 7 and 8 give "1-3,5,7-8".
        /// Duplicates collapse into one slot, and an empty list leaves maxLogical at -1, so the
        /// array is empty and the result is "".
        /// </summary>
        private string GetGPIInputLogicalList()
        {
            int maxLogical = -1;
            for (int i = 0; i < _gpiList.Count; i++)
            {
                if (_gpiList[i].LogicalInput > maxLogical) maxLogical = _gpiList[i].LogicalInput;
            }

            // Sized maxLogical+1 so that the largest logical number is a valid index.
            bool[] gpiPresentArray = new bool[maxLogical + 1];
            for (int i = 0; i < _gpiList.Count; i++)
            {
                gpiPresentArray[_gpiList[i].LogicalInput] = true;
            }

            int rangeStart = -1;
            int rangeEnd = -1;
            string gpiPresentList="";
            // Within a run, the previous slot is always set, because any unset slot closes the run
            // first. The check on i-1 therefore only extends the open run.
            for (int i = 0; i < gpiPresentArray.Length; i++)
            {
                if (gpiPresentArray[i])
                {
                    if (rangeStart == -1)
                    {
                        rangeStart = i;
                        rangeEnd = i;
                    }
                    else if (gpiPresentArray[i - 1])
                    {
                        rangeEnd = i;
                    }
                }
                else if (rangeStart >= 0)
                {
                    // A gap closes the open run. A run longer than one is written as "start-end",
                    // a lone number as itself, and runs are separated by commas.
                    if (gpiPresentList != "") gpiPresentList += ",";
                    if(rangeEnd != rangeStart) gpiPresentList += rangeStart.ToString() + "-" + rangeEnd.ToString();
                    else gpiPresentList += rangeEnd.ToString();

                    rangeStart = -1;
                    rangeEnd = -1;
                }
            }

            // The last slot is always set, since it is maxLogical. So when the list is not empty,
            // the final run is still open here and must be written out after the loop.
            if (rangeStart >= 0)
            {
                if (gpiPresentList != "") gpiPresentList += ",";
                if(rangeEnd != rangeStart) gpiPresentList += rangeStart.ToString() + "-" + rangeEnd.ToString();
                else gpiPresentList += rangeEnd.ToString();
            }

            return gpiPresentList;
        }


        public override string DefaultEvaluation
        {
            get
            {
                // Defaults to the comma-joined physical addresses.
                return Number;
            }
        }
    }
    /// <summary>
    /// Exposes an output control expression only while it is still listed in
    /// Tables.outputControlExpList. A null or removed expression yields null for every field.
    /// </summary>
    public class DEoutputexpression : DEobject
    {
        ControlExpression _ce = null;

        public DEoutputexpression(ControlExpression ce)
        {
            _ce = ce;
        }

        public override string Name
        {
            get
            {
                if (_ce != null && Tables.outputControlExpList.Contains(_ce))
                {
                    return _ce.Name;
                }
                return null;
            }
        }

        public override string Description
        {
            get
            {
                if (_ce != null && Tables.outputControlExpList.Contains(_ce))
                {
                    return _ce.Description;
                }
                return null;
            }
        }

        public override string Content1
        {
            get
            {
                if (_ce != null && Tables.outputControlExpList.Contains(_ce))
                {
                    // Content1 carries the expression text itself.
                    return _ce.Expression;
                }
                return null;
            }
        }
    }
    public class DEport : DEobject
    {
        PortDevice _portDevice = null;

        public DEport(PortDevice portDevice)
        {
            _portDevice = portDevice;
        }

        public override string Name
        {
            get
            {
                // Unlike the other getters here, Name needs only a non-null device and not
                // membership in PortDeviceList.
                if (_portDevice != null)
                {
                    return _portDevice.Name;
                }
                return null;
            }
        }

        public override string TSIName
        {
            get
            {
                if (_portDevice != null && PortDeviceList.Contains(_portDevice))
                {
                    return _portDevice.TSIName;
                }
                return null;
            }
        }

        public override string TSIID
        {
            get
            {
                // Also requires the device's TSI system to be non-null and still listed in
                // TSISystemList.
                if (_portDevice != null && PortDeviceList.Contains(_portDevice) && _portDevice.TSISystem != null && TSISystemList.Contains(_portDevice.TSISystem))
                {
                   return _portDevice.TSISystem.InterfaceNumber;
                }
                return null;
            }
        }

        public override string Connector
        {
            get
            {
                // Collects connector labels according to the device type, then joins them with ",
                // ". A null or unlisted device gives "".
                List<string> connectorList = new List<string>();

                if (_portDevice != null && PortDeviceList.Contains(_portDevice))
                {
                    PortDeviceType pdt = _portDevice.GetPortDeviceType();

                    // A type equal to the enum's default value is handled like a router, through
                    // the resource-device port usage.
                    if (pdt == PortDeviceType.ROUTER || pdt == default(PortDeviceType))
                    {
                        ResourceDeviceTemplate.ResourceDeviceInfo rdi = _portDevice.GetResourceDeviceInfo();
                        if (rdi != null)
                        {
                            PortUsage pu = rdi.Port;

                            PortUsageToConnectorList(pu, connectorList);
                        }
                    }
                    else if (pdt == PortDeviceType.UMD)
                    {
                        StatusDeviceTemplate.StatusDeviceInfo sdi = _portDevice.GetStatusDeviceInfo();
                        if (sdi != null)
                        {
                            PortUsage pu = sdi.Port;

                            PortUsageToConnectorList(pu, connectorList);
                        }
                    }
                    else if (pdt == PortDeviceType.PARALLEL_4211 || pdt == PortDeviceType.RCP)
                    {
                        // For 4211 parallel and RCP ports, adds connectors from every 4211
                        // interface device on this port and sums their sizes. It then adds one
                        // "IOn" label for each started block of 8 bits. For example, sizes 48 and
                        // 16 make 64 bits, giving IO1 to IO8, while 20 bits gives IO1 to IO3.
                        int bitCount = 0;

                        foreach (ParallelInterfaceDevice pid in Tables.interfaceDevice4211List)
                        {
                            if (pid.Port == _portDevice)
                            {
                                PortUsageToConnectorList(pid.Port.PortUsage, connectorList);
                                int deviceBitCount = 0;
                                // A size that cannot be converted throws, the exception is
                                // swallowed, and that device counts as 0 bits.
                                try { deviceBitCount = Convert.ToInt32(pid.Size); }
                                catch { }

                                bitCount += deviceBitCount;
                            }
                        }

                        for (int i = 0, j = 1; i < bitCount; i += 8, j++)
                        {
                            connectorList.Add("IO" + j.ToString());
                        }
                    }
                }

                string rv = "";
                foreach (string connector in connectorList)
                {
                    if (rv != "") rv += ", ";
                    rv += connector;
                }

                return rv;
            }
        }

        /// <summary>
        /// Adds the primary and secondary COM port names and the label "Ethernet", each at most
        /// once. This allows repeated calls for several devices on one port without duplicates. A
        /// null usage adds nothing.
        /// </summary>
        private void PortUsageToConnectorList(PortUsage pu, List<string> connectorList)
        {
            if (pu != null)
            {
                if (pu.UseComm == true && !connectorList.Contains(_portDevice.PrimaryCOMPort))
                {
                    connectorList.Add(_portDevice.PrimaryCOMPort);
                }
                if (pu.UseSecondaryComm == true && !connectorList.Contains(_portDevice.SecondaryCOMPort))
                {
                    connectorList.Add(_portDevice.SecondaryCOMPort);
                }
                // Primary and secondary TCP/IP both map to the single "Ethernet" label.
                if (pu.UseTCPIP == true || pu.UseSecondaryTCPIP == true)
                {
                    if (!connectorList.Contains("Ethernet"))
                        connectorList.Add("Ethernet");
                }
            }
        }

        public override string DefaultEvaluation
        {
            get
            {
                // Defaults to the port device's name.
                return Name;
            }
        }
    }
    /// <summary>
    /// Exposes a status-device control expression only if it is a UMD, GPI-output or LED expression
    /// still listed in its matching table. Any other subclass, or an unlisted one, yields null.
    /// </summary>
    public class DEstatusexpression : DEobject
    {
        StatusDeviceControlExpression _dce = null;
        string _nodeType = null;

        public DEstatusexpression(StatusDeviceControlExpression dce, string nodeType)
        {
            _dce = dce;
            _nodeType = nodeType;
        }

        public override string Name
        {
            get
            {
                // Each type is cast and checked against its own list, so an expression is accepted
                // only by the list for its type.
                if (_dce != null && ( ((_dce is UMDControlExpression) && Tables.umdControlExpList.Contains((UMDControlExpression)_dce)) ||
                        ((_dce is GPIOutputControlExpression) && Tables.gpiControlExpList.Contains((GPIOutputControlExpression)_dce)) ||
                        ((_dce is LEDControlExpression) && Tables.LEDControlExpList.Contains((LEDControlExpression)_dce)) ))
                {
                    return _dce.Name;
                }
                return null;
            }
        }

        public override string Description
        {
            get
            {
                if (_dce != null && ( ((_dce is UMDControlExpression) && Tables.umdControlExpList.Contains((UMDControlExpression)_dce)) ||
                        ((_dce is GPIOutputControlExpression) && Tables.gpiControlExpList.Contains((GPIOutputControlExpression)_dce)) ||
                        ((_dce is LEDControlExpression) && Tables.LEDControlExpList.Contains((LEDControlExpression)_dce)) ))
                {
                    return _dce.Description;
                }
                return null;
            }
        }

        public override string Content1
        {
            get
            {
                if (_dce != null && ( ((_dce is UMDControlExpression) && Tables.umdControlExpList.Contains((UMDControlExpression)_dce)) ||
                        ((_dce is GPIOutputControlExpression) && Tables.gpiControlExpList.Contains((GPIOutputControlExpression)_dce)) ||
                        ((_dce is LEDControlExpression) && Tables.LEDControlExpList.Contains((LEDControlExpression)_dce)) ))
                {
                    return _dce.Expression;
                }
                return null;
            }
        }

        public override string Content2
        {
            get
            {
                return "Not implemented";
            }
        }

        public override string DefaultEvaluation
        {
            get
            {
                // Defaults to the expression text.
                return this.Content1;
            }
        }
    }

    /// <summary>
    /// Base of every wrapper: each field returns null unless a subclass overrides it, so callers
    /// can query any field on any wrapper.
    /// </summary>
    public class DEobject
    {
        public virtual string Name
        {
            get
            {
                return null;
            }
        }

        public virtual string Resource
        {
            get
            {
                return null;
            }
        }

        public virtual string IOSpec
        {
            get
            {
                return null;
            }
        }

        public virtual DEiospec GetIOSpec(int idx)
        {
            return null;
        }

        public virtual DEiospec GetIOSpec()
        {
            return null;
        }

        public virtual DEresource GetResource()
        {
            return null;
        }

        public virtual DEioname GetIOName()
        {
            return null;
        }

        public virtual DEgpinumber GetGPINumber()
        {
            return null;
        }

        public virtual string GetIOName(int idx)
        {
            return null;
        }

        public virtual string GetGPINumber(int idx)
        {
            return null;
        }

        public virtual string IOName
        {
            get
            {
                return null;
            }
        }

        public virtual string Long
        {
            get
            {
                return null;
            }
        }

        public virtual string Short
        {
            get
            {
                return null;
            }
        }

        public virtual string StyleA
        {
            get
            {
                return null;
            }
        }

        public virtual string StyleB
        {
            get
            {
                return null;
            }
        }

        public virtual string Number
        {
            get
            {
                return null;
            }
        }

        public virtual string Start
        {
            get
            {
                return null;
            }
        }

        public virtual string Length
        {
            get
            {
                return null;
            }
        }

        public virtual string ListL
        {
            get
            {
                return null;
            }
        }

        public virtual string ListP
        {
            get
            {
                return null;
            }
        }

        public virtual string TSIName
        {
            get
            {
                return null;
            }
        }

        public virtual string TSIID
        {
            get
            {
                return null;
            }
        }

        public virtual DEport Port
        {
            get
            {
                return null;
            }
        }

        public virtual string Connector
        {
            get
            {
                return null;
            }
        }

        public virtual string Pin
        {
            get
            {
                return null;
            }
        }

        public virtual string Description
        {
            get
            {
                return null;
            }
        }

        public virtual string Content1
        {
            get
            {
                return null;
            }
        }

        public virtual string Content2
        {
            get
            {
                return null;
            }
        }

        public virtual string RCPIndex
        {
            get
            {
                return null;
            }
        }

        public virtual string RCPNumber
        {
            get
            {
                return null;
            }
        }

        public virtual string RCPBitmap
        {
            get
            {
                return null;
            }
        }

        public virtual string GPI
        {
            get
            {
                return null;
            }
        }

        public virtual string LogicalIndexInGroup
        {
            get
            {
                return null;
            }
        }

        public virtual string LogicalNumberInGroup
        {
            get
            {
                return null;
            }
        }

        public virtual string LogicalBitmapInGroup
        {
            get
            {
                return null;
            }
        }

        public virtual string GroupIndex
        {
            get
            {
                return null;
            }
        }

        public virtual string GroupNumber
        {
            get
            {
                return null;
            }
        }

        public virtual string ID
        {
            get
            {
                return null;
            }
        }

        public virtual string GetRCPMacroDefinition(string macroName)
        {
            return null;
        }

        public virtual object GetObject(string parameterName)
        {
            return null;
        }

        /// <summary>
        /// Returns the given name unchanged by default.
        /// </summary>
        public virtual string GetOverrideName(string name)
        {
            return name;
        }

        public virtual string DefaultEvaluation
        {
            get
            {
                return null;
            }
        }

        public virtual DEobject this[int idx]
        {
            get
            {
                // Treats a plain object as a one-item list: index 0 is the object itself, and any
                // other index is null.
                return idx == 0 ? this : null;
            }
        }
    }
    /// <summary>
    /// Renders IO specs as each IO followed by "[Level]" when a level is present, joined by ", "
    /// (with a space, unlike the GPI number list). For example, A1 at level H and B2 with no level
    /// give "A1[H], B2".
    /// </summary>
    public class DEioname : DEobject
    {
        List<IOSpec> _iospec = null;

        public DEioname(List<IOSpec> iospec)
        {
            _iospec = iospec;
        }

        public DEioname(IOSpec iospec)
        {
            _iospec = new List<IOSpec>();
            _iospec.Add(iospec);
        }


        /// <summary>
        /// Out-of-range indexes yield null, and in-range ones yield a one-spec wrapper.
        /// </summary>
        public override DEobject this[int idx]
        {
            get
            {
                if (idx >= 0 && idx < _iospec.Count)
                {
                    return new DEioname(_iospec[idx]);
                }
                return null;
            }
        }

        public override string ToString()
        {
            string rv = "";
            foreach (IOSpec rd in _iospec)
            {
                if (rv.Length > 0) rv += ", ";
                rv += rd.IO;
                if (!string.IsNullOrEmpty(rd.Level)) rv += "[" + rd.Level + "]";
            }
            return rv;
        }

        public override string DefaultEvaluation
        {
            get
            {
                return ToString();
            }
        }
    }
}
