/*
 * Checks the port-device grid for conflicts and missing settings before a session is accepted.
 * Every problem goes into a ValidationResult, and checking does not stop at the first error.
 * SessionValidate_PortDeviceTable_UniqueCheck compares each row of one table with every entry of
 * the five shared PortDeviceList collections, looking for repeated names, TXI or virtual GPI
 * ports, clashing base addresses and overlapping COM or server port numbers on the same TSI. The
 * CurrentHas helpers decide each pairwise clash from PortUsage flags and port fields, and
 * SessionValidate_PortConfigPanel checks one row's own required fields. Each error is placed
 * through portDeviceGridView so the grid can find the page and displayed column holding the bad
 * value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using TallyConsoleApplication.Dialog_Resource;
using TSIInterfaces;
using static TallyConsoleApplication.Global;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Returns every uniqueness and conflict error for the rows of table, which holds
        /// PortDevice objects and is usually one of the PortDeviceList collections. A pair of
        /// devices on two rows of the same table is visited from both sides, so one conflict can be
        /// reported on both rows. Errors are recorded against the row index in table, never against
        /// the position of the other device.
        /// </summary>
        private ValidationResult SessionValidate_PortDeviceTable_UniqueCheck(System.Collections.IList table)
        {
            // A fresh result is built on each call, so nothing carries over from an earlier
            // validation.
            ValidationResult result = new ValidationResult();

            // All five device lists are scanned, so a row is checked against devices of every kind
            // and not only against its own table. The work grows as the number of rows times the
            // total number of entries in these five lists.
            BindingList<PortDevice>[] portDevicelists = new BindingList<PortDevice>[]{
				PortDeviceList.swrPortDeviceList,
				PortDeviceList.rtrPortDeviceList,
				PortDeviceList.umdPortDeviceList,
				PortDeviceList.gpiPortDeviceList,
				PortDeviceList.lcpPortDeviceList
			};

            // An empty table skips the loop and returns an empty result.
            for (int row = 0; row < table.Count; row++)
            {
                // Each element is cast to PortDevice, so an element of any other type throws
                // InvalidCastException.
                PortDevice pd = (PortDevice)table[row];

                // When table is one of these lists, the row is also compared with its own
                // neighbours in that list, and it meets itself once, which the next test skips.
                foreach (BindingList<PortDevice> pdList in portDevicelists)
                {
                    for (int i = 0; i < pdList.Count; i++)
                    {
                        // Reference inequality skips only the row itself, so two separate objects
                        // with equal field values are still compared and can be flagged.
                        if (pdList[i] != pd)
                        {
                            // A plain name match counts only when table is the very list instance
                            // being scanned, so the same name in two different lists passes here,
                            // and no TSI match is needed. The tests from here through the
                            // base-address range check form one else-if chain, so at most one of
                            // them is reported for each pair.
                            if (pdList[i].Name == pd.Name && table == pdList)
                            {
                                result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                    row,
                                    portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Duplicate name found.  Another port device has the same name");
                            }
                            // check for duplicate names against VGPI ports and other ports
                            // two TSIs may have the same name, but they are separate. We only 
                            // want to find errors within the same TSI
                            else if (pdList[i].Name == pd.Name && pdList[i].Type == PortDeviceType.VIRTUAL_GPI_TCPIP && pdList[i].TSISystem == pd.TSISystem)
                            {
                                // Reached when names match across lists. It is reported only if
                                // the other entry is a virtual GPI port on the same TSI, so ports
                                // on different TSIs may share a name.
                                result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                    row,
                                    portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Duplicate name found between VGPI port and another device port");
                            }
                            // check for multiple TXI interfaces
                            // two TSIs may have the same path, but they are separate. We only 
                            // want to find errors within the same TSI
                            else if (pdList[i].Type == PortDeviceType.PARALLEL_4212 && pdList[i].Type == pd.Type &&
                                pdList[i].TSISystem == pd.TSISystem)
                            {
                                // A second PARALLEL_4212 port on the same TSI is rejected whatever
                                // its name. When both ports are rows of table, each row gets this
                                // error.
                                result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                    row,
                                    portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Cannot define more than one TXI-series port per TSI");
                            }
                            // check for multiple VGPI ports. Only allowed 1
                            // two TSIs may have the same path, but they are separate. We only 
                            // want to find errors within the same TSI
                            else if (pdList[i].Type == PortDeviceType.VIRTUAL_GPI_TCPIP && pdList[i].Type == pd.Type
                                && pdList[i].PrimaryCOMPort == pd.PrimaryCOMPort
                                && pdList[i].TSISystem == pd.TSISystem)
                            {
                                // Two virtual GPI ports on one TSI clash only when their
                                // PrimaryCOMPort values are also equal, so differing values let
                                // both pass this test.
                                result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                    row,
                                    portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Cannot define more than one virtual GPI port per TSI");
                            }
                            else if (pdList[i].GPIBaseAddress == pd.GPIBaseAddress && Utils.IsNumeric(pdList[i].GPIBaseAddress)
                                && pdList[i].TSISystem == pd.TSISystem)
                            {
                                // Equal GPIBaseAddress strings on the same TSI clash only if
                                // Utils.IsNumeric accepts the other entry's value, so blank or
                                // non-numeric addresses never collide here. The error points at
                                // the parallel address column instead of the name column.
                                result.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index,
                                    row,
                                    portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelAddressColumn.Index), "Base address cannot be identical for two or more ports on the same TSI");
                            }
                            else if (pdList[i].Type == PortDeviceType.PARALLEL_4212 && pd.Type == PortDeviceType.VIRTUAL_GPI_TCPIP &&
                              pd.TSISystem == pdList[i].TSISystem )
                            {
                                // The other entry is a TXI parallel port and the row is a virtual
                                // GPI port on the same TSI. The test below makes sure the virtual
                                // GPI base address lies past the whole block of addresses the TXI
                                // devices use. The -1 defaults keep the range test from running if
                                // either address was not converted.
                                int parallelBaseAddress = -1;
                                int vgpiBaseAddress = -1;
                                try
                                {
                                    parallelBaseAddress = Convert.ToInt32(pdList[i].GPIBaseAddress);
                                    vgpiBaseAddress = Convert.ToInt32(pd.GPIBaseAddress);
                                }
                                catch
                                {
                                    // If either address is not a valid integer, continue skips the
                                    // rest of this pair, including the list-specific COM and IP
                                    // checks further down, and not just the range test.
                                    continue;
                                }

                                // The range test runs only when both addresses are non-negative
                                // and the virtual GPI address is at or above the parallel base, so
                                // a virtual GPI address below the parallel base is never flagged
                                // here.
                                if (parallelBaseAddress <= vgpiBaseAddress && parallelBaseAddress >= 0 && vgpiBaseAddress >= 0)
                                {
                                    int numAddresses = 0;

                                    // Sums the Size of every configured TXI device on this TSI
                                    // from Tables.interfaceDevice4212List, not only the devices
                                    // tied to the port in pdList[i]. Devices with no Port or with
                                    // another TSI add nothing.
                                    foreach (Parallel4212Device p4212 in Tables.interfaceDevice4212List)
                                    {
                                        // for each configured TXI device attached to the same TSI as this VGPI port
                                        if (p4212.Port != null  &&
                                            p4212.Port.TSISystem == pd.TSISystem )
                                        {
                                            try
                                            {
                                                if (!string.IsNullOrEmpty(p4212.Size))
                                                {
                                                    // A blank Size is skipped, and a Size that
                                                    // Convert.ToInt32 rejects is caught by the empty
                                                    // catch, so that device adds no addresses.
                                                    numAddresses += Convert.ToInt32(p4212.Size);
                                                }
                                            }
                                            catch { }
                                        }
                                    }

                                    // The TXI block runs from the parallel base through base +
                                    // count - 1. For example, a parallel base of 100 with devices
                                    // of size 16 and 8 gives 24 addresses ending at 123, so a
                                    // virtual GPI address of 120 conflicts while 124 does not.
                                    // With no sized devices the block ends at base - 1, so no
                                    // conflict is found.
                                    if (parallelBaseAddress + (numAddresses - 1) >= vgpiBaseAddress)
                                    {
                                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index,
                                            row,
                                            portDeviceGridView._mappedColumn.DisplayedColumnIndex(ParallelAddressColumn.Index),
                                            "Virtual GPI address conflicts with address space for TXI devices. Try increasing Virtual GPI address block value.");
                                    }
                                }
                            }

                            // These per-list checks run after the else-if chain whatever it
                            // reported. The branch is chosen by the list being scanned, not by the
                            // type of the row.
                            if (pdList == PortDeviceList.gpiPortDeviceList)
                            {
                                // A GPI entry is compared only when both sides name a TSI and it
                                // is the same one.
                                if (pd.TSISystem != null &&
                                    pdList[i].TSISystem != null &&
                                    pdList[i].TSISystem == pd.TSISystem)
                                {
                                    // Only the primary com port exists for GPI devices
                                    if (pdList[i].PrimaryCOMPort != "TXI-Series")
                                    {
                                        // A GPI entry whose PrimaryCOMPort holds any value other
                                        // than the literal TXI-Series is checked for COM port
                                        // overlap only. An entry with that value goes to the IP
                                        // address and server port checks instead.
                                        if (CurrentHasPrimaryCOMPortConflict(pd, pdList[i]))
                                        {
                                            result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                                row,
                                                portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "COM port conflict between port name " + pd.Name + " and parallel port " + pdList[i].Name);
                                        }
                                    }
                                    else
                                    {
                                        if (CurrentHasPrimaryIPAddressConflict(pd, pdList[i]))
                                        {
                                            result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                                row,
                                                portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary IP address conflict between port name " + pd.Name + " and parallel port " + pdList[i].Name);
                                        }
                                        if (CurrentHasSecondaryIPAddressConflict(pd, pdList[i]))
                                        {
                                            result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                                row,
                                                portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary IP address conflict between port name " + pd.Name + " and parallel port " + pdList[i].Name);
                                        }

                                        // Server port numbers clash when both sides have the
                                        // matching IP field disabled and use the same port string,
                                        // as decided in CurrentHasPrimaryServerPortConflict.
                                        if (CurrentHasPrimaryServerPortConflict(pd, pdList[i]))
                                        {
                                            result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                                row,
                                                portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary port # for server types cannot be the same between port name " + pd.Name + " and parallel port " + pdList[i].Name);
                                        }
                                        if (CurrentHasSecondaryServerPortConflict(pd, pdList[i]))
                                        {
                                            result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                                row,
                                                portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary port # for server types cannot be the same between port name " + pd.Name + " and parallel port " + pdList[i].Name);
                                        }
                                    }
                                }

                            }
                            else if (pdList == PortDeviceList.umdPortDeviceList)
                            {
                                // UMD entries are compared only when both sides name the same TSI
                                // and both have PortUsage set, since the helpers read PortUsage
                                // flags from each side.
                                if (pd.TSISystem != null &&
                                    pdList[i].TSISystem != null &&
                                    pdList[i].TSISystem == pd.TSISystem &&
                                    pdList[i].PortUsage != null &&
                                    pd.PortUsage != null)
                                {
                                    // Each COM, IP and server check here is independent, so one
                                    // pair can add several errors.
                                    if (CurrentHasPrimaryCOMPortConflict(pd, pdList[i]))
                                    {
                                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                            row,
                                            portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary COM port conflict between port name " + pd.Name + " and UMD port " + pdList[i].Name);
                                    }
                                    // The secondary COM clash is reported unless the pair is the
                                    // ACOS receiver resource row and the ACOS protocol UMD entry
                                    // tested below; that pair may share the port.
                                    if (CurrentHasSecondaryCOMPortConflict(pd, pdList[i]))
                                    {
                                        // KAYAK ACOS-X conflict on shared display port. There are two com ports
                                        // on the ACOS display for device conversion. These labels are confusing
                                        // because Kayak matchs an equals for ACOS-X sometimes
                                        if (pd.GetPortDeviceType() == PortDeviceType.RESOURCE &&
                                            pd.GetResourceDeviceInfo().DeviceID == "GVG_KAYAK_ACOS_RECEIVER_COM" &&
                                            pdList[i].GetStatusDeviceInfo().DeviceID == "KAYAK_ACOS_PROTOCOL")
                                        {
                                            // Do not report error
                                        }
                                        else
                                        {
                                            result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                                row,
                                                portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary COM port conflict between port name " + pd.Name + " and UMD port " + pdList[i].Name);
                                        }
                                    }
                                    if (CurrentHasPrimaryIPAddressConflict(pd, pdList[i]))
                                    {
                                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                            row,
                                            portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary IP address conflict between port name " + pd.Name + " and UMD port " + pdList[i].Name);
                                    }
                                    if (CurrentHasSecondaryIPAddressConflict(pd, pdList[i]))
                                    {
                                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                            row,
                                            portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary IP address conflict between port name " + pd.Name + " and UMD port " + pdList[i].Name);
                                    }

                                    if (CurrentHasPrimaryServerPortConflict(pd, pdList[i]))
                                    {
                                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                            row,
                                            portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary port # for server types cannot be the same between port name " + pd.Name + " and UMD port " + pdList[i].Name);
                                    }
                                    if (CurrentHasSecondaryServerPortConflict(pd, pdList[i]))
                                    {
                                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                            row,
                                            portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary port # for server types cannot be the same between port name " + pd.Name + " and UMD port " + pdList[i].Name);
                                    }
                                }
                            }
                            else if (pdList == PortDeviceList.rtrPortDeviceList || pdList == PortDeviceList.swrPortDeviceList)
                            {
                                // Router and switcher lists use the same TSI and PortUsage guard
                                // as the UMD branch before any port comparison.
                                if (pd.TSISystem != null &&
                                    pdList[i].TSISystem != null &&
                                    pdList[i].TSISystem == pd.TSISystem &&
                                    pdList[i].PortUsage != null &&
                                    pd.PortUsage != null)
                                {
                                    // rdi describes the other entry and is always fetched. pdrdi
                                    // stays null unless the row's own descriptor is found below,
                                    // and a null pdrdi selects the fallback branches.
                                    ResourceDeviceTemplate.ResourceDeviceInfo rdi = pdList[i].GetResourceDeviceInfo();
                                    ResourceDeviceTemplate.ResourceDeviceInfo pdrdi = null;
                                    // pdrdi is filled only for rows whose deviceInfo is of ROUTER
                                    // or RESOURCE type, so GetResourceDeviceInfo is not called for
                                    // other rows.
                                    if (pd.deviceInfo != null)
                                    {
                                        if (pd.deviceInfo.Type == PortDeviceType.ROUTER ||
                                            pd.deviceInfo.Type == PortDeviceType.RESOURCE)
                                        {
                                            pdrdi = pd.GetResourceDeviceInfo();
                                        }
                                    }

                                    if (CurrentHasPrimaryCOMPortConflict(pd, pdList[i]))
                                    {
                                        // Once both resource descriptors are known, the port
                                        // sharing flags decide. For example, two sharing ports
                                        // with base name A on the same COM port pass, while the
                                        // same pair with base names A and B, or with only one side
                                        // sharing, is reported.
                                        if (pdrdi != null)
                                        {
                                            // As long as both ports aren't port sharing ports with the same base port name, this is a conflict
                                            if ((rdi.PortSharing && pdrdi.PortSharing && pdList[i].BasePortName != pd.BasePortName) ||
                                                (!rdi.PortSharing || !pdrdi.PortSharing))
                                            {
                                                result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                                    row,
                                                    portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary COM port conflict between port name " + pd.Name + " and resource device " + pdList[i].Name);
                                            }
                                        }
                                        // GVG_KAYAK_ACOS_RECEIVER_COM resource port device is a special case which matches a similar
                                        // com port conflict in UMD port device.
                                        else if (pd.GetPortDeviceType() == PortDeviceType.UMD &&
                                            rdi.LegacyDeviceIndex == 57 &&
                                            pd.GetStatusDeviceInfo().DeviceID == "KAYAK_ACOS_PROTOCOL")
                                        {
                                            // A UMD row using the ACOS protocol against a resource
                                            // entry with LegacyDeviceIndex 57 is reported only
                                            // when the two primary COM ports match exactly. A
                                            // clash found through the other entry's secondary COM
                                            // port is let through.
                                            if (pdList[i].PrimaryCOMPort == pd.PrimaryCOMPort)
                                            {
                                                result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                                    row,
                                                    portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary COM port conflict between ACOS display port " + pd.Name + " and resource device " + pdList[i].Name);
                                            }
                                        }
                                        else
                                        {
                                            // Any row without a resource descriptor that is not
                                            // the ACOS case reports the primary COM clash with no
                                            // further test.
                                            result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                                row,
                                                portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary COM port conflict between port name " + pd.Name + " and resource device " + pdList[i].Name);
                                        }
                                    }
                                    if (CurrentHasSecondaryCOMPortConflict(pd, pdList[i]))
                                    {
                                        // The secondary COM check follows the same port sharing
                                        // rule but has no ACOS exception.
                                        if (pdrdi != null)
                                        {
                                            // As long as both ports aren't port sharing ports with the same base port name, this is a conflict
                                            if ((rdi.PortSharing && pdrdi.PortSharing && pdList[i].BasePortName != pd.BasePortName) ||
                                                (!rdi.PortSharing || !pdrdi.PortSharing))
                                            {
                                                result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                                    row,
                                                    portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary COM port conflict between port name " + pd.Name + " and resource device " + pdList[i].Name);
                                            }
                                        }
                                        else
                                        {
                                            result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                                row,
                                                portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary COM port conflict between port name " + pd.Name + " and resource device " + pdList[i].Name);
                                        }
                                    }
                                    if (CurrentHasPrimaryIPAddressConflict(pd, pdList[i]))
                                    {
                                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                            row,
                                            portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary IP address conflict between port name " + pd.Name + " and resource device " + pdList[i].Name);
                                    }
                                    if (CurrentHasSecondaryIPAddressConflict(pd, pdList[i]))
                                    {
                                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                            row,
                                            portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary IP address conflict between port name " + pd.Name + " and resource device " + pdList[i].Name);
                                    }

                                    // Server port clashes use the same helpers as the UMD and GPI
                                    // branches, and only the message wording differs.
                                    if (CurrentHasPrimaryServerPortConflict(pd, pdList[i]))
                                    {
                                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                            row,
                                            portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Primary port # for server types cannot be the same between port name " + pd.Name + " and resource port " + pdList[i].Name);
                                    }
                                    if (CurrentHasSecondaryServerPortConflict(pd, pdList[i]))
                                    {
                                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index,
                                            row,
                                            portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Secondary port # for server types cannot be the same between port name " + pd.Name + " and resource port " + pdList[i].Name);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The result may hold many errors, including the same conflict reported on two rows.
            return result;
        }


        /// <summary>
        /// True when the row's primary COM port is also used by the other device, as its primary or
        /// as its secondary COM port. The row must use COM and have a non-empty primary value. The
        /// other side's ports count only when its own UseComm or UseSecondaryComm flag is set.
        /// Values compare by exact, case-sensitive string equality, so COM3 and com3 do not clash.
        /// compareToPD and its PortUsage are read with no null test, so callers must pass both.
        /// </summary>
        bool CurrentHasPrimaryCOMPortConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            if (currentPD != null &&
                currentPD.PortUsage != null &&
                currentPD.PortUsage.UseComm == true &&
                !string.IsNullOrEmpty(currentPD.PrimaryCOMPort))
            {
                if (compareToPD.PortUsage.UseComm == true &&
                    !string.IsNullOrEmpty(compareToPD.PrimaryCOMPort) &&
                    compareToPD.PrimaryCOMPort == currentPD.PrimaryCOMPort)
                {
                    return true;
                }
                else if (compareToPD.PortUsage.UseSecondaryComm == true &&
                        !string.IsNullOrEmpty(compareToPD.SecondaryCOMPort) &&
                        compareToPD.SecondaryCOMPort == currentPD.PrimaryCOMPort)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors the primary check for the row's secondary COM port. It first tests for a clash
        /// with the other device's secondary port, then with its primary port, under the same
        /// use-flag and non-empty rules.
        /// </summary>
        bool CurrentHasSecondaryCOMPortConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            if (currentPD != null &&
                currentPD.PortUsage != null &&
                currentPD.PortUsage.UseSecondaryComm == true &&
                !string.IsNullOrEmpty(currentPD.SecondaryCOMPort))
            {
                if (compareToPD.PortUsage.UseSecondaryComm == true &&
                    !string.IsNullOrEmpty(compareToPD.SecondaryCOMPort) &&
                    compareToPD.SecondaryCOMPort == currentPD.SecondaryCOMPort)
                {
                    return true;
                }
                else if (compareToPD.PortUsage.UseComm == true &&
                        !string.IsNullOrEmpty(compareToPD.PrimaryCOMPort) &&
                        compareToPD.PrimaryCOMPort == currentPD.SecondaryCOMPort)
                {
                    return true;
                }
            }
            return false;
        }

        bool CurrentHasPrimaryIPAddressConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            return false;
        }

        /// <summary>
        /// Flags a shared primary port number between two devices whose IP fields are disabled,
        /// which the caller's messages call server types. The row must use TCP/IP and have
        /// non-empty PrimaryIPOctets, and the other side counts only when its own TCP/IP use flag
        /// is set. Port numbers compare as strings, so 5000 and 05000 do not clash. For example,
        /// two such devices on primary port 5000 clash in the first branch, and one whose secondary
        /// port is 5000 clashes in the second.
        /// </summary>
        bool CurrentHasPrimaryServerPortConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            if (currentPD != null &&
                currentPD.PortUsage != null &&
                currentPD.PortUsage.UseTCPIP == true &&
                !string.IsNullOrEmpty(currentPD.PrimaryIPOctets))
            {
                if (compareToPD.PortUsage.UseTCPIP == true &&
                    !currentPD.PortUsage.PrimaryIPFieldEnable &&
                    !compareToPD.PortUsage.PrimaryIPFieldEnable &&
                    currentPD.PrimaryIPPort == compareToPD.PrimaryIPPort)
                {
                    return true;
                }
                else if (compareToPD.PortUsage.UseSecondaryTCPIP == true &&
                        !currentPD.PortUsage.PrimaryIPFieldEnable &&
                        !compareToPD.PortUsage.SecondaryIPFieldEnable &&
                        currentPD.PrimaryIPPort == compareToPD.SecondaryIPPort)
                {
                    return true;
                }
            }
            return false;
        }

        bool CurrentHasSecondaryIPAddressConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            return false;
        }

        /// <summary>
        /// Applies the same rule to the row's secondary TCP/IP port. It is tested first against the
        /// other device's secondary port, then against its primary port, and the row needs
        /// UseSecondaryTCPIP and non-empty SecondaryIPOctets.
        /// </summary>
        bool CurrentHasSecondaryServerPortConflict(PortDevice currentPD, PortDevice compareToPD)
        {
            if (currentPD != null &&
                currentPD.PortUsage != null &&
                currentPD.PortUsage.UseSecondaryTCPIP == true &&
                !string.IsNullOrEmpty(currentPD.SecondaryIPOctets))
            {
                if (compareToPD.PortUsage.UseSecondaryTCPIP == true &&
                    !currentPD.PortUsage.SecondaryIPFieldEnable &&
                    !compareToPD.PortUsage.SecondaryIPFieldEnable &&
                    currentPD.SecondaryIPPort == compareToPD.SecondaryIPPort)
                {
                    return true;
                }
                else if (compareToPD.PortUsage.UseTCPIP == true &&
                        !currentPD.PortUsage.SecondaryIPFieldEnable &&
                        !compareToPD.PortUsage.PrimaryIPFieldEnable &&
                        currentPD.SecondaryIPPort == compareToPD.PrimaryIPPort)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks one row's own settings as shown in the port configuration panel and returns
        /// missing or invalid fields; it does not compare the row with other devices. Errors use
        /// the grid's current page, column -1 and displayed column 0, so they point at the row
        /// rather than at one cell.
        /// </summary>
        private ValidationResult SessionValidate_PortConfigPanel(System.Collections.IList table, int row)
        {
            ValidationResult result = new ValidationResult();

            PortDevice portDevice = (PortDevice)table[row];

            bool isMVPTallyPort = false;

            // Only UMD, ROUTER and RESOURCE devices are checked. Every other type returns an empty
            // result at once.
            if (portDevice.Type != PortDeviceType.UMD && portDevice.Type != PortDeviceType.ROUTER && portDevice.Type != PortDeviceType.RESOURCE)
            {
                return result;
            }
            else if (portDevice.Type == PortDeviceType.UMD)
            {
                // A UMD port whose status device has LegacyDeviceIndex equal to
                // TALLY_MAP_INPUTS_TAB is treated as an MVP tally port. Such a port skips the
                // primary and secondary TCP/IP checks below.
                StatusDeviceTemplate.StatusDeviceInfo sdi = portDevice.GetStatusDeviceInfo();

                if (sdi != null &&
                    sdi.LegacyDeviceIndex == TALLY_MAP_INPUTS_TAB)
                {
                    isMVPTallyPort = true;

                    // An MVP tally port must list at least one address in MVPIPAddressList; an
                    // empty list is reported, and the remaining field checks still run.
                    if (portDevice.MVPIPAddressList.Count == 0)
                    {
                        result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                            row,
                            0, "No IP address specified for MVP port");
                    }
                }
            }

            // Without PortUsage no field checks run, so the result holds at most the MVP error.
            if (portDevice.PortUsage != null)
            {
                // Each required field is checked on its own, so one row can add several errors.
                if (portDevice.PortUsage.UseDeviceAddress && string.IsNullOrEmpty(portDevice.DeviceAddress))
                {
                    result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                        row,
                        0, "Device address not specified");
                }
                if (portDevice.PortUsage.UseComm && string.IsNullOrEmpty(portDevice.PrimaryCOMPort))
                {
                    result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                        row,
                        0, "Primary COM port not specified");
                }
                // A secondary COM port is required only when it is in use and not marked optional.
                if (portDevice.PortUsage.UseSecondaryComm && !portDevice.PortUsage.IsSecondaryCommOptional && string.IsNullOrEmpty(portDevice.SecondaryCOMPort))
                {
                    result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                        row,
                        0, "Secondary COM port not specified");
                }
                // The address is validated only when PrimaryIPFieldEnable is set, so a device with
                // its IP field disabled passes with any octets.
                if (portDevice.PortUsage.UseTCPIP && !isMVPTallyPort)
                {
                    if (portDevice.PortUsage.PrimaryIPFieldEnable && !portDevice.GetIPAddress1().IsValidOctetAddress())
                    {
                        result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                            row,
                            0, "Invalid primary IP address");
                    }
                    // if the user wants to override the default available port values do the error checking otherwise ignore the port.
                    if (portDevice.OverridePrimaryIPPort)
                    {
                        // Port checks depend on PrimaryIPPortValueState and run only when
                        // OverridePrimaryIPPort is set. REQUIRED reports an empty value as missing
                        // and a value rejected by IsValidPort as out of range. OPTIONAL accepts an
                        // empty field but still checks a given value, and any other state skips
                        // the port.
                        if (portDevice.PortUsage.PrimaryIPPortValueState == PortUsage.PortValueState.REQUIRED)
                        {
                            if (string.IsNullOrEmpty(portDevice.PrimaryIPPort))
                            {
                                result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                                    row,
                                    0, "Port # required for primary IP address");
                            }
                            else if (!portDevice.GetIPAddress1().IsValidPort())
                            {
                                result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                                    row,
                                    0, "Invalid primary IP port.  Expecting value to be between 0-65535.");
                            }
                        }
                        else if (portDevice.PortUsage.PrimaryIPPortValueState == PortUsage.PortValueState.OPTIONAL)
                        {
                            if (string.IsNullOrEmpty(portDevice.PrimaryIPPort))
                            {
                                // do not check for error
                            }
                            else if (!portDevice.GetIPAddress1().IsValidPort())
                            {
                                result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                                    row,
                                    0, "Invalid primary IP port.  Expecting value to be between 0-65535.");
                            }
                        }
                    }
                }
                // Secondary checks run when the secondary connection is mandatory, or when it is
                // optional but SecondaryIPOctets has been filled in. An optional, empty secondary
                // address is skipped entirely.
                if (portDevice.PortUsage.UseSecondaryTCPIP && !isMVPTallyPort)
                {
                    if (
                        (portDevice.PortUsage.IsSecondaryTCPIPOptional && !string.IsNullOrEmpty(portDevice.SecondaryIPOctets))
                        ||
                        (!portDevice.PortUsage.IsSecondaryTCPIPOptional))
                    {
                        // As with the primary address, the octets are validated only when the
                        // secondary IP field is enabled.
                        if (portDevice.PortUsage.SecondaryIPFieldEnable && !portDevice.GetIPAddress2().IsValidOctetAddress())
                        {
                            result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                                row,
                                0, "Invalid secondary IP address");
                        }
                        // if the user wants to override the default available port values do the error checking otherwise ignore the port.
                        if (portDevice.OverrideSecondaryIPPort)
                        {
                            // The same value-state rules as the primary port apply here, using
                            // SecondaryIPPort and GetIPAddress2.
                            if (portDevice.PortUsage.SecondaryIPPortValueState == PortUsage.PortValueState.REQUIRED)
                            {
                                if (string.IsNullOrEmpty(portDevice.SecondaryIPPort))
                                {
                                    result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                                        row,
                                        0, "Port # required for secondary IP address");
                                }
                                else if (!portDevice.GetIPAddress2().IsValidPort())
                                {
                                    result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                                        row,
                                        0, "Invalid secondary IP port.  Expecting value to be between 0-65535.");
                                }
                            }
                            else if (portDevice.PortUsage.SecondaryIPPortValueState == PortUsage.PortValueState.OPTIONAL)
                            {
                                if (string.IsNullOrEmpty(portDevice.SecondaryIPPort))
                                {
                                    // do not check for error
                                }
                                else if (!portDevice.GetIPAddress2().IsValidPort())
                                {
                                    result.AddError(portDeviceGridView.CurrentPageIndex, -1,
                                        row,
                                        0, "Invalid secondary IP port.  Expecting value to be between 0-65535.");
                                }
                            }
                        }
                    }
                }
            }

            // An empty result means the row passed every check that applied to its type and
            // PortUsage.
            return result;
        }
    }
}
