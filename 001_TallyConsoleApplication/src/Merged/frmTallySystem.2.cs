using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Security.Principal;
using TallyConsoleApplication.Properties;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using Glass;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : Form
	{


        /// <summary>
        /// Assigns the function key to the editor that is currently
        /// displayed in the current grid view.
        /// </summary>
        /// <param name="keyPress">function key to assign the current editor to.</param>
        private void AssignFuncKeyToEditor(Keys keyPress, GlassButton button)
		{
            // An editor is identified by the pair of table type and parameters. Only one key may
            // point at a given pair.
            TableType currentTableType = TableType.UNKNOWN;
            string currentTableParams = "";
            bool bAssignKey = true;

            // A key that already has an editor is left as is. It must be unassigned first.
            if (!FuncKeyLookup.ContainsKey(keyPress))
            {
                currentTableType = GetCurrentTableType((IList)currentGridView.DataSource);
                
                if (_currentSelectedTreeNode != null)
                    currentTableParams = _currentSelectedTreeNode.Text;

                // Tally-area grids do not carry their shift plan. Both type and parameters are
                // taken from the parent tree node instead.
                if ((currentTableType == TableType.LEGACY_TALLY_AREAS) ||
                    (currentTableType == TableType.SINGLE_CR_TALLY_AREA_LIST) ||
                    (currentTableType == TableType.MULTI_TALLY_AREAS) ||
                    (currentTableType == TableType.MULTI_CR_TALLY_AREA_LIST))
                {
                    // Need to check the parents node to determine what
                    // shift plan this belongs to
                    PlantLayoutGridviewID(_currentSelectedTreeNode, out currentTableType, out currentTableParams);
                }
                else if ((currentTableType == TableType.RESOURCE_INPUT_ITEMS) ||
                         (currentTableType == TableType.RESOURCE_OUTPUT_ITEMS) ||
                         (currentTableType == TableType.RESOURCE_IO_ITEMS))
                {
                    // Resource item tables are told apart by the tree node's Name, not its
                    // displayed Text.
                    currentTableParams = _currentSelectedTreeNode.Name;
                }
                

                // The map layout title overrides whatever the grid reported. For example, "Tally
                // Map Layout - North" gives the parameters "North".
                if (TitleText.StartsWith("Tally Map Layout - "))
                {
                    currentTableType = TableType.TALLY_MAPS_LAYOUT;
                    currentTableParams = TitleText.Substring("Tally Map Layout - ".Length);
                }

                // Any editor already holding a key blocks the new assignment, whichever key holds
                // it.
                foreach (FuncKeyLookupValue fklv in FuncKeyLookup.Values)
                {
                    if ((fklv.TypeTable == currentTableType) && fklv.Parameters == currentTableParams)
                    {
                        bAssignKey = false;
                        System.Windows.Forms.MessageBox.Show("Can not assign. \nEditor already assigned to a Function Key.",
                                                               "Function Key Assignment");
                    }
                }
                
            }
            else
            {
                bAssignKey = false;
            }

            if (bAssignKey)
            {
                // The title text is stored with the key alongside the values used to navigate
                // back.
                FuncKeyLookup.Add(keyPress, new FuncKeyLookupValue(currentTableType, currentTableParams, TitleText));
                EnableFunctionKeyButtons(button);
                // A new assignment is session state, so the session is marked modified.
                SetModifiedSession(true, false);
            }
		}







        /// <summary>
        /// Disable the funciton key button
        /// </summary>
        private void DisableFunctionKeyButtons(GlassButton gButton)
        {
            if (gButton == null)
                return;

            // This look marks a key as unassigned. The context menu reads ForeColor to decide
            // which item to enable.
            gButton.BackColor = Color.DarkGray;
            gButton.ForeColor = Color.Silver;
            gButton.InnerBorderColor = Color.White;
        }

        /// <summary>
        /// Enable the function key button
        /// </summary>
        private void EnableFunctionKeyButtons(GlassButton gButton)
        {
            if (gButton == null)
                return;

            // The white ForeColor is what contMenuFuncKeys_Opening reads as "assigned".
            gButton.BackColor = Color.Black;
            gButton.ForeColor = Color.White;
            gButton.InnerBorderColor = Color.White;
        }

        











        
        








    }
}
