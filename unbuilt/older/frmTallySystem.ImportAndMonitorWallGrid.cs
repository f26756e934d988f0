/*
 * Handles editing events for the GPI output grid and for a shared monitor wall grid, and imports a
 * TSC configuration file. The monitor wall grid is rebound to several list types, so its handlers
 * branch on the type of the current DataSource. An import resets the session on the UI thread,
 * then reads the file on a worker thread while the progress form is shown modally. When the read
 * succeeds, reader_Finished starts a second thread that maps the tables in a fixed order. During
 * mapping the source grid is unbound and passive validation is off for every grid view. Static
 * members reach the form through mainFormControl and switch to the UI thread with Invoke or
 * BeginInvoke when needed.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Threading;
using System.Resources;
using System.Reflection;
using TallyConsoleApplication.Properties;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
  public partial class frmTallySystem : Form
  {
    /// <summary>
    /// Shared table of grid views. BeginMapping reads every slot and sets PassiveValidate on it, so
    /// each slot must hold a grid view before an import is mapped.
    /// </summary>
    public static DynamicTableGridView[] gridViewList = new DynamicTableGridView[] {
      null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
      null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
      null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null
    };
    public DynamicTableGridView currentGridView;
    /// <summary>
    /// Worker thread that runs ImportTSCConfiguration; a new thread is created for each import.
    /// </summary>
    Thread t_LoadTSCConfiguration;

    /// <summary>
    /// Static handle to the main form, so static code running on worker threads can reach its
    /// members and its Invoke methods.
    /// </summary>
    public static frmTallySystem mainFormControl;
    private SaveFileDialog saveDialog;
    private OpenFileDialog importDialog;
    private DynamicTableGridView monitorWallGridView;
    private DynamicTableGridView GPIOutGridView;
    private DataGridViewTextBoxColumn MonitorWallNameColumn;
    private DataGridViewButtonColumn MonitorWallViewButtonColumn;
    private DataGridViewComboBoxColumn GPIOutStyleColumn;
    private DataGridViewTextBoxColumn GPIOutStyleDescColumn;

    public static frmTSCProgress progressForm;
    public static frmDuplicateDialog duplicateDialog;
    public static TSCTables tscTables;

    private void GPIOutGridView_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      // The cursor's screen position is converted into grid coordinates to find the cell that was
      // double-clicked.
      Point p = GPIOutGridView.PointToClient(Control.MousePosition);
      DataGridView.HitTestInfo hti = GPIOutGridView.HitTest(p.X, p.Y);

      if (hti.ColumnIndex < 0
          || hti.RowIndex < 0)
        return;

      // The parameter editor opens only from the style description column, and only when the row
      // already has a style chosen.
      if (hti.ColumnIndex == GPIOutStyleDescColumn.Index
          && GPIOutGridView[GPIOutStyleColumn.Index, hti.RowIndex].Value != null)
      {
        DescriptiveExpression dExpression = null;
        ControlExpression cExpression = null;

        if (GPIOutGridView.DataSource is BindingList<GPIOutput>)
        {
          dExpression = ((BindingList<GPIOutput>)GPIOutGridView.DataSource)[hti.RowIndex].GetExpressionLevelParameters();

          if (GPIOutGridView[GPIOutStyleColumn.Index, hti.RowIndex].Value == null)
          {
            cExpression = Tables.GetGPIControlExpressionFromFilteredTable("");
          }
          else
          {
            cExpression = Tables.GetGPIControlExpressionFromFilteredTable(GPIOutGridView[GPIOutStyleColumn.Index, hti.RowIndex].Value.ToString());
          }
        }
        else if (GPIOutGridView.DataSource is BindingList<CPanelLED>)
        {
          dExpression = ((BindingList<CPanelLED>)GPIOutGridView.DataSource)[hti.RowIndex].GetExpressionLevelParameters();

          if (GPIOutGridView[GPIOutStyleColumn.Index, hti.RowIndex].Value == null)
          {
            cExpression = Tables.GetLEDControlExpressionFromFilteredTable("");
          }
          else
          {
            cExpression = Tables.GetLEDControlExpressionFromFilteredTable(GPIOutGridView[GPIOutStyleColumn.Index, hti.RowIndex].Value.ToString());
          }
        }

        // Each row in either list type is also treated as StatusIndicatorOutputs, and its ReadOnly
        // flag is passed on to the editor.
        frmDEParameterMgr parameterEditor = new frmDEParameterMgr(((StatusIndicatorOutputs)((IList)GPIOutGridView.DataSource)[hti.RowIndex]).ReadOnly);
        parameterEditor.SetDescriptiveExpression(cExpression, dExpression);
        // Only DialogResult.Yes applies the edit; any other result leaves the row as it was.
        if (parameterEditor.ShowDialog() == DialogResult.Yes)
        {
          IList gpioutputs = (IList)((DynamicTableGridView)sender).DataSource;
          IMonitorControl control = (IMonitorControl)gpioutputs[hti.RowIndex];
          IRawExpression iRaw = (IRawExpression)gpioutputs[hti.RowIndex];
          // cExpression stays null if the data source is neither list type or the lookup finds
          // nothing, and then the control description is left unchanged.
          if (cExpression != null)
            control.ControlDescription = cExpression.Description;

          // Rebuilds the row's raw expression after the dialog, then revalidates the row and marks
          // the session as modified.
          iRaw.UpdateRawExpression();

          //grid view passive validate
          GPIOutGridView_PassiveValidation(sender, hti.RowIndex);
          SetModifiedSession(true, false);
        }
      }
    }

    private void monitorWallGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
      // Runs passive validation on the row; e.Cancel is never set, so the user can always leave
      // the cell.
      MonitorWallGridView_PassiveValidation(sender, e.RowIndex);
    }

    private void lcpPanelLayoutGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
      LcpPanelLayoutGridView_PassiveValidation(sender, e.RowIndex);
    }

    private void lcpProfileLayoutGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
      LcpProfileLayoutGridView_PassiveValidation(sender, e.RowIndex);
    }

    /// <summary>
    /// Committing a combo box edit at once makes CellValueChanged fire as soon as the user picks an
    /// item, rather than when the cell loses focus.
    /// </summary>
    private void monitorWallGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
    {
      // Only combo box cells commit their edit immediately.
      if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell)
      {
        monitorWallGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
      }
    }

    void monitorWallGridView_AllowEdit(bool canEdit)
    {
      monitorWallGridView.AllowUserToAddRows = canEdit;
      monitorWallGridView.AllowUserToDeleteRows = canEdit;
      // The name column is found by its column name, so this throws if the current layout has no
      // column called "MonitorWallNameColumn".
      monitorWallGridView.Columns["MonitorWallNameColumn"].ReadOnly = !canEdit;
    }

    private void monitorWallGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      // Header rows (RowIndex -1) are ignored.
      if (e.RowIndex >= 0)
      {
        // A change in the name column refreshes the tree list that matches the bound list type;
        // any list type other than the first two is handled as tally maps.
        if (e.ColumnIndex == monitorWallGridView.PrimaryColumnIndex)
        {
          if (monitorWallGridView.DataSource is BindingList<MonitorWall>)
          {
            UpdateTreeListMonitorWalls();
          }
          else if (monitorWallGridView.DataSource is BindingList<RCPLayout>)
          {
            UpdateTreeListRCPLayouts();
          }
          else
          {
            //BindingList<TallyMap>
            object tallyMapName = monitorWallGridView[e.ColumnIndex, e.RowIndex].Value;
            TallyMap tallyMap = tallyMapName == null ? null : Tables.GetTallyMap(tallyMapName.ToString());
            if (tallyMap != null)
            {
              // A blank original value means the tally map has just been named, so a vertical
              // TallyMapControl with 75 and 75 as its layout values is built and linked to it
              // once.
              if (monitorWallGridView.OriginalValue == null
                  || monitorWallGridView.OriginalValue.ToString() == "")
              {
                TallyMapControl control = new TallyMapControl();
                control.InitializeControl();
                tallyMap.AssociateTallyMapControl(control);
                control.Initialize(tallyMap, TallyMapAxisOverlay.Orientation.VERTICAL, 75, 75, control.Width, control.Height);
                control.AddTallyControlsToLayout();
                control.FreezeAxis(true);
              }

              UpdateTreeListTallyMaps();
              UpdateTreeListTallyMapInputs(tallyMap);
            }
          }
        }

        // Every row change ends in the validation routine for the bound list type; no validation
        // runs for a type not listed here.
        if (monitorWallGridView.DataSource is BindingList<MonitorWall>)
        {
          MonitorWallGridView_PassiveValidation(sender, e.RowIndex);
        }
        else if (monitorWallGridView.DataSource is BindingList<RCPLayout>)
        {
          MonitorWallGridView_PassiveValidation(sender, e.RowIndex);
        }
        else if (monitorWallGridView.DataSource is BindingList<LCPProfileLayout>)
        {
          LcpProfileLayoutGridView_PassiveValidation(sender, e.RowIndex);
        }
        else if (monitorWallGridView.DataSource is BindingList<LCPPanelLayout>)
        {
          LcpPanelLayoutGridView_PassiveValidation(sender, e.RowIndex);
        }
        else if (monitorWallGridView.DataSource is BindingList<LCPProfile>)
        {
          SessionValidate_LcpProfileSetupEditorRow(sender, e.RowIndex);
        }
      }
    }

    private void monitorWallGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
      //Check if cell was the Open button cell
      if (e.RowIndex >= 0
          && e.ColumnIndex == MonitorWallViewButtonColumn.Index)
      {
        //A row without a name is validated instead of opened
        if (monitorWallGridView[0, e.RowIndex].Value == null
            || monitorWallGridView[0, e.RowIndex].Value.ToString() == "")
        {
          // Clearing the current cell ends any edit that is in progress on the new row before that
          // row is validated.
          if (monitorWallGridView.CurrentRow.IsNewRow)
            monitorWallGridView.CurrentCell = null;
          MonitorWallGridView_PassiveValidation(sender, e.RowIndex);
          monitorWallGridView.CurrentCell = null;
        }
        else
        {
          // The name in column 0 picks the layout to open; the viewer is chosen by list type, and
          // any other type opens as a tally map.
          if (monitorWallGridView.DataSource is BindingList<MonitorWall>)
          {
            ShowMonitorWall(monitorWallGridView[0, e.RowIndex].Value.ToString());
          }
          else if (monitorWallGridView.DataSource is BindingList<RCPLayout>)
          {
            ShowRCPLayout(monitorWallGridView[0, e.RowIndex].Value.ToString());
          }
          else if (monitorWallGridView.DataSource is BindingList<LCPLayout>)
          {
            ShowLCPPanelsLayout(monitorWallGridView[0, e.RowIndex].Value.ToString());
          }
          else
          {
            ShowTallyMapLayout(monitorWallGridView[0, e.RowIndex].Value.ToString());
          }
        }
      }
    }

    private void exitToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Utils.WriteDebugOutput12("Application Exit", Utils.__FUNCTION__("exitToolStripMenuItem_Click"), Utils.__LINE__(19088), 8, true, true, true);
      Application.Exit();
    }

    private void importToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Yes saves first, using Save As when the plain Save menu item is turned off. No goes on
      // without saving, and Cancel stops the import.
      if (Session.Modified)
      {
        DialogResult saveChanges = MessageBox.Show("Changes to current session have not been saved yet.  Save the session first?",
                                                  "Save Session", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
        if (saveChanges == DialogResult.Cancel) return;
        else if (saveChanges == DialogResult.Yes)
        {
          if (Config.DisableSaveInMenu)
          {
            saveAsToolStripMenuItem_Click(sender, e);
          }
          else
          {
            saveToolStripMenuItem_Click(sender, e);
          }
        }

      }

      // The device name dialog is centred on the main form and shown modally before the file is
      // chosen.
      frmDADevicName frmDADName = new frmDADevicName();
      frmDADName.Left = (mainFormControl.Width - frmDADName.Width) / 2;
      frmDADName.Top = (mainFormControl.Height - frmDADName.Height) / 2;
      frmDADName.ShowDialog();

      importDialog.InitialDirectory = Config.OpenFolder;
      if (importDialog.ShowDialog() == DialogResult.OK
          && !String.IsNullOrEmpty(importDialog.FileName))
      {
        // Saves the folder part of the chosen path for the next import; for example,
        // "C:\cfg\plant.tsc" gives "C:\cfg".
        Config.OpenFolder = importDialog.FileName.Substring(0, importDialog.FileName.LastIndexOf(@"\"));
        Config.ValidateOpenFolder(Utils.__FUNCTION__("importToolStripMenuItem_Click"), Utils.__LINE__(19130));
        // The current cell is cleared before the binding is reset, the session is disconnected and
        // its data is cleared, so no edit is pending when the old data goes away.
        if (currentGridView != null)
          currentGridView.CurrentCell = null;
        ResetBindingList(currentGridView);
        DisconnectSession(Utils.__FUNCTION__("importToolStripMenuItem_Click"), Utils.__LINE__(19139));
        ClearSessionData();


        SetActiveSession("<New Unsaved Session>", "");
        // The file is read on a worker thread. ShowDialog blocks this handler until the progress
        // form is closed or hidden by the mapping or by CloseProgressForm.
        t_LoadTSCConfiguration = new Thread(new ParameterizedThreadStart(ImportTSCConfiguration));
        t_LoadTSCConfiguration.Start(importDialog.FileName);
        progressForm.ShowDialog();
        progressForm.Hide();
      }
    }

    public void CloseProgressForm()
    {
      // Uses BeginInvoke, so a worker thread asks for the close without waiting for the UI thread
      // to do it.
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new MethodInvoker(CloseProgressForm));
      }
      else
      {
        progressForm.Close();
      }
    }

    /// <summary>
    /// Thread entry point; it takes an object because it starts through ParameterizedThreadStart,
    /// and a null file name does nothing.
    /// </summary>
    public static void ImportTSCConfiguration(object tscFileName)
    {
      if (tscFileName != null)
      {
        Trace.TraceEvent("Importing thread begins...");
        TSCReader reader = new TSCReader();
        reader.Finished += reader_Finished;
        // Reads the file on this worker thread; reader_Finished is subscribed just before and
        // handles the result.
        reader.ReadTSCConfigFile((string)tscFileName);
        Trace.TraceEvent("Importing thread finished.");
      }
    }

    static void reader_Finished(object sender, TSCReaderEventArgs e)
    {
      //If the import is successful, then mapping can begin.
      if (e.Status == TSCReaderStatus.Success)
      {
        Thread t_Mapping = new Thread(BeginMapping);
        t_Mapping.Start();
        SetActiveSessionWithoutUpdates("<New Unsaved Session>", "");
        SetModifiedSession(true, false);
        if (mainFormControl.importDialog.FileName != "")
        {
          // Offers the imported file's name without its extension as the default save name; for
          // example, "plant.tsc" gives "plant". LastIndexOf removes only the last match, so
          // "a.tsc.tsc" gives "a.tsc".
          FileInfo f = new FileInfo(mainFormControl.importDialog.FileName);
          string fExtension = f.Extension;
          string fName = f.Name;
          if (fExtension != null && fExtension != "")
          {
            int position = fName.LastIndexOf(fExtension);
            fName = fName.Substring(0, position);
          }
          mainFormControl.saveDialog.FileName = fName;
        }
      }
      duplicateDialog.ResetAllFlags();
    }

    static void UnbindSourceTableDataSource()
    {
      if (mainFormControl.InvokeRequired)
      {
        // Invoke waits for the UI thread, so the source grid is already unbound when BeginMapping
        // goes on.
        mainFormControl.Invoke(new MethodInvoker(UnbindSourceTableDataSource));
      }
      else
      {
        GetGridView(GridType.SOURCE).DataSource = null;
      }
    }

    static void RebindSourceTableDataSource()
    {
      if (mainFormControl.InvokeRequired)
      {
        mainFormControl.Invoke(new MethodInvoker(RebindSourceTableDataSource));
      }
      else
      {
        // Binds the grid back to Tables.sourceList after mapping has finished filling it.
        GetGridView(GridType.SOURCE).DataSource = Tables.sourceList;
      }
    }

    public static void BeginMapping()
    {

      // pindex counts up through the nine mapping steps, from 1 to 9, against plength; plength
      // must be changed whenever a step is added or removed.
      int pindex = 1;
      int plength = 9;
      // The source grid is unbound and passive validation is turned off on every grid before the
      // tables are changed in bulk.
      UnbindSourceTableDataSource();
      foreach (DynamicTableGridView gridView in gridViewList)
      {
        gridView.PassiveValidate = false;
      }

      // Each step sets a status message, moves the progress bar on by one and then runs one
      // mapping call, in the order shown.
      progressForm.SetStatusMessage("Mapping Resource Devices...");
      progressForm.DisplayProgress(ProgressState.MAPPING, pindex++, plength);
      tscTables.MapResourceDevices();
      progressForm.SetStatusMessage("Mapping Resource Items...");
      progressForm.DisplayProgress(ProgressState.MAPPING, pindex++, plength);
      tscTables.MapResourceItems();
      progressForm.SetStatusMessage("Mapping Interconnects...");
      progressForm.DisplayProgress(ProgressState.MAPPING, pindex++, plength);
      tscTables.MapInterconnects();
      progressForm.SetStatusMessage("Mapping Resource Outputs...");
      progressForm.DisplayProgress(ProgressState.MAPPING, pindex++, plength);
      tscTables.MapResourceOutputs();
      progressForm.SetStatusMessage("Mapping Monitor Walls...");
      progressForm.DisplayProgress(ProgressState.MAPPING, pindex++, plength);
      tscTables.MapMonitorWalls();
      progressForm.SetStatusMessage("Mapping Display Units...");
      progressForm.DisplayProgress(ProgressState.MAPPING, pindex++, plength);
      tscTables.MapDisplayUnits();
      progressForm.SetStatusMessage("Mapping Parallel Inputs...");
      progressForm.DisplayProgress(ProgressState.MAPPING, pindex++, plength);
      tscTables.MapGPIInputs();
      progressForm.SetStatusMessage("Mapping GPI Outputs...");
      progressForm.DisplayProgress(ProgressState.MAPPING, pindex++, plength);
      tscTables.MapGPIOutputs();
      progressForm.SetStatusMessage("Mapping Subroutines (Global Expressions)...");
      progressForm.DisplayProgress(ProgressState.MAPPING, pindex++, plength);
      tscTables.MapGlobalExpressions();

      // Once mapping is done, the resource device availability is updated, the source grid is
      // bound again, validation is turned back on and each grid view's column page is reset.
      mainFormControl.UpdateAvailabilityResourceDeviceList();
      RebindSourceTableDataSource();

      foreach (DynamicTableGridView gridView in gridViewList)
      {
        gridView.PassiveValidate = true;
      }

      mainFormControl.ResetCurrentColumnPageForGridViews();

      // The form is brought to the front and the progress form is hidden only if the progress form
      // is still open.
      if (progressForm.IsOpen())
      {
        mainFormControl.BringIntoFocus();
        progressForm.HideProgressForm();
      }
    }

  }
}
