using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using StackExchange.Redis;






namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        #region Edit Datagrid and I/O Tree Stuff
        


        /**
         * If parallel interface device was deleted, remove from underlying table and update the tree
         */
        #endregion

        #region Tree Input/Output functions
        /// <summary>
        /// Returns false, after a message box, for an empty IO or an unknown device. Returns true
        /// in every other case, including a duplicate name or a level with no input list; nothing
        /// is added in either of those.
        /// </summary>
        private bool AddToResourceInputItem(String deviceName, String level , String IO)
        {
            if (String.IsNullOrEmpty(IO))
            {
                MessageBox.Show("Cannot add an empty IO into Resource Inputs (should not be empty)", "Cannot Add Input", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            TopologyObject resourceDevice = Tables.GetSwitcherRouterEntry(deviceName);
            if (resourceDevice != null)
            {
                BindingList<ResourceItemIO> inputs = Tables.GetResourceInputs(deviceName, level);
                if (inputs != null)
                {
                    bool foundOne = false;
                    for (int i = 0; i < inputs.Count; i++)  // check for duplicate entry
                    {
                        // Names are compared with ==, which is exact and case-sensitive. "CAM1"
                        // and "cam1" count as two different inputs.
                        if (inputs[i].Name == IO)
                        {
                            foundOne = true;
                            break;
                        }
                    }
                    if (!foundOne)
                    {
                        // New inputs take the configured default styles and no redirect.
                        // StyleADefaultIdx and StyleBDefaultIdx must index into their type arrays,
                        // or this throws.
                        ResourceItemIO __item = new ResourceItemIO(resourceDevice[level]);
                        __item.Name = IO;
                        __item.StyleA = Constants.STYLEA_TYPES[Config.StyleADefaultIdx];
                        __item.StyleB = Constants.STYLEB_TYPES[Config.StyleBDefaultIdx];
                        __item.RedirectStyle = Constants.REDIRECT_TYPES[(int)Constants.RedirectType.NONE];
                        __item.IOType = ResourceItemType.INPUT;
                        // The item goes into both the bound list and pkInputs under its UniqueID.
                        // Unlike outputs, nothing is written to a name hash here.
                        inputs.Add(__item);
                        // add to primaryKeyCollection
                        resourceDevice[level].pkInputs[__item.UniqueID] = __item;

                        UpdateResourceItemWrapper wrapper = new UpdateResourceItemWrapper();
                        wrapper.item = __item;
                        wrapper.resourceDevice = resourceDevice;
                        wrapper.level = level;
                        wrapper.ioType = __item.IOType;
                        // The new item is sent to the TSI configuration only after it is already
                        // in the local tables.
                        UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIResourceItem, new object[] { wrapper }));
                        Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("AddToResourceInputItem"), Utils.__LINE__());

                    }
                }
            }
            else
            {
                MessageBox.Show("Could not add to Resource Input items.  Resource device " + deviceName + " could not be found!",
                    "Add Resource Input Item", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        #endregion

        #region signalGridView Events
        /**
         * If column was removed, update test if necessary
         */

        /**
         * If signal route was deleted, update column entries
         */
        #endregion
    }
}
