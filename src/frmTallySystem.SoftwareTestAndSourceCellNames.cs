using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Microsoft.Win32;
using Timer = System.Timers.Timer;
using TreeView = System.Windows.Forms.TreeView;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        // we have more than one input window (TCP/IP serial port and real serial port)
        // data received from TCP/IP or the serial port is used to set the indicator
        // use a dictionary to get the label that we want to change






        // the tree view may be disposed. use dictionaries to track the nodes that may 
        // eventually change their status


























        

        








        private void SoftwareTest_Click(object sender, EventArgs e)
        {
            Utils.CompareVersionsTest();
            if (!Utils.False())
            {
                return;
            }

            SrcObject.ExportSourceObject();

            // get first online TSI
            var firstOnlineTSI = getFirstOnlineTsi();
            if (firstOnlineTSI is null)
            {
                return;
            }

            // get current config list ( TSIA...TSIG ) on TSI ( cc_sc )
            frmTSIOpen.ReadCurrentConfigList(firstOnlineTSI);
                       
            var tse = new TSIRedisExtract(firstOnlineTSI);
            tse.ExtractSN(this, "");
            if (!Utils.False())
            {
                return;
            }
            tse.ExtractSources(this, "");
            tse.ExtractSD(this, "");
        }

        public static void PrintGridViewRowCount(string function, string line)
        {
            DynamicTableGridView gridview = GetGridView(GridType.SOURCE);
            Trace.WriteLine2("PrintGridViewRowCount " + gridview.RowCount + " " + function + " " + line);
        }

        private void editTSIListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item does nothing unless _SendCFGToRedis is set.
            if (!Config._SendCFGToRedis)
            {
                return;
            }

            // For Mono: disposed once closed (see aboutToolStripMenuItem_Click).
            using (frmTSIOpen openTSIDialog = new frmTSIOpen(this, true, false))
            {
                openTSIDialog.ShowDialog();
            }
        }

        public void UpdateSourceCellLongName(DynamicTableGridView sourceGridView, int row, string value)
        {
            sourceGridView[SourceLongNameColumn.Index, row].Value = value;
        }
        public void UpdateSourceCellShortName(DynamicTableGridView sourceGridView, int row, string value)
        {
            sourceGridView[SourceShortNameColumn.Index, row].Value = value;
        }
        public void UpdateSourceCellAliasName(DynamicTableGridView sourceGridView, int row, string value)
        {
            sourceGridView[SourceAliasColumn.Index, row].Value = value;
        }
    }
}
