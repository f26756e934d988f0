/*
 * Checks port-device rows from the port device grid and turns every problem into a
 * ValidationResult error tied to a grid page, column and row. SessionValidate_PortDeviceTable
 * checks one row on its own: name, type, protocol, router level, display address, parallel address
 * and port choice, and TSI. SessionValidate_PortDeviceTable_UniqueCheck compares each row of a
 * table against every device in the five shared PortDeviceList lists to find duplicate names,
 * addresses and ports on the same TSI. It uses the CurrentHas… helpers for the COM and server-port
 * tests. SessionValidate_PortConfigPanel checks the connection settings that the device's
 * PortUsage marks as in use, and reports them without a column.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        #region Validation Methods
        /// <summary>
        /// Checks the single PortDevice at table[row] and returns a fresh ValidationResult holding
        /// every problem found, so one row can yield several errors. The row must be a valid index
        /// and the entry must be a PortDevice, or the cast below throws. Router, switcher and
        /// display devices are checked for protocol and device-specific fields. Other typed devices
        /// are checked for parallel port and address settings. A device of type NONE gets only a
        /// type error. The TSI check at the end runs for every type.
        /// </summary>
        private ValidationResult SessionValidate_PortDeviceTable(IList table, int row)
        {
            ValidationResult validationResult = new ValidationResult();

            PortDevice pd = (PortDevice)table[row];
            if (string.IsNullOrEmpty(pd.Name))
            {
                // Each AddError call places the error on a grid cell by passing the page that
                // holds the column, the column index, the row, and the column's displayed position
                // from _mappedColumn, so the message can be shown against that cell.
                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(portDeviceGridView.PrimaryColumnIndex), portDeviceGridView.PrimaryColumnIndex, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(portDeviceGridView.PrimaryColumnIndex), "No name assigned to port device");
            }
            else if (pd.Name.EndsWith(" "))
            {
                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(portDeviceGridView.PrimaryColumnIndex), portDeviceGridView.PrimaryColumnIndex, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(portDeviceGridView.PrimaryColumnIndex), "Name cannot end with a space");
            }
            // Router, switcher and display devices are configured through a protocol, while every
            // other non-NONE type falls to the parallel/GPI branch further down. The two branches
            // never both run for one device.
            if (pd.Type == PortDeviceType.ROUTER || pd.Type == PortDeviceType.SWITCHER || pd.Type == PortDeviceType.UMD)
            {
                if (string.IsNullOrEmpty(pd.Protocol))
                {
                    validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortProtocolColumn.Index), PortProtocolColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortProtocolColumn.Index), "No protocol assigned to port device");
                }

                // Among the three protocol-based types, only routers get the level checks and only
                // displays get the address and name-length checks. A switcher gets just the
                // protocol test above.
                if (pd.Type == PortDeviceType.ROUTER)
                {
                    ResourceDeviceTemplate.ResourceDeviceInfo deviceInfo = pd.GetResourceDeviceInfo();
                    // With no resource device info, for example when no protocol is chosen, all
                    // router level checks are skipped. The missing protocol has already been
                    // reported.
                    if (deviceInfo != null)
                    {
                        // A level is required unless the device info marks it optional. An
                        // optional level is still checked by ValidateRouterLevelName when one has
                        // been typed in.
                        if (!deviceInfo.OptionalLevel)
                        {
                            if (string.IsNullOrEmpty(pd.RouterLevel))
                            {
                                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(RouterLevelColumn.Index), RouterLevelColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(RouterLevelColumn.Index), "No level specified for router");
                            }
                            else
                            {
                                ValidateRouterLevelName(pd, validationResult, row);
                            }
                        }
                        else if (!string.IsNullOrEmpty(pd.RouterLevel))
                        {
                            ValidateRouterLevelName(pd, validationResult, row);
                        }
                    }
                }
                else if (pd.Type == PortDeviceType.UMD)
                {
                    StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = pd.GetStatusDeviceInfo();
                    if (statusDeviceInfo != null)
                    {
                        // The display IP is checked only when the status device's port uses TCP/IP
                        // and an address has been entered. An empty address is accepted here, and
                        // SessionValidate_PortConfigPanel covers the required-address rules.
                        if (statusDeviceInfo.Port != null)
                        {
                            if (statusDeviceInfo.Port.UseTCPIP)
                            {
                                if (!string.IsNullOrEmpty(pd.PrimaryIPOctets))
                                {
                                    if (!pd.GetIPAddress1().IsValidOctetAddress())
                                    {
                                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(UMDPrimaryIPColumn.Index), UMDPrimaryIPColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(UMDPrimaryIPColumn.Index), "Invalid IP address for display");
                                    }
                                }
                            }
                        }
                        // The name-length test applies only to screen-type displays. An empty name
                        // was already reported at the top of the method, so it is skipped here.
                        if (!string.IsNullOrEmpty(pd.Name))
                        {
                            if (statusDeviceInfo.IsScreenDevice)
                            {
                                // The allowed length is four less than what
                                // MaxStatusDeviceNameLength returns. For example, a return of 16
                                // gives a limit of 12, so a 13-character name is rejected and the
                                // message names 12.
                                int maxLength = MaxStatusDeviceNameLength() - 4;
                                if (pd.Name.Length > maxLength)
                                {
                                    validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Name cannot exceed " + maxLength.ToString() + " characters");
                                }
                            }
                        }
                    }
                }
            }
            else if (pd.Type != PortDeviceType.NONE)
            {
                if (string.IsNullOrEmpty(pd.TypeName))
                {
                    validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortTypeColumn.Index), PortTypeColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortTypeColumn.Index), "No port type has been assigned to port device");
                }
                if (pd.Type != PortDeviceType.LCP)
                {
                    // The missing-port error is shown in the parallel port column, even though the
                    // field tested is PrimaryCOMPort.
                    if (string.IsNullOrEmpty(pd.PrimaryCOMPort))
                    {
                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelPortColumn.Index), "No port was specified for this device");
                    }
                }
                if (pd.Type != PortDeviceType.LCP)
                {
                    // The base address goes through three tests in order: it must be present, it
                    // must be numeric, and then it must fall in range and be aligned. Only the
                    // first failing test adds an error.
                    if (string.IsNullOrEmpty(pd.GPIBaseAddress))
                    {
                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelAddressColumn.Index), "No starting address for the device was specified");
                    }
                    else if (!Utils.IsNumeric(pd.GPIBaseAddress))
                    {
                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelAddressColumn.Index), "Expecting numerical address value");
                    }
                    else
                    {
                        // The value is converted only after Utils.IsNumeric accepts the text.
                        int addressValue = Convert.ToInt32(pd.GPIBaseAddress);
                        // For example, 4096 is rejected as too large and 4088 is accepted because
                        // 4088 % 8 is 0. A value of 100 fails the alignment test because 100 % 8
                        // is 4. The range test comes first, so 4100 reports only the range error.
                        if (addressValue >= 4096)
                        {
                            validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelAddressColumn.Index), "Address value must be less than 4096");
                        }
                        else if (addressValue % 8 != 0)
                        {
                            validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelAddressColumn.Index), "Address value should be a multiple of 8");
                        }
                    }
                }
                if (pd.Type != PortDeviceType.LCP)
                {
                    // The port-choice rules are tried in order and at most one error is added. A
                    // third-party GPI type must use the "Network" port. Only PARALLEL_4212 may use
                    // "TXI-Series". Every type except VIRTUAL_GPI_TCPIP is barred from "Virtual
                    // GPI". VIRTUAL_GPI_TCPIP must use "Virtual GPI".
                    if (PortDevice.isThirdPartyGPIPortDeviceType(pd.Type) && pd.ParallelPort != "Network")
                    {
                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelPortColumn.Index), "Incompatible port for third party GPI device");
                    }
                    else if (pd.Type != PortDeviceType.PARALLEL_4212 && pd.ParallelPort == "TXI-Series")
                    {
                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelPortColumn.Index), "Incompatible port for TXI-series device");
                    }
                    else if (pd.Type != PortDeviceType.VIRTUAL_GPI_TCPIP)
                    {
                        if (pd.ParallelPort == "Virtual GPI")
                        {
                            // A VIRTUAL_GPI_SERIAL device gets its own message for choosing
                            // "Virtual GPI" instead of the general incompatible-port message.
                            if (pd.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
                            {
                                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelPortColumn.Index), "Only a COM port can be selected with this type");
                            }
                            else
                            {
                                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelPortColumn.Index), "Incompatible port for the selected type");
                            }
                        }
                    }
                    else if (pd.ParallelPort != "Virtual GPI")
                    {
                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelPortColumn.Index), "Only Virtual GPI port can be selected with this type");
                    }
                }
            }
            else
            {
                // Only a device whose type is NONE reaches this point.
                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortTypeColumn.Index), PortTypeColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortTypeColumn.Index), "Port type not specified");
            }

            // The TSI association is required whatever the type, so even a NONE row can report
            // both a type error and a TSI error.
            if (string.IsNullOrEmpty(pd.TSIName))
            {
                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortTSIColumn.Index), PortTSIColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortTSIColumn.Index), "No TSI system associated to port device");
            }

            return validationResult;
        }

        /// <summary>
        /// Compares each PortDevice in table against every device in all five shared port-device
        /// lists and reports conflicts at the table row x. The table is expected to be one of those
        /// lists, since a same-list duplicate is found by comparing references. When two
        /// conflicting devices are both in table, each side is checked in turn, so both rows get an
        /// error.
        /// </summary>
        private ValidationResult SessionValidate_PortDeviceTable_UniqueCheck(IList table)
        {
            ValidationResult validationResult = new ValidationResult();

            // These five lists hold the switcher, router, display, GPI and LCP devices. Checking
            // them all lets a device clash with one of another type on the same TSI.
            BindingList<PortDevice>[] allPortDeviceLists = new BindingList<PortDevice>[5] { PortDeviceList.swrPortDeviceList, PortDeviceList.rtrPortDeviceList, PortDeviceList.umdPortDeviceList, PortDeviceList.gpiPortDeviceList, PortDeviceList.lcpPortDeviceList };
            for (int x = 0; x < table.Count; ++x)
            {
                PortDevice pd = (PortDevice)table[x];
                foreach (BindingList<PortDevice> allPortDeviceList in allPortDeviceLists)
                {
                    for (int y = 0; y < allPortDeviceList.Count; ++y)
                    {
                        // Devices are compared by reference, so a device is never matched against
                        // itself. Two separate objects with equal values are still compared.
                        if (allPortDeviceList[y] != pd)
                        {
                            // The first six tests form an else-if chain, so each pair adds at most
                            // one of their errors. A plain duplicate name counts only when the
                            // other device is in the same list as table. A name shared across
                            // lists is reported only when the other device is a VIRTUAL_GPI_TCPIP
                            // port on the same TSI.
                            if ((allPortDeviceList[y].Name == pd.Name) && (table == allPortDeviceList))
                            {
                                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Duplicate name found.  Another port device has the same name");
                            }
                            else if ((allPortDeviceList[y].Name == pd.Name) && (allPortDeviceList[y].Type == PortDeviceType.VIRTUAL_GPI_TCPIP) && allPortDeviceList[y].TSISystem == pd.TSISystem)
                            {
                                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Duplicate name found between VGPI port and another device port");
                            }
                            else if (allPortDeviceList[y].Type == PortDeviceType.PARALLEL_4212 && allPortDeviceList[y].Type == pd.Type && allPortDeviceList[y].TSISystem == pd.TSISystem)
                            {
                                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Cannot define more than one TXI-series port per TSI");
                            }
                            else if (allPortDeviceList[y].Type == PortDeviceType.VIRTUAL_GPI_TCPIP && allPortDeviceList[y].Type == pd.Type && allPortDeviceList[y].PrimaryCOMPort == pd.PrimaryCOMPort && allPortDeviceList[y].TSISystem == pd.TSISystem)
                            {
                                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Cannot define more than one virtual GPI port per TSI");
                            }
                            else if (allPortDeviceList[y].GPIBaseAddress == pd.GPIBaseAddress && Utils.IsNumeric(allPortDeviceList[y].GPIBaseAddress) && allPortDeviceList[y].TSISystem == pd.TSISystem)
                            {
                                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelAddressColumn.Index), "Base address cannot be identical for two or more ports on the same TSI");
                            }
                            else if (allPortDeviceList[y].Type == PortDeviceType.PARALLEL_4212 &&
                                pd.Type == PortDeviceType.VIRTUAL_GPI_TCPIP &&
                                pd.TSISystem == allPortDeviceList[y].TSISystem)
                            {
                                int txBase = -1;
                                int vgpBase = -1;
                                try
                                {
                                    txBase = Convert.ToInt32(allPortDeviceList[y].GPIBaseAddress);
                                    vgpBase = Convert.ToInt32(pd.GPIBaseAddress);
                                }
                                catch
                                {
                                    // If either address is not a valid integer, the loop moves
                                    // straight on to the next device in the list. The
                                    // list-specific COM and port checks below are then skipped for
                                    // this pair.
                                    continue;
                                }
                                // Only a virtual GPI base at or above the TXI base is tested. A
                                // virtual GPI base below the TXI base passes here.
                                if (txBase <= vgpBase && txBase >= 0 && vgpBase >= 0)
                                {
                                    int txAddressSpace = 0;
                                    // The TXI block size is the total Size of every 4212 interface
                                    // device whose port is on this TSI. Sizes that are empty or
                                    // not numeric add nothing.
                                    foreach (Parallel4212Device txDevice in Tables.interfaceDevice4212List)
                                    {
                                        if (txDevice.Port != null)
                                        {
                                            if (txDevice.Port.TSISystem == pd.TSISystem)
                                            {
                                                try
                                                {
                                                    if (!string.IsNullOrEmpty(txDevice.Size))
                                                    {
                                                        txAddressSpace += Convert.ToInt32(txDevice.Size);
                                                    }
                                                }
                                                catch
                                                { }
                                            }
                                        }
                                    }
                                    // For example, with a TXI base of 256 and device sizes 8 and
                                    // 16, the block covers 256 to 279. A virtual GPI base of 272
                                    // conflicts because 279 >= 272, while 280 passes. With no
                                    // sizes, the block is zero and only a base equal to 256 minus
                                    // 1 or lower passes, so 256 itself is accepted.
                                    if (txBase + (txAddressSpace-1) >= vgpBase)
                                    {
                                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelAddressColumn.Index), "Virtual GPI address conflicts with address space for TXI devices. Try increasing Virtual GPI address block value.");
                                    }
                                }
                            }

                            // These checks run for every pair on top of the chain above, and which
                            // ones run depends on which list the other device belongs to. Each
                            // branch requires both devices to be on the same non-null TSI and the
                            // other device's PortUsage to be set, because the helpers read it
                            // without a null check.
                            if (allPortDeviceList == PortDeviceList.gpiPortDeviceList)
                            {
                                if (pd.TSISystem != null && allPortDeviceList[y].TSISystem != null && allPortDeviceList[y].TSISystem == pd.TSISystem && allPortDeviceList[y].PortUsage != null)
                                {
                                    // For a GPI device, a PrimaryCOMPort of "TXI-Series" means it
                                    // is matched on IP and server ports. Any other value means it
                                    // is matched on COM ports.
                                    if (allPortDeviceList[y].PrimaryCOMPort != "TXI-Series")
                                    {
                                        if (CurrentHasPrimaryCOMPortConflict(pd, allPortDeviceList[y]))
                                        {
                                            validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "COM port conflict between port name " + pd.Name + " and parallel port " + allPortDeviceList[y].Name);
                                        }
                                    }
                                    else
                                    {
                                        if (CurrentHasPrimaryIPAddressConflict(pd, allPortDeviceList[y]))
                                        {
                                            validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary IP address conflict between port name " + pd.Name + " and parallel port " + allPortDeviceList[y].Name);
                                        }
                                        if (CurrentHasSecondaryIPAddressConflict(pd, allPortDeviceList[y]))
                                        {
                                            validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary IP address conflict between port name " + pd.Name + " and parallel port " + allPortDeviceList[y].Name);
                                        }
                                        if (CurrentHasPrimaryServerPortConflict(pd, allPortDeviceList[y]))
                                        {
                                            validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary port # for server types cannot be the same between port name " + pd.Name + " and parallel port " + allPortDeviceList[y].Name);
                                        }
                                        if (CurrentHasSecondaryServerPortConflict(pd, allPortDeviceList[y]))
                                        {
                                            validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary port # for server types cannot be the same between port name " + pd.Name + " and parallel port " + allPortDeviceList[y].Name);
                                        }
                                    }
                                }
                            }
                            else if (allPortDeviceList == PortDeviceList.umdPortDeviceList)
                            {
                                // Display devices and resource devices also require this device's
                                // PortUsage to be non-null before any check runs.
                                if (pd.TSISystem != null && allPortDeviceList[y].TSISystem != null && allPortDeviceList[y].TSISystem == pd.TSISystem && allPortDeviceList[y].PortUsage != null && pd.PortUsage != null)
                                {
                                    if (CurrentHasPrimaryCOMPortConflict(pd, allPortDeviceList[y]))
                                    {
                                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary COM port conflict between port name " + pd.Name + " and UMD port " + allPortDeviceList[y].Name);
                                    }
                                    // A secondary COM clash is allowed only for the one pairing
                                    // tested here: a switcher with the listed resource device ID
                                    // against a display with the listed status device ID. Every
                                    // other pairing adds the error.
                                    if (CurrentHasSecondaryCOMPortConflict(pd, allPortDeviceList[y]))
                                    {
                                        bool errorFlag = true;
                                        if(pd.GetPortDeviceType() == PortDeviceType.SWITCHER)
                                        {
                                            if(pd.GetResourceDeviceInfo().DeviceID == "GVG_KAYAK_ACOS_RECEIVER_COM"
                                            && allPortDeviceList[y].GetStatusDeviceInfo().DeviceID == "KAYAK_ACOS_PROTOCOL")
                                                errorFlag = false;
                                        }
                                        
                                        if(errorFlag)
                                            validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary COM port conflict between port name " + pd.Name + " and UMD port " + allPortDeviceList[y].Name);
                                    }
                                    if (CurrentHasPrimaryIPAddressConflict(pd, allPortDeviceList[y]))
                                    {
                                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary IP address conflict between port name " + pd.Name + " and UMD port " + allPortDeviceList[y].Name);
                                    }
                                    if (CurrentHasSecondaryIPAddressConflict(pd, allPortDeviceList[y]))
                                    {
                                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary IP address conflict between port name " + pd.Name + " and UMD port " + allPortDeviceList[y].Name);
                                    }
                                    if (CurrentHasPrimaryServerPortConflict(pd, allPortDeviceList[y]))
                                    {
                                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary port # for server types cannot be the same between port name " + pd.Name + " and UMD port " + allPortDeviceList[y].Name);
                                    }
                                    if (CurrentHasSecondaryServerPortConflict(pd, allPortDeviceList[y]))
                                    {
                                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary port # for server types cannot be the same between port name " + pd.Name + " and UMD port " + allPortDeviceList[y].Name);
                                    }
                                }
                            }
                            else if (allPortDeviceList == PortDeviceList.rtrPortDeviceList || allPortDeviceList == PortDeviceList.swrPortDeviceList)
                            {
                                if (pd.TSISystem != null && allPortDeviceList[y].TSISystem != null && allPortDeviceList[y].TSISystem == pd.TSISystem && allPortDeviceList[y].PortUsage != null && pd.PortUsage != null)
                                {
                                    // resourceDeviceInfo1 is set only when this device is itself a
                                    // router or switcher. It tells resource devices that may share
                                    // a port apart from display or GPI devices meeting a resource
                                    // port.
                                    ResourceDeviceTemplate.ResourceDeviceInfo resourceDeviceInfo0 = allPortDeviceList[y].GetResourceDeviceInfo();
                                    ResourceDeviceTemplate.ResourceDeviceInfo resourceDeviceInfo1 = null;
                                    if (pd.deviceInfo != null)
                                    {
                                        if (pd.deviceInfo.Type == PortDeviceType.ROUTER || pd.deviceInfo.Type == PortDeviceType.SWITCHER)
                                        {
                                            resourceDeviceInfo1 = pd.GetResourceDeviceInfo();
                                        }
                                    }
                                    if (CurrentHasPrimaryCOMPortConflict(pd, allPortDeviceList[y]))
                                    {
                                        if(resourceDeviceInfo1 != null)
                                        {
                                            // Two resource devices may share a COM port only when
                                            // both allow port sharing and have the same
                                            // BasePortName. For example, two sharing routers on
                                            // base port "A" pass, but if either one disallows
                                            // sharing, or their base names differ, the error is
                                            // added.
                                            if ((resourceDeviceInfo0.PortSharing && resourceDeviceInfo1.PortSharing &&
                                                allPortDeviceList[y].BasePortName != pd.BasePortName) || !resourceDeviceInfo0.PortSharing || !resourceDeviceInfo1.PortSharing)
                                            {
                                                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary COM port conflict between port name " + pd.Name + " and resource device " + allPortDeviceList[y].Name);
                                            }
                                        }
                                        else if (pd.GetPortDeviceType() == PortDeviceType.UMD &&
                                                resourceDeviceInfo0.LegacyDeviceIndex == 57 &&
                                                pd.GetStatusDeviceInfo().DeviceID == "KAYAK_ACOS_PROTOCOL")
                                        {
                                            if (allPortDeviceList[y].PrimaryCOMPort == pd.PrimaryCOMPort)
                                            {
                                                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary COM port conflict between ACOS display port " + pd.Name + " and resource device " + allPortDeviceList[y].Name);
                                            }
                                        }
                                        else
                                        {
                                            validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary COM port conflict between port name " + pd.Name + " and resource device " + allPortDeviceList[y].Name);
                                        }
                                    }
                                    if (CurrentHasSecondaryCOMPortConflict(pd, allPortDeviceList[y]))
                                    {
                                        // Secondary COM clashes follow the same sharing rule as
                                        // the primary check, but there is no display exception
                                        // here.
                                        if (resourceDeviceInfo1 != null)
                                        {
                                            if ((resourceDeviceInfo0.PortSharing && resourceDeviceInfo1.PortSharing &&
                                                allPortDeviceList[y].BasePortName != pd.BasePortName) || !resourceDeviceInfo0.PortSharing || !resourceDeviceInfo1.PortSharing)
                                            {
                                                validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary COM port conflict between port name " + pd.Name + " and resource device " + allPortDeviceList[y].Name);
                                            }
                                        }
                                        else
                                        {
                                            validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary COM port conflict between port name " + pd.Name + " and resource device " + allPortDeviceList[y].Name);
                                        }
                                    }
                                    if (CurrentHasPrimaryIPAddressConflict(pd, allPortDeviceList[y]))
                                    {
                                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary IP address conflict between port name " + pd.Name + " and resource device " + allPortDeviceList[y].Name);
                                    }
                                    if (CurrentHasSecondaryIPAddressConflict(pd, allPortDeviceList[y]))
                                    {
                                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary IP address conflict between port name " + pd.Name + " and resource device " + allPortDeviceList[y].Name);
                                    }
                                    if (CurrentHasPrimaryServerPortConflict(pd, allPortDeviceList[y]))
                                    {
                                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary port # for server types cannot be the same between port name " + pd.Name + " and resource port " + allPortDeviceList[y].Name);
                                    }
                                    if (CurrentHasSecondaryServerPortConflict(pd, allPortDeviceList[y]))
                                    {
                                        validationResult.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, x, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary port # for server types cannot be the same between port name " + pd.Name + " and resource port " + allPortDeviceList[y].Name);
                                    }
                                }
                            }
                        }
                    }
                }
                
            }
            return validationResult;
        }

        /// <summary>
        /// Returns true when this device uses its primary COM port and that port equals the other
        /// device's primary or secondary COM port, counting only the ports the other device's
        /// PortUsage marks as in use. For example, current primary "COM3" against another device
        /// whose secondary is "COM3" returns true. The precondition is that compareToPD and its
        /// PortUsage are non-null, while a null currentPD or currentPD.PortUsage returns false.
        /// </summary>
        private bool CurrentHasPrimaryCOMPortConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            if (currentPD != null)
            {
                if (currentPD.PortUsage != null)
                {
                    if (currentPD.PortUsage.UseComm && !string.IsNullOrEmpty(currentPD.PrimaryCOMPort))
                    {
                        if (compareToPD.PortUsage.UseComm && !string.IsNullOrEmpty(compareToPD.PrimaryCOMPort) && compareToPD.PrimaryCOMPort == currentPD.PrimaryCOMPort)
                        {
                            return true;
                        }
                        else if (compareToPD.PortUsage.UseSecondaryComm && !string.IsNullOrEmpty(compareToPD.SecondaryCOMPort) && compareToPD.SecondaryCOMPort == currentPD.PrimaryCOMPort)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This mirrors the primary check from the secondary side. It is true when this device's
        /// in-use secondary COM port equals the other device's in-use secondary or primary COM
        /// port. An empty port never matches, and compareToPD.PortUsage must be non-null.
        /// </summary>
        private bool CurrentHasSecondaryCOMPortConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            if (currentPD != null)
            {
                if (currentPD.PortUsage != null)
                {
                    if (currentPD.PortUsage.UseSecondaryComm && !string.IsNullOrEmpty(currentPD.SecondaryCOMPort))
                    {
                        
                        if (compareToPD.PortUsage.UseSecondaryComm && !string.IsNullOrEmpty(compareToPD.SecondaryCOMPort) && compareToPD.SecondaryCOMPort == currentPD.SecondaryCOMPort)
                        {
                            return true;
                        }
                        else if (compareToPD.PortUsage.UseComm && !string.IsNullOrEmpty(compareToPD.PrimaryCOMPort) && compareToPD.PrimaryCOMPort == currentPD.SecondaryCOMPort)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private bool CurrentHasPrimaryIPAddressConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            return false;
        }

        /// <summary>
        /// This is true only when this device uses TCP/IP with a primary address entered, and its
        /// primary IP port number equals the other device's primary or secondary port number. It
        /// counts only when the IP address field is disabled on both sides for the addresses being
        /// compared. Port numbers are compared as strings, so compareToPD.PortUsage must be
        /// non-null.
        /// </summary>
        private bool CurrentHasPrimaryServerPortConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            if (currentPD != null && currentPD.PortUsage != null && currentPD.PortUsage.UseTCPIP && !string.IsNullOrEmpty(currentPD.PrimaryIPOctets))
            {
                if (compareToPD.PortUsage.UseTCPIP && !currentPD.PortUsage.PrimaryIPFieldEnable && !compareToPD.PortUsage.PrimaryIPFieldEnable && currentPD.PrimaryIPPort == compareToPD.PrimaryIPPort)
                {
                    return true;
                }
                else if (compareToPD.PortUsage.UseSecondaryTCPIP && !currentPD.PortUsage.PrimaryIPFieldEnable && !compareToPD.PortUsage.SecondaryIPFieldEnable && currentPD.PrimaryIPPort == compareToPD.SecondaryIPPort)
                {
                    return true;
                }
            }
            return false;
        }

        private bool CurrentHasSecondaryIPAddressConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            return false;
        }

        /// <summary>
        /// This is the secondary-side counterpart of the primary server-port test. This device's
        /// secondary port number is compared with the other device's secondary port, then its
        /// primary port, under the same rule that the address field is disabled on both sides.
        /// </summary>
        private bool CurrentHasSecondaryServerPortConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            if (currentPD != null && currentPD.PortUsage != null && currentPD.PortUsage.UseSecondaryTCPIP && !string.IsNullOrEmpty(currentPD.SecondaryIPOctets))
            {
                if (compareToPD.PortUsage.UseSecondaryTCPIP && !currentPD.PortUsage.SecondaryIPFieldEnable && !compareToPD.PortUsage.SecondaryIPFieldEnable && currentPD.SecondaryIPPort == compareToPD.SecondaryIPPort)
                {
                    return true;
                }
                else if (compareToPD.PortUsage.UseTCPIP && !currentPD.PortUsage.SecondaryIPFieldEnable && !compareToPD.PortUsage.PrimaryIPFieldEnable && currentPD.SecondaryIPPort == compareToPD.PrimaryIPPort)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the connection settings of the device at table[row] according to what its
        /// PortUsage says it uses. It returns an empty result for any type other than display,
        /// router or switcher. Errors are added against the grid's current page with column -1 and
        /// displayed column 0, so they are not tied to a grid cell.
        /// </summary>
        private ValidationResult SessionValidate_PortConfigPanel(IList table, int row)
        {
            ValidationResult validationResult = new ValidationResult();
            PortDevice pd = (PortDevice)table[row];

            // isMVPPort is set only for a display whose legacy device index equals
            // TALLY_MAP_INPUTS_TAB. Such a port takes its addresses from MVPIPAddressList, so the
            // single primary and secondary IP checks below are skipped for it.
            bool isMVPPort = false;
            if ((pd.Type != PortDeviceType.UMD) && (pd.Type != PortDeviceType.ROUTER) && (pd.Type != PortDeviceType.SWITCHER))
            {
                return validationResult;
            }

            if (pd.Type == PortDeviceType.UMD)
            {
                StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = pd.GetStatusDeviceInfo();
                if (statusDeviceInfo != null)
                {
                    if (statusDeviceInfo.LegacyDeviceIndex == TALLY_MAP_INPUTS_TAB)
                    {
                        isMVPPort = true;
                        if (pd.MVPIPAddressList.Count == 0)
                        {
                            validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "No IP address specified for MVP port");
                        }
                    }
                }
            }

            // With no PortUsage, only the MVP address-list check can have added an error.
            if (pd.PortUsage != null)
            {
                if (pd.PortUsage.UseDeviceAddress)
                {
                    if (string.IsNullOrEmpty(pd.DeviceAddress))
                    {
                        validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "Device address not specified");
                    }
                }
                if (pd.PortUsage.UseComm)
                {
                    if (string.IsNullOrEmpty(pd.PrimaryCOMPort))
                    {
                        validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "Primary COM port not specified");
                    }
                }
                if (pd.PortUsage.UseSecondaryComm)
                {
                    // A secondary COM port that PortUsage marks as optional may be left empty
                    // without error.
                    if (!pd.PortUsage.IsSecondaryCommOptional)
                    {
                        if (string.IsNullOrEmpty(pd.SecondaryCOMPort))
                        {
                            validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "Secondary COM port not specified");
                        }
                    }
                }
                if (pd.PortUsage.UseTCPIP && !isMVPPort)
                {
                    if (pd.PortUsage.PrimaryIPFieldEnable)
                    {
                        // The primary address uses IsValidPrimaryOctetAddress while the secondary
                        // address below uses IsValidOctetAddress, so changing one does not change
                        // the other.
                        if (!pd.GetIPAddress1().IsValidPrimaryOctetAddress())
                        {
                            validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "Invalid primary IP address");
                        }
                    }
                    // Port numbers are checked only when the user has chosen to override the port.
                    // A REQUIRED state demands a valid value, an OPTIONAL state checks only a
                    // value that has been entered, and any other state skips the check.
                    if (pd.OverridePrimaryIPPort)
                    {
                        if (pd.PortUsage.PrimaryIPPortValueState == PortUsage.PortValueState.REQUIRED)
                        {
                            if (string.IsNullOrEmpty(pd.PrimaryIPPort))
                            {
                                validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "Port # required for primary IP address");
                            }
                            else if (!pd.GetIPAddress1().IsValidPort())
                            {
                                validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "Invalid primary IP port.  Expecting value to be between 0-65535.");
                            }
                        }
                        else if (pd.PortUsage.PrimaryIPPortValueState == PortUsage.PortValueState.OPTIONAL)
                        {
                            if (!string.IsNullOrEmpty(pd.PrimaryIPPort))
                            {
                                if (!pd.GetIPAddress1().IsValidPort())
                                {
                                    validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "Invalid primary IP port.  Expecting value to be between 0-65535.");
                                }
                            }
                        }
                    }
                }
                if (pd.PortUsage.UseSecondaryTCPIP && !isMVPPort)
                {
                    // The secondary settings are checked when the secondary IP is required, or
                    // when it is optional but an address has been entered. An optional, empty
                    // secondary address skips both the address and port checks.
                    if ((pd.PortUsage.IsSecondaryTCPIPOptional && !string.IsNullOrEmpty(pd.SecondaryIPOctets)) || !pd.PortUsage.IsSecondaryTCPIPOptional)
                    {
                        if (pd.PortUsage.SecondaryIPFieldEnable)
                        {
                            if (!pd.GetIPAddress2().IsValidOctetAddress())
                            {
                                validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "Invalid secondary IP address");
                            }
                        }
                        // The secondary port follows the same REQUIRED and OPTIONAL rules as the
                        // primary port, and is checked only when the override flag is set.
                        if (pd.OverrideSecondaryIPPort)
                        {
                            if (pd.PortUsage.SecondaryIPPortValueState == PortUsage.PortValueState.REQUIRED)
                            {
                                if (string.IsNullOrEmpty(pd.SecondaryIPPort))
                                {
                                    validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "Port # required for secondary IP address");
                                }
                                else if (!pd.GetIPAddress2().IsValidPort())
                                {
                                    validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "Invalid secondary IP port.  Expecting value to be between 0-65535.");
                                }
                            }
                            else if (pd.PortUsage.SecondaryIPPortValueState == PortUsage.PortValueState.OPTIONAL)
                            {
                                if (!string.IsNullOrEmpty(pd.SecondaryIPPort))
                                {
                                    if (!pd.GetIPAddress2().IsValidPort())
                                    {
                                        validationResult.AddError(portDeviceGridView.CurrentPageIndex, -1, row, 0, "Invalid secondary IP port.  Expecting value to be between 0-65535.");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return validationResult;
        }

        #endregion
    }
}
