/*
 * Saves sessions locally or to a remote target, handles cell events for the resource I/O and GPI
 * output grids, and owner-draws the header nodes of the resource trees. A save first sets
 * Session.Filename and the remote session info for one of three targets, then writes a Session
 * built from mainFormControl, then updates the MRU list and the title bar. Grid edits call the
 * grid's passive validation, and only rows that pass are pushed into the TSI configuration through
 * UpdateTSIConfiguration. Both tree DrawNode handlers share DrawNodesForTrees, and the paintTree
 * flag gates them.
 */
using GlassButton;
using Newtonsoft.Json;
using StackExchange.Redis;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Serialization;
using TallyConsoleApplication.Properties;
using Utility = TallyConsoleApplication.Utils;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : Form
	{
		/// <summary>
		/// Returns the remote session file's path inside the local temp folder only when
		/// _SendCFGToRedis is set and a remote TSI name is recorded. In every other case it returns
		/// Session.Filename unchanged.
		/// </summary>
		public string GetSessionFilename()
		{
			return Config._SendCFGToRedis
				? (Utility.StringIsPopulated(Session.RemoteSessionTSIName)
					? Utils.ConcatenatePathAndFile(Config.LocalTempFolder, Session.RemoteSessionFile)
					: Session.Filename)
				: Session.Filename;
		}


		/// <summary>
		/// Uploads the remote session file to the given IP. The outcome is reported as AllOk or
		/// Error through ShowUploadDoneStatusMessage.
		/// </summary>
		public void SendRemoteSessionUpdate(string IPAddress, frmTallySystem ts = null)
		{
			if (!Config.SendCFGToRedis)
				return;

			// Returns without uploading when UploadTc2FileOnlyOnChange is off and the session is
			// not flagged as differing from the remote copy.
			if (!Config.UploadTc2FileOnlyOnChange && !Session.RemoteSessionDiffers)
				return;

			// ts defaults to null, so a caller that omits it has the status message shown on
			// this form whichever way the upload ends.
			if (TSIRemoteSession.SaveRemoteSessionFileToIP(IPAddress, Session.RemoteSessionPath, Session.RemoteSessionFile, ts, TSIRemoteSession.RebootMode.CheckForReboot))
			{
				(ts ?? this).ShowUploadDoneStatusMessage(ts ?? this, null, Constants.ErrorState.AllOk);
			}
			else
			{
				(ts ?? this).ShowUploadDoneStatusMessage(ts ?? this, null, Constants.ErrorState.Error);
			}
		}

		public bool ShowSaveSessionDialog()
		{
			// Re-enters on the UI thread through a synchronous Invoke, so a caller on a worker
			// thread still gets the dialog's boolean result.
			if (InvokeRequired)
			{
				return (bool)Invoke(new Func<bool>(ShowSaveSessionDialog));
			}
			saveDialog.InitialDirectory = Config.OpenFolder;
			// The placeholder name of an unsaved session is not offered as the default file name.
			if (Session.Filename != "<New Unsaved Session>")
				saveDialog.FileName = Path.GetFileName(Session.Filename);
			if (saveDialog.ShowDialog() == DialogResult.OK)
			{
				// Returns true once the user confirms. TallySystemSessionSave returns nothing, so
				// a save that fails and shows its own error box still yields true.
				TallySystemSessionSave(Path.GetDirectoryName(saveDialog.FileName), Path.GetFileName(saveDialog.FileName), false);
				return true;
			}
			return false;
		}

		public void TallySystemSessionSave(string GivenFilePath, string GivenFileName, bool remote)
		{
			// Remote saves are staged in LocalTempFolder, so an explicit save into that folder is
			// logged and refused before any session state changes.
			if (Utils.PathsAreEqual(Config.LocalTempFolder, GivenFilePath))
			{
				Utils.WriteErrorLogMessage("Unexpected temp path", Utils.__FUNCTION__("TallySystemSessionSave"), Utils.__LINE__(17978));
				return;
			}

			// Local save: Session.Filename becomes the full path, and OpenFolder keeps exactly one
			// trailing backslash. For example, both "C:\Shows" and "C:\Shows\" become "C:\Shows\".
			if (!remote || !Config._SendCFGToRedis)
			{
				Session.Filename = Utils.ConcatenatePathAndFile(GivenFilePath, GivenFileName);
				Config.OpenFolder = GivenFilePath.TrimEnd('\\') + "\\";
			}
			else if (PhysicalSessionFile.ValidIPv4String(Utils.GetFileName(GivenFileName)))
			{
				// Reached only for a remote save whose file name part is an IPv4 string. The TSI
				// is saved under that name, and the session is renamed to the default TSI config
				// file name from TsiSSH.
				if (Config._SendCFGToRedis)
				{
					frmTSIOpen.SaveTSI(Utils.GetFileName(GivenFileName), Utils.GetFileName(GivenFileName), "", this);
					string remoteSessinFilePathAndName = GivenFileName;
					Session.Filename = TallyConsoleApplication.SSH_handler.TsiSSH.default_tsi_config_file;
					Session.SetRemoteSessionInfo(this, remoteSessinFilePathAndName, TallyConsoleApplication.SSH_handler.TsiSSH.default_tsi_config_file);
				}
				else
				{
					Session.ClearRemoteSessionInfo(this);
				}
			}
			else
			{
				// Any other remote target keeps the given file name, and the given path is
				// recorded as the remote session directory.
				string remoteSessinFilePath = GivenFilePath;
				Session.Filename = GivenFileName;
				Session.SetRemoteSessionInfo(this, remoteSessinFilePath, GivenFileName);
			}
			// Setting CurrentCell to null on every grid ends any cell edit in progress before the
			// session is gathered and written.
			DynamicTableGridView[] array = gridViewList;
			foreach (DynamicTableGridView obj in array)
			{
				obj.CurrentCell = null;
			}

			Session session = new Session(mainFormControl);
			Exception innerException = null;
			string sessionPath;
			// Remote sessions are written to LocalTempFolder under Session.Filename. Local ones go
			// to GivenFilePath. For example, a local save of "C:\Shows" and "show1" writes to the
			// two joined by ConcatenatePathAndFile.
			if (remote)
			{
				sessionPath = Utils.ConcatenatePathAndFile(Config.LocalTempFolder, Session.Filename);
			}
			else
			{
				sessionPath = Utils.ConcatenatePathAndFile(GivenFilePath, Session.Filename);
			}

			// The exception is only shown to the user and is never rethrown. The active session
			// and MRU list are updated only when SaveSession succeeds.
			if (!session.SaveSession(sessionPath, ref innerException, this))
			{
				if (innerException is IOException)
				{
					MessageBox.Show($"IO exception occurred while saving file {Session.Filename}.  File might be locked or in use.", "Save File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else
				{
					MessageBox.Show($"An unknown exception occurred while saving file {Session.Filename}.", "Save File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			else
			{
				// Same test as the first branch: a local save, or a remote save while
				// _SendCFGToRedis is off, records the full local path as the active session and
				// MRU entry.
				if (!remote || !Config._SendCFGToRedis)
				{
					string MRUFile = Utils.ConcatenatePathAndFile(GivenFilePath, GivenFileName);

					// if not redis for sending tsi to a remote switch using ssh
					SetActiveSession(MRUFile);
					Config.MoveMRUItemToTop(MRUFile);
					Config.AddMRUItem(MRUFile);
					RefreshMRUItemsInMenu();
					Utils.WriteDebugOutput02(String.Format("call AddMRUItem {0} {1} {2} ", MRUFile, Utils.__FUNCTION__("TallySystemSessionSave"), Utils.__LINE__(18056)));
				}
				else
				{
					// else it is redis meaning sending to a remote switch using ssh
					string remoteSessinDir = GivenFilePath;


					// For a remote save, a directory that is a valid local path makes the joined
					// local path the active session. Otherwise the bare name is used with the
					// remote directory.
					if (PhysicalSessionFile.ValidLocalPath(GivenFilePath))
						SetActiveSession(Utils.ConcatenatePathAndFile(GivenFilePath, GivenFileName));
					else
						SetActiveSession(GivenFileName, remoteSessinDir);


					// The MRU key for a remote session is whatever SetRemoteFileInfo builds from
					// the directory and the name, not a plain file path.
					string MRUFile = PhysicalSessionFile.SetRemoteFileInfo(remoteSessinDir, GivenFileName);
					Utils.WriteDebugOutput02(String.Format("call AddMRUItem {0} {1} {2} ", MRUFile, Utils.__FUNCTION__("TallySystemSessionSave"), Utils.__LINE__(18077)));
					Config.MoveMRUItemToTop(MRUFile);
					Config.AddMRUItem(MRUFile);
					RefreshMRUItemsInMenu();
				}



			}
			// Runs after both a failed and a successful save. Only the temp-folder refusal at the
			// top skips the title refresh.
			RefreshTitleHeader(this, String.Format("RefreshTitleHeader called from {0} {1} ", Utils.__FUNCTION__("TallySystemSessionSave"), Utils.__LINE__(18086)));
		}

		private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ShowSaveSessionDialog();
		}

		private void saveAsRemoteSessiontoolStripMenuItem_Click(object sender, EventArgs e)
		{
			frmTSISaveAs frmTSISaveAs2 = new frmTSISaveAs(this, isSaveAs: true);
			// With KeepDialogBoxesOnTop set, the main form drops TopMost while the dialog is
			// top-most, and it ends with TopMost true whatever it was before. With the setting
			// off, both lines leave TopMost as it was. For example, K=false and T=true gives true
			// before, during and after.
			TopMost = !Config.KeepDialogBoxesOnTop && TopMost;
			frmTSISaveAs2.TopMost = Config.KeepDialogBoxesOnTop || TopMost;
			frmTSISaveAs2.ShowDialog();
			frmTSISaveAs2.TopMost = !Config.KeepDialogBoxesOnTop && TopMost;
			TopMost = Config.KeepDialogBoxesOnTop || TopMost;
		}

		private void removeColumnToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Column edits act on whichever grid currentGridView points to, not on the grid that
			// owns the menu.
			currentGridView.removeColumn_Click(sender, e);
		}

		private void insertColumnToolStripMenuItem_Click(object sender, EventArgs e)
		{
			currentGridView.insertColumn_Click(sender, e);
		}

		private void signalGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// The validating handlers run passive validation only and never set e.Cancel, so the
			// user can always leave a cell with an invalid value.
			signalGridView_PassiveValidation(sender, e.RowIndex);
		}

		private void sourceGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			sourceGridView_PassiveValidation(sender, e.RowIndex);
		}

		public void UpdateAvailabilityResourceDeviceList()
		{
			// When mainFormControl is null, nothing is refreshed and no error is raised.
			if (mainFormControl != null)
			{
				if (!mainFormControl.InvokeRequired)
				{
					availableResourceDevices.UpdateAvailabilityList();
				}
				else
				{
					// BeginInvoke queues a re-entry on the UI thread and returns at once, so the
					// list is refreshed after this call has returned.
					mainFormControl.BeginInvoke(new MethodInvoker(UpdateAvailabilityResourceDeviceList));
				}
			}
		}

		public void UpdateAvailabilityTallyMapInputStyles()
		{
			// Same marshalling pattern as the resource device list, but without the null check on
			// mainFormControl.
			if (!mainFormControl.InvokeRequired)
			{
				availableTallyMapInputStyles.UpdateAvailabilityList();
				return;
			}

			mainFormControl.BeginInvoke(new MethodInvoker(UpdateAvailabilityTallyMapInputStyles));
		}

		private void destGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			destGridView_PassiveValidation(sender, e.RowIndex);
		}

		private void resourceTreeTab_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void signalGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Sorting from a header click repaints the grid and deselects the first selected row.
			// Any other selected rows stay selected.
			signalGridView.Refresh();
			if (signalGridView.SelectedRows.Count > 0)
			{
				signalGridView.SelectedRows[0].Selected = false;
			}
		}

		private void tallyAreaGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			tallyAreaGridView.Refresh();
			if (tallyAreaGridView.SelectedRows.Count > 0)
			{
				tallyAreaGridView.SelectedRows[0].Selected = false;
			}
		}

		private void sourceGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			sourceGridView.Refresh();
			if (sourceGridView.SelectedRows.Count > 0)
			{
				sourceGridView.SelectedRows[0].Selected = false;
			}
		}

		/// <summary>
		/// Non-header nodes fall back to default drawing. Header nodes get a full-width band from
		/// x=0 to Width-5 and ItemHeight-2 tall at the node's row.
		/// </summary>
		private void DrawNodesForTrees(MultiselectTreeView mtv, DrawTreeNodeEventArgs e)
		{
			if (e.Bounds.IsEmpty)
				return;
			if (mtv.IsHeaderNode(e.Node))
			{
				HeaderNode headerNode = mtv.GetHeaderNode(e.Node);
				_ = e.Node.Level;
				// Hidden header nodes are drawn only as a plain Gainsboro box with a border,
				// without glyph or text.
				if (!mtv.NodeIsHidden(e.Node))
				{
					Rectangle rectangle = NodeBounds(mtv, e.Node);
					rectangle.X = 0;
					rectangle.Y = e.Bounds.Y;
					rectangle.Width = mtv.Width - 5;
					rectangle.Height = mtv.ItemHeight - 2;
					// Root headers use a vertical gradient, and nested headers use a horizontal
					// one. Each has a separate colour pair when selected.
					if (e.Node.Parent == null)
					{
						if (!mtv.NodeIsSelected(e.Node))
						{
							e.Graphics.FillRectangle(new LinearGradientBrush(rectangle, Color.LightGray, Color.DarkGray, LinearGradientMode.Vertical), rectangle);
						}
						else
						{
							e.Graphics.FillRectangle(new LinearGradientBrush(rectangle, Color.SandyBrown, Color.PeachPuff, LinearGradientMode.Vertical), rectangle);
						}
					}
					else if (!mtv.NodeIsSelected(e.Node))
					{
						e.Graphics.FillRectangle(new LinearGradientBrush(rectangle, Color.WhiteSmoke, Color.LightGray, LinearGradientMode.Horizontal), rectangle);
					}
					else
					{
						e.Graphics.FillRectangle(new LinearGradientBrush(rectangle, Color.Bisque, Color.Tan, LinearGradientMode.Horizontal), rectangle);
					}
					e.Graphics.DrawRectangle(new Pen(Color.Black), rectangle);
					Font font = e.Node.NodeFont ?? mtv.Font;
					// The open or closed glyph is drawn only for nodes with children, 5 px below
					// the band's top, at the header's glyph X.
					if (e.Node.Nodes.Count > 0)
					{
						if (e.Node.IsExpanded)
						{
							e.Graphics.DrawImage(Resources.TreeGlyphOpened, new Point(headerNode.GlyphPosition.X, rectangle.Y + 5));
						}
						else
						{
							e.Graphics.DrawImage(Resources.TreeGlyphClosed, new Point(headerNode.GlyphPosition.X, rectangle.Y + 5));
						}
					}
					Rectangle bounds = e.Bounds;
					bounds.Y += 2;
					// Text starts 7 px past the glyph's right edge. For example, a glyph at X=4
					// with width 9 moves the text 20 px right of e.Bounds.X.
					bounds.X += headerNode.GlyphPosition.X + headerNode.GlyphPosition.Width + 7;
					e.Graphics.DrawString(e.Node.Text, font, Brushes.Black, bounds);
				}
				else
				{
					Rectangle rectangle2 = NodeBounds(mtv, e.Node);
					rectangle2.X = 0;
					rectangle2.Y = e.Bounds.Y;
					rectangle2.Width = mtv.Width - 5;
					rectangle2.Height = mtv.ItemHeight - 2;
					e.Graphics.FillRectangle(new SolidBrush(Color.Gainsboro), rectangle2);
					e.Graphics.DrawRectangle(new Pen(Color.Black), rectangle2);
				}
			}
			else
			{
				e.DrawDefault = true;
			}
		}

		/// <summary>
		/// Widens a node's bounds by the width of its Tag text, measured in 8pt bold Helvetica,
		/// plus 6. Offsetting by half and then inflating by half keeps the left edge and adds the
		/// full amount on the right. For example, num=40 gives the same X and Width+40.
		/// </summary>
		private Rectangle NodeBounds(MultiselectTreeView mtv, TreeNode node)
		{
			Rectangle bounds = node.Bounds;
			Font font = new Font("Helvetica", 8f, FontStyle.Bold);
			if (node.Tag != null)
			{
				Graphics graphics = mtv.CreateGraphics();
				int num = (int)graphics.MeasureString(node.Tag.ToString(), font).Width + 6;
				bounds.Offset(num / 2, 0);
				bounds = Rectangle.Inflate(bounds, num / 2, 0);
				graphics.Dispose();
			}
			return bounds;
		}

		private void GPIInputTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			// paintTree gates all custom drawing for this tree.
			if (paintTree)
			{
				DrawNodesForTrees(GPIInputTree, e);
			}
		}

		private void expressionTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			// Same gate as the GPI input tree. Both trees draw through DrawNodesForTrees.
			if (paintTree)
			{
				DrawNodesForTrees(expressionTree, e);
			}
		}

		private void resIOGridView_DragDrop(object sender, DragEventArgs e)
		{
			// The drop target is found from the current cursor position, and the payload is read
			// as a List<TreeNode> under the first format the data offers.
			Point point = resIOGridView.PointToClient(Cursor.Position);
			DataGridView.HitTestInfo hitTestInfo = resIOGridView.HitTest(point.X, point.Y);
			string[] formats = e.Data.GetFormats();
			if (hitTestInfo.Type == DataGridViewHitTestType.Cell && e.Data.GetDataPresent(formats[0], autoConvert: false))
			{
				List<TreeNode> list = (List<TreeNode>)e.Data.GetData(formats[0]);
				DragDropObject dragDropObject = BuildDragDropRequest(list);
				if (dragDropObject == null)
					return;
				// The short-name and long-name columns take any dragged node as verbatim text,
				// with no source check.
				if (hitTestInfo.ColumnIndex == ResourceIOShortNameColumn.Index || hitTestInfo.ColumnIndex == ResourceIOLongNameColumn.Index)
				{
					DragDrop_IOSpecAsVerbatim(resIOGridView, hitTestInfo.RowIndex, hitTestInfo.ColumnIndex, dragDropObject);
				}
				else if (resIOSelectedInput)
				{
					if (ValidateDraggedNodeSource(list, new string[1] { "ResourceItemIn" }))
					{
						if (hitTestInfo.ColumnIndex == resIOGridView.PrimaryColumnIndex)
						{
							DragDrop_IOSpecObjectToIOName(resIOGridView, hitTestInfo.RowIndex, hitTestInfo.ColumnIndex, dragDropObject, inputSpec: true);
						}
					}
					else
					{
						MessageBox.Show("Unable to perform drag and drop operation.  Column only accepts resource device inputs.", "Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
				else if (ValidateDraggedNodeSource(list, new string[1] { "ResourceItemOut" }))
				{
					if (hitTestInfo.ColumnIndex == resIOGridView.PrimaryColumnIndex)
					{
						DragDrop_IOSpecObjectToIOName(resIOGridView, hitTestInfo.RowIndex, hitTestInfo.ColumnIndex, dragDropObject, inputSpec: true);
					}
				}
				else
				{
					MessageBox.Show("Unable to perform drag and drop operation.  Column only accepts resource device outputs.", "Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		private void resIOGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			ResourceIOGridView_PassiveValidation(sender, e.RowIndex);
		}

		private void resIOGridView_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			TopologyObject switcherRouterEntry = null;
			string text = null;
			IOTreeNodeType nodeMode = IOTreeNodeType.INPUT;
			// Any click on a data row stamps currentResourceDevice onto that row's item before
			// anything else happens.
			if (e.RowIndex >= 0)
			{
				((BindingList<ResourceItemIO>)resIOGridView.DataSource)[e.RowIndex].ResourceDevice = currentResourceDevice;
				if (e.ColumnIndex == ResourceIONameColumn.Index)
				{
					// Finds the switcher/router entry for the list, and also returns through ref a
					// text suffix and whether the node is an input or an output.
					switcherRouterEntry = Tables.GetSwitcherRouterEntry((BindingList<ResourceItemIO>)resIOGridView.DataSource, ref text, ref nodeMode);
					if (switcherRouterEntry != null)
					{
						lastCellClicked = resIOGridView[e.ColumnIndex, e.RowIndex];
						// The selection form opens only when the cell is not being edited and the
						// row is not read-only.
						if (!lastCellClicked.IsInEditMode && !((ResourceItemIO)((IList)resIOGridView.DataSource)[e.RowIndex]).ReadOnly)
						{
							string verbatimString = switcherRouterEntry.Name;
							if (!string.IsNullOrEmpty(text))
							{
								// The suffix is appended in brackets. For example, entry "SW1"
								// with text "2" gives "SW1[2]".
								verbatimString = verbatimString + "[" + text + "]";
							}
							DisplayIOSelectionForm(resIOGridView, Utils.MakeDynamicColumnName(resIOGridView.DynamicColumnPrefix, 0, 0, verbatimString), (nodeMode == IOTreeNodeType.OUTPUT) ? IOListType.OUTPUT : IOListType.INPUT, verbatim: false);
						}
					}
				}
			}
		}

		private void resIOGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			TopologyObject switcherRouterEntry = null;
			string text = null;
			IOTreeNodeType nodeMode = IOTreeNodeType.INPUT;
			ValidationResult result = null;
			if (e.RowIndex >= 0)
			{
				((BindingList<ResourceItemIO>)resIOGridView.DataSource)[e.RowIndex].ResourceDevice = currentResourceDevice;
				if (e.ColumnIndex == ResourceIONameColumn.Index)
				{
					// An empty or null name skips normalisation and the TSI push. The trees are
					// still rebuilt below unless a paste is running.
					if (resIOGridView[e.ColumnIndex, e.RowIndex].Value != null && resIOGridView[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
					{
						string resultIOname = "";
						switcherRouterEntry = Tables.GetSwitcherRouterEntry((BindingList<ResourceItemIO>)resIOGridView.DataSource, ref text, ref nodeMode);
						if (switcherRouterEntry != null)
						{
							IONameCheck iONameCheck = new IONameCheck();
							// The node mode fixes the row's IOType. When IONameCheck accepts the
							// typed name, the cell is overwritten with the name it returns.
							if (nodeMode == IOTreeNodeType.INPUT)
							{
								((BindingList<ResourceItemIO>)resIOGridView.DataSource)[e.RowIndex].IOType = ResourceItemType.INPUT;
								if (iONameCheck.ValidDeviceInput(switcherRouterEntry.Name, resIOGridView[e.ColumnIndex, e.RowIndex].Value.ToString(), ref resultIOname))
								{
									resIOGridView[e.ColumnIndex, e.RowIndex].Value = resultIOname;
								}
							}
							else
							{
								((BindingList<ResourceItemIO>)resIOGridView.DataSource)[e.RowIndex].IOType = ResourceItemType.OUTPUT;
								if (iONameCheck.ValidDeviceOutput(switcherRouterEntry.Name, resIOGridView[e.ColumnIndex, e.RowIndex].Value.ToString(), ref resultIOname))
								{
									resIOGridView[e.ColumnIndex, e.RowIndex].Value = resultIOname;
								}
							}
							result = ResourceIOGridView_PassiveValidation(sender, e.RowIndex);
							// Only a row that passes validation is written into the TSI
							// configuration. Redirect or re-entry properties are also pushed when
							// a redirect style is set or either modified flag is raised.
							if (result.IsValid)
							{
								UpdateResourceItemWrapper updateResourceItemWrapper = default(UpdateResourceItemWrapper);
								updateResourceItemWrapper.item = ((BindingList<ResourceItemIO>)resIOGridView.DataSource)[e.RowIndex];
								updateResourceItemWrapper.resourceDevice = switcherRouterEntry;
								updateResourceItemWrapper.level = currentResourceDevice.Level;
								updateResourceItemWrapper.ioType = updateResourceItemWrapper.item.IOType;
								UpdateTSIConfiguration(refreshResInOutTree: false, new TSIUpdate(UpdateTSIResourceItem, updateResourceItemWrapper));
								Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("resIOGridView_CellValueChanged"), Utils.__LINE__(18573), Utils.ErrorLogMode.FILE);
								if (ResourceItem.GetRedirectStyle(updateResourceItemWrapper.item.RedirectStyle) != 0 || updateResourceItemWrapper.item.RedirectModified || updateResourceItemWrapper.item.ReentryModified)
								{
									UpdateTSIConfiguration(refreshResInOutTree: false, new TSIUpdate(UpdateTSIPropertiesInput, updateResourceItemWrapper));
								}
							}
						}
					}
					// During a paste, the tree rebuild and the named-I/O sync are skipped for each
					// cell.
					if (!pasteOperationActive)
					{
						UpdateResourceInOutTree();
						RemoveNamedIOTreeItemsNotInResourceIOTable((BindingList<ResourceItemIO>)resIOGridView.DataSource);
						AddNamedIONotInIOTree((BindingList<ResourceItemIO>)resIOGridView.DataSource);
					}
				}
				else
				{
					ResourceItemIO resourceItemIO = (ResourceItemIO)((IList)resIOGridView.DataSource)[e.RowIndex];
					// Changing the redirect style marks the row and clears whichever names the
					// style does not use. For example, SHORT_NAME keeps ShortName and nulls
					// LongName.
					if (e.ColumnIndex == ResourceIORedirectColumn.Index)
					{
						resourceItemIO.RedirectModified = true;
						switch (ResourceItem.GetRedirectStyle(resourceItemIO.RedirectStyle))
						{
							case RedirectItemStyle.NONE:
								resourceItemIO.ShortName = null;
								resourceItemIO.LongName = null;
								break;
							case RedirectItemStyle.SHORT_NAME:
								resourceItemIO.LongName = null;
								break;
							case RedirectItemStyle.LONG_NAME:
								resourceItemIO.ShortName = null;
								break;
						}
					}
					else if (e.ColumnIndex == ResourceIOReentryColumn.Index)
					{
						resourceItemIO.ReentryModified = true;
						UpdateTreeListResourceInputIcon(resourceItemIO);
					}
					else if ((e.ColumnIndex == ResourceIOShortNameColumn.Index || e.ColumnIndex == ResourceIOLongNameColumn.Index) && !pasteOperationActive)
					{
						UpdateTreeListResourceItemDisplayedText(resourceItemIO);
					}
					// Edits to columns other than the name column go through the same
					// validate-then-push path as name edits.
					switcherRouterEntry = Tables.GetSwitcherRouterEntry((BindingList<ResourceItemIO>)resIOGridView.DataSource, ref text, ref nodeMode);
					if (switcherRouterEntry != null)
					{
						result = ResourceIOGridView_PassiveValidation(sender, e.RowIndex);
						if (result.IsValid)
						{
							UpdateResourceItemWrapper updateResourceItemWrapper2 = default(UpdateResourceItemWrapper);
							updateResourceItemWrapper2.item = resourceItemIO;
							updateResourceItemWrapper2.resourceDevice = switcherRouterEntry;
							updateResourceItemWrapper2.level = currentResourceDevice.Level;
							updateResourceItemWrapper2.ioType = updateResourceItemWrapper2.item.IOType;
							UpdateTSIConfiguration(refreshResInOutTree: false, new TSIUpdate(UpdateTSIResourceItem, updateResourceItemWrapper2));
							Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("resIOGridView_CellValueChanged"), Utils.__LINE__(18663), Utils.ErrorLogMode.FILE);
							if (ResourceItem.GetRedirectStyle(resourceItemIO.RedirectStyle) != 0 || resourceItemIO.RedirectModified || resourceItemIO.ReentryModified)
							{
								UpdateTSIConfiguration(refreshResInOutTree: false, new TSIUpdate(UpdateTSIPropertiesInput, updateResourceItemWrapper2));
							}
						}
					}
					resIOGridView_CellChangeLogic(resourceItemIO, e.RowIndex);
				}
				// Makes sure validation runs once even when no earlier branch validated the row,
				// so every change leaves the row's validation state current.
				if (result == null)
				{
					ResourceIOGridView_PassiveValidation(sender, e.RowIndex);
				}
				SetModifiedSession(refreshResourceTreeView: true, validateAndChanged: false);
			}
		}



		private void GPIOutGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			ValidationResult result = null;
			// The new-row placeholder is ignored because it has no bound item to cast.
			if (e.RowIndex >= 0 && !GPIOutGridView.Rows[e.RowIndex].IsNewRow)
			{
				// The row's item is treated as StatusIndicatorOutputs whether the grid is bound to
				// GPI outputs or to panel LEDs. The owning unit or panel is then stamped from the
				// current selection.
				StatusIndicatorOutputs obj = (StatusIndicatorOutputs)((IList)((DynamicTableGridView)sender).DataSource)[e.RowIndex];
				if (GPIOutGridView.DataSource is BindingList<GPIOutput>)
				{
					((BindingList<GPIOutput>)GPIOutGridView.DataSource)[e.RowIndex].GPIOutputUnit = currentGPIOutputUnit;
				}
				else if (GPIOutGridView.DataSource is BindingList<CPanelLED>)
				{
					((BindingList<CPanelLED>)GPIOutGridView.DataSource)[e.RowIndex].ControlPanel = currentRCP;
				}
				// Only primary-column edits refresh the tree's output names and mark the session
				// modified with validateAndChanged set.
				if (e.ColumnIndex == GPIOutGridView.PrimaryColumnIndex)
				{
					UpdateTreeListGPIOutputNames();
					result = GPIOutGridView_PassiveValidation(sender, e.RowIndex);
					SetModifiedSession(refreshResourceTreeView: true, validateAndChanged: true);
				}
				else if (e.ColumnIndex == GPIOutSizeColumn.Index || e.ColumnIndex == GPIOutSendVirtualColumn.Index)
				{
					result = GPIOutGridView_PassiveValidation(sender, e.RowIndex);
				}
				else if (e.ColumnIndex == GPIOutAddressColumn.Index)
				{
					obj.UpdateRawExpression();
					if (obj is CPanelLED)
					{
						CPanelLED cPanelLED = (CPanelLED)(object)obj;
						// For a panel LED with a numeric address, the button named by its %BT
						// parameter is moved to the overlay at that index. For example, with 8
						// overlays, address "3" moves it and "8" does nothing.
						if (Utils.IsNumeric(cPanelLED.Address))
						{
							InputParameter inputParameter = (InputParameter)cPanelLED.GetExpressionLevelParameters().GetParameterHashTable()["%BT"];
							if (inputParameter != null)
							{
								RCPButton cPanelButton = (RCPButton)inputParameter.objectReference;
								if (cPanelButton != null && Convert.ToInt32(cPanelLED.Address) < (cPanelButton.Panel).GetButtonOverlays().Length)
								{
									RCPButtonOverlay rCPButtonOverlay = (RCPButtonOverlay)(cPanelButton.Panel).GetButtonOverlays()[Convert.ToInt32(cPanelLED.Address)];
									(cPanelButton.Panel).MoveButtonPosition(null, (cPanelButton).PButtonOverlay, rCPButtonOverlay, 1);
								}
							}
						}
					}
					result = GPIOutGridView_PassiveValidation(sender, e.RowIndex);
				}
				else if (e.ColumnIndex == GPIOutStyleColumn.Index || e.ColumnIndex == GPIOutTallyAreaColumn.Index)
				{
					// The style's original control is reset only when no original value was
					// captured or the style name actually changed.
					if (e.ColumnIndex == GPIOutStyleColumn.Index && (GPIOutGridView.OriginalValue == null || obj.ControlStyleName != GPIOutGridView.OriginalValue.ToString()))
					{
						obj.ResetOriginalStyleControl();
					}
					obj.UpdateRawExpression();
					result = GPIOutGridView_PassiveValidation(sender, e.RowIndex);
				}
				else if (e.ColumnIndex == GPIOutRawControlColumn.Index || e.ColumnIndex == GPIOutColorColumn.Index)
				{
					// Clearing the raw-control or colour cell also clears the user-defined raw
					// control before the cell change logic runs.
					if (GPIOutGridView[e.ColumnIndex, e.RowIndex].Value == null)
					{
						obj.UserDefinedRawControl = null;
					}
					GPIOutGridView_CellChangeLogic(obj, e.RowIndex);
					result = GPIOutGridView_PassiveValidation(sender, e.RowIndex);
				}
				// LED rows re-apply their panel and button parameters after a change in any
				// column.
				if (GPIOutGridView.DataSource is BindingList<CPanelLED>)
				{
					obj.ApplyPanelAndButtonObjectParameters();
				}
				// The TSI is updated only when a branch above ran validation and the row passed.
				if (result != null && result.IsValid)
				{
					GPIOutGridView_UpdateTSI(e.RowIndex);
				}
				// Changes in the live-display column skip the repaint and do not mark the session
				// modified.
				if (e.ColumnIndex != GPIOutLiveDispColumn.Index)
				{
					GPIOutGridView.Invalidate(true);
					if (result == null)
					{
						GPIOutGridView_PassiveValidation(sender, e.RowIndex);
					}
					SetModifiedSession(refreshResourceTreeView: true, validateAndChanged: false);
				}
			}
		}

		/// <summary>
		/// Pushes the row only when the grid's bound list is the very same list instance held by a
		/// known GPI output unit or control panel. The search stops at the first match.
		/// </summary>
		private void GPIOutGridView_UpdateTSI(int rowIndex)
		{
			if (GPIOutGridView.DataSource is BindingList<GPIOutput>)
			{
				foreach (GPIOutputUnit gpiOut in Tables.gpiOutList)
				{
					if (gpiOut.GPIOutput == GPIOutGridView.DataSource)
					{
						UpdateTSIConfiguration(((BindingList<GPIOutput>)GPIOutGridView.DataSource)[rowIndex]);
						break;
					}
				}
			}
			else if (GPIOutGridView.DataSource is BindingList<CPanelLED>)
			{
				foreach (CPanel controlPanel in Tables.controlPanelList)
				{
					if (controlPanel.PanelLEDs == GPIOutGridView.DataSource)
					{
						UpdateTSIConfiguration(((BindingList<CPanelLED>)GPIOutGridView.DataSource)[rowIndex]);
						break;
					}
				}
			}
		}

		private void GPIOutGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			// Combo box and check box edits are committed as soon as they become dirty, so
			// CellValueChanged fires on selection rather than when the cell loses focus.
			if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell || ((DynamicTableGridView)sender).CurrentCell is DataGridViewCheckBoxCell)
			{
				GPIOutGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}
	}
}
