using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {












        public void UpdateTreeListLCP<T>(LCPListIterate<T> iterate, LCPGetObject<T> getObject, LCPGetObjectName<T> getObjectName, String deviceName, DynamicTableGridView tgv)
        {
            T device = default(T);
            if (ParallelDeviceGridView.UpdateTree)
            {
                if (!mainFormControl.InvokeRequired)
                {
                    paintTree = false;
                    TreeNode tn;
                    tn = tgv.ParentTreeListNode.Nodes[deviceName];
                    if (tn != null)
                    {
                        for (int n = 0; n < tn.Nodes.Count; n++)
                        {
                            TreeNode childTn = tn.Nodes[n];
                            // A child is dropped only when the lookup reports success and yields
                            // null. A failed lookup leaves the node in place. device is reused as
                            // scratch space by the add pass below.
                            if (getObject(childTn.Name, ref device) && device == null)
                            {
                                tn.Nodes.Remove(childTn);
                                n--;
                            }
                        }

                        int index = 0;


                        // iterate moves index on before the body runs. So the item at list
                        // position 0 is inserted at node position 1, position 1 at 2, and so on.
                        while (iterate(deviceName, ref index, ref device))
                        {
                            if (!string.IsNullOrEmpty(getObjectName(device)))
                            {
                                string tns = getObjectName(device);
                                // ContainsKey keeps one node per name. An existing node is neither
                                // moved nor relabelled.
                                if (!tn.Nodes.ContainsKey(tns))
                                {
                                    tn.Nodes.Insert(index, tns, getObjectName(device));
                                }
                            }
                        }
                        paintTree = true;
                    }
                }
                else
                {
                    // The lambda captures all five arguments, so the queued call repeats the
                    // update with the same delegates and target view.
                    this.BeginInvoke(new MethodInvoker(() => UpdateTreeListLCP(iterate, getObject, getObjectName, deviceName, tgv)));
                }
            }
        }




































    }
}
