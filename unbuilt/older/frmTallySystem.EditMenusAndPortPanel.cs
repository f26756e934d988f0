/*
 * Partial class of the main form that handles the edit-menu commands, the input-definition and
 * tally-area grids, the port-device settings panel, keyboard navigation between the tab strip, the
 * tree views and the grid, context help, and painting of the title bars. Most grid handlers hand
 * the work to the active DynamicTableGridView in currentGridView, then refresh tree-list text or
 * queue TSI configuration updates and mark the session modified. Port-panel handlers mark it
 * through SetModifiedDevice instead. State shared across handlers includes currentGridView,
 * currentTallyArea, lastCellClicked, the pending-update flags, the Tables collections and
 * treeViewList, which is indexed by the same number as the areaSelectionTab tabs. The removal
 * helpers near the end walk every table of monitor controls to drop references to a deleted object
 * or style.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : System.Windows.Forms.Form
	{
		#region Class Event Handler Logic

		private void rowsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Inserts at the index of the current row, so a current row must exist when this menu
			// item is used.
			currentGridView.InsertNewRow(currentGridView.CurrentRow.Index);			
		}

		private void removeRowToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// DeleteRowConfirm returns the user's answer, and the session is marked modified only
			// when a row was actually confirmed for deletion.
			DeleteStatus status = currentGridView.DeleteRowConfirm(currentGridView.CurrentRow.Index);
			if((status == DeleteStatus.YES) || (status == DeleteStatus.YES_TO_ALL))
			{
				SetModifiedSession(true, false); // Sets the modified session flag to true
			}
			// The dialog's flags are reset whatever the answer, so the next removal starts from a
			// cleared dialog state.
			currentGridView.deleteRowDialog.ResetAllFlags();
		}

		private void selectAllToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// The selection runs from the first to the last entry of the column map, in map order,
			// and from row 0 to the last row. With four mapped columns it spans Map[0] to Map[3].
			// An empty map makes count - 1 equal -1.
			DataGridViewColumn firstColumn = currentGridView._mappedColumn.Map[0];
			int count = currentGridView._mappedColumn.Map.Count;
			// The selection-group bounds and the drag cells are set together, so both selection
			// mechanisms describe the same range.
			currentGridView.selectedCellGroupStart = currentGridView.StartDragCell = currentGridView[firstColumn.Index, 0];
			currentGridView.selectedCellGroupEnd = currentGridView.EndDragCell = currentGridView[currentGridView._mappedColumn.Map[count - 1].Index, currentGridView.RowCount - 1];
			// The grid draws this selection itself, so it has to repaint for the new range to
			// show.
			currentGridView.Invalidate();
		}

		private void usingCommandWindowToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			currentGridView.ShowCommandWindow();
		}

		private void replicatedRowToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			currentGridView.SingleRowReplication();
		}

		private void nReplicatedRowsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			currentGridView.MultipleRowReplication();
		}

		private void inputDefnGridView_CurrentCellDirtyStateChanged(object sender, System.EventArgs e)
		{
			// A combo-box cell only reports a new value when it leaves edit mode. Committing as
			// soon as it turns dirty makes CellValueChanged fire as soon as an item is picked.
			if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell)
			{
				inputDefnGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		private void inputDefnGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			string resource = "";
			string resourceDevice = "";
			string resourceProp = "";
			string resourceItem = "";
			// Header-row changes have a negative RowIndex and are ignored entirely, including
			// validation and the modified flag.
			if (e.RowIndex >= 0)
			{
				Utils.ReadSwitcherRouterName(Tables.inputDefinitionList[e.RowIndex].DeviceInput, ref resource, ref resourceDevice, ref resourceProp); // Only used in this case for "source" obtained from DeviceInput
				if (e.ColumnIndex == inputDefnAliasColumn.Index)
				{
					// An alias change renames the input definition in the tree list. It then
					// refreshes the displayed text of the router source that this definition
					// points at.
					UpdateTreeListInputDefinitionNames();

					if (!string.IsNullOrEmpty(resource))
					{
						// There is no break after a matching device name, so every device with
						// that name is searched. The inner loop stops at the first source whose
						// name equals resourceProp.
						foreach (TopologyObject device in Tables.switcherRouterDeviceList)
						{
							if(device.Name == resource)
							{
								foreach(ResourceItemIO source in device[resourceDevice]._resourceItemInList)
								{
									if(source.Name == resourceProp)
									{
										UpdateTreeListResourceItemDisplayedText(source);
										break;
									}
								}
							}
						}
					}

				}
				else if ((e.ColumnIndex == inputDefnDeviceColumn.Index) || (e.ColumnIndex == inputDefnDeviceIOColumn.Index))
				{
					// Tree text is refreshed only once both the device and the device-IO cells
					// hold non-empty values. A half-filled row only gets validated.
					if ((inputDefnGridView[inputDefnDeviceColumn.Index, e.RowIndex].Value != null) &&
						(inputDefnGridView[inputDefnDeviceIOColumn.Index, e.RowIndex].Value != null) &&
						(inputDefnGridView[inputDefnDeviceColumn.Index, e.RowIndex].Value.ToString() != "") &&
						(inputDefnGridView[inputDefnDeviceIOColumn.Index, e.RowIndex].Value.ToString() != ""))
					{
						if(e.ColumnIndex == inputDefnDeviceIOColumn.Index)
						{
							// ValidDeviceInput checks the parsed resource against the row's
							// AvailableDeviceIO. When it succeeds, resourceItem holds the value
							// written back into the IO cell, and that write raises this handler
							// again for the same cell.
							if (new IONameCheck().ValidDeviceInput(resource, Tables.inputDefinitionList[e.RowIndex].AvailableDeviceIO, ref resourceItem))
							{
								inputDefnGridView[inputDefnDeviceIOColumn.Index, e.RowIndex].Value = resourceItem;
							}
						}

						// Input item text is refreshed on every switcher/router device, not just
						// the one named in the row.
						foreach(TopologyObject device in Tables.switcherRouterDeviceList)
						{
							UpdateTreeListResourceItemDisplayedText(device, ResourceItemType.INPUT);
						}
					}
				}
				// Runs for every non-header change, whichever column changed.
				InputDefnGridView_PassiveValidation(sender, e.RowIndex);
				SetModifiedSession(true, false); // Sets the modified session flag to true
			}
		}

		private void inputDefnGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// Uses the same passive validation as a value change. e.Cancel is never set, so this
			// never stops the user from leaving the cell.
			InputDefnGridView_PassiveValidation(sender, e.RowIndex);
		}

		private void inputDefnGridView_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Only clicks on the device-IO column of a data row open the picker. Clicks while the
			// cell is already in edit mode are left to the editor.
			if (e.ColumnIndex == inputDefnDeviceIOColumn.Index && e.RowIndex >= 0)
			{
				// The clicked cell is kept in a field shared with other members of the form.
				lastCellClicked = inputDefnGridView[e.ColumnIndex, e.RowIndex];
				if (!lastCellClicked.IsInEditMode)
				{
					// The picker is keyed by a dynamic column name built from the grid prefix, two
					// zeros and the ResourceDevice that IOSpec parses from the row's DeviceInput.
					DisplayIOSelectionForm(inputDefnGridView, Utils.MakeDynamicColumnName(inputDefnGridView.DynamicColumnPrefix, 0, 0, new IOSpec(Tables.inputDefinitionList[e.RowIndex].DeviceInput).ResourceDevice), IOListType.INPUT, true);
				}
			}
		}

		private void tallyAreasListGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == taNameColumn.Index)
			{
				// This grid is bound to either the legacy or the multi-CR tally area list. The
				// DataSource reference decides which tree branch gets renamed.
				if (tallyAreasListGridView.DataSource == Tables.legacyTallyAreaList)
				{
					UpdateTreeListLegacyTallyAreaNames();
				}
				else if (tallyAreasListGridView.DataSource == Tables.multiCRTallyAreaList)
				{
					UpdateTreeListMultiCRTallyAreaNames();
				}
				SetModifiedSession(true, false); // Sets the modified session flag to true
			}
		}

		private void tallyAreasListGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			// Acts only when the grid recorded the deleted row itself.
			if (tallyAreasListGridView.LastRowDeleted != null)
			{
				// This data source is a multi-CR tally area table
				if (tallyAreasListGridView.DataSource == Tables.multiCRTallyAreaList)
				{
					// When a multi-CR tally area is deleted, all tally area references cease to exist
					for (int i = 0; i < 8; i++)
					{
						// Every index from 0 to 7 is cleared, because the deleted area could have
						// been referenced from any of them.
						UpdateTSIRemoveTallyArea(i);
					}
					// Make sure other multi-CR tally areas are updated too
					foreach (TallyArea tallyArea in Tables.multiCRTallyAreaList)
					{
						// The remaining multi-CR areas are then rebuilt, so their TSI entries no
						// longer point at the removed area.
						UpdateTSIMultiTallyAreaEntries(tallyArea);
					}
					UpdateTreeListMultiCRTallyAreaNames();
				}
				else
				{
					UpdateTreeListLegacyTallyAreaNames();
				}
			}
			// Always cleared, so a stale record cannot trigger this logic on a later removal.
			tallyAreasListGridView.ClearLastDeletedRow();
		}

		private void tallyAreaGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			// Decides by the area list grid's data source, rebuilding TSI entries for
			// currentTallyArea when multi-CR areas are shown.
			if (tallyAreasListGridView.DataSource == Tables.multiCRTallyAreaList)
			{
				UpdateTSIMultiTallyAreaEntries(currentTallyArea);
			}
		}

		private void tallyAreaGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			// TSI entries are rebuilt only for multi-CR areas, and only when the grid recorded a
			// deletion. The tree's tally types are refreshed in every case.
			if (Tables.multiCRTallyAreaList.Contains(currentTallyArea) && (tallyAreaGridView.LastRowDeleted != null))
			{
				UpdateTSIMultiTallyAreaEntries(currentTallyArea);
			}
			tallyAreaGridView.ClearLastDeletedRow();
			UpdateTreeListTallyTypesForTallyArea(currentTallyArea);
		}

		private void tallyAreaGridView_ColumnRemoved(object sender, DataGridViewColumnEventArgs e)
		{
			int deletedPGMCount = 0;
			int deletedPSTCount = 0;
			// If the deleted column was a dynamically generated column
			if (e.Column.Index >= tallyAreaGridView.DynamicColumnIndex)
			{
				IList table = (IList)tallyAreaGridView.DataSource;
				if (table != null)
				{
					for (int i = 0; i < table.Count; i++)
					{
						TallyAreaEntry aTallyAreaEntry = (TallyAreaEntry)table[i];
						// If the entry has this dynamiclly generated column's DestinationObject.
						if (e.Column.Index - tallyAreaGridView.DynamicColumnIndex < aTallyAreaEntry._destinationList.Count)
						{
							// Per-type counts are only recorded when the area has exactly two
							// entries, the first taken as PGM and the second as PST. With any
							// other count, no legacy TSI updates are queued below.
							if (table.Count == 2)
							{
								if (i == 0) // First tally type, should be "PGM"
								{
									// Taken before RemoveAt, so it is the list length before the
									// deletion. Three destinations give 3, which becomes the tag
									// "_PGM3".
									deletedPGMCount = aTallyAreaEntry._destinationList.Count;
								}
								else // Second tally type, should be "PST"
								{
									deletedPSTCount = aTallyAreaEntry._destinationList.Count;
								}
							}
							aTallyAreaEntry._destinationList.RemoveAt(e.Column.Index - tallyAreaGridView.DynamicColumnIndex);
						}
					}

					if (Tables.legacyTallyAreaList.Contains(currentTallyArea))
					{
						// Generate a message to update destination nodes (no caution on delete)
						UpdateTreeListTallyDestinations(currentTallyArea, new TallyType("PGM"));
						// Legacy areas always refresh both PGM and PST destination nodes,
						// whichever entry lost a column.
						UpdateTreeListTallyDestinations(currentTallyArea, new TallyType("PST"));

						// Also generate a TSIUpdate message
						if (deletedPGMCount > 0)
						{
							// Removal of the numbered legacy entry is queued before the
							// single-area rebuild for the same tally type.
							UpdateTSIConfiguration(false, new TSIUpdate(new UpdateTSIFunctionDelegate(UpdateTSIRemoveLegacyTallyArea), "_PGM" + deletedPGMCount));
							UpdateTSIConfiguration(false, new TSIUpdate(new UpdateTSIFunctionDelegate(UpdateTSISingleTallyArea), "PGM"));
						}

						if (deletedPSTCount > 0)
						{
							UpdateTSIConfiguration(false, new TSIUpdate(new UpdateTSIFunctionDelegate(UpdateTSIRemoveLegacyTallyArea), "_PST" + deletedPSTCount));
							UpdateTSIConfiguration(false, new TSIUpdate(new UpdateTSIFunctionDelegate(UpdateTSISingleTallyArea), "PST"));
						}
					}
					else if (Tables.multiCRTallyAreaList.Contains(currentTallyArea))
					{
						// Generate a message to update destination nodes (no caution on delete)
						foreach(TallyAreaEntry tallyAreaEntry in currentTallyArea._entryTable)
						{
							// Multi-CR areas can have any set of tally types, so each entry's own
							// type name is refreshed.
							UpdateTreeListTallyDestinations(currentTallyArea, new TallyType(tallyAreaEntry.TallyTypeName));
						}

						UpdateTSIMultiTallyAreaEntries(currentTallyArea);
					}
				}
			}
		}

		public void PopulateSourceTableEntry(Source src, int rowIndex)
		{
			// The source is added to the table before its signals and output controls are created.
			Tables.Add(Tables.sourceList, src);
			CreateSourceSignalsAndOutputControls(src);
		}

		private void portIP1_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter is swallowed and moves focus to the next control in tab order. At most one
			// disabled control is skipped.
			if (e.KeyChar == ((char)13))
			{
				e.Handled = true;
				Control control = this.GetNextControl(((Control)sender), true);
				if (control != null)
				{
					if (!control.Enabled)
					{
						control = this.GetNextControl(control, true);
						if (control != null)
							control.Focus();
					}
					else
						control.Focus();
				}
			}
			// Runs for every key press, Enter included, so moving between fields also marks the
			// device modified.
			SetModifiedDevice();
		}

		private void portIP2_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Same Enter handling as the first IP box, but without skipping a disabled control.
			if (e.KeyChar == ((char)13))
			{
				e.Handled = true;
				Control control = this.GetNextControl(((Control)sender), true);
				if (control != null)
					control.Focus();
			}
			SetModifiedDevice();
		}

		private void portDeviceAddress_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == ((char)13)) // Enter
			{
				e.Handled = true;
				Control control = this.GetNextControl(((Control)sender), true);
				if (control != null)
					control.Focus();
			}
			else if (e.KeyChar != (char)Keys.Back) // Backspace should not be rejected
			{
				// By default, only accept hex values
				if (e.KeyChar < '0' || e.KeyChar > '9') // Not numeral char
				{
					if (e.KeyChar < 'a' || e.KeyChar > 'f') // Not lower case hex char
					{
						if (e.KeyChar < 'A' || e.KeyChar > 'F') // Not upper case hex char
						{
							e.Handled = true; // Then reject it
						}
					}
				}
			}
			// Runs even for rejected keys.
			SetModifiedDevice();
		}
		
		#endregion

		#region Class Help and Utility Function Logic

		private void UnselectAllNodesForAllTreeViews(MultiselectTreeView exceptionTreeView)
		{
			// Clears the selection in every tree except the given one. Passing null clears all of
			// them.
			foreach (MultiselectTreeView tree in treeViewList)
			{
				if (tree != exceptionTreeView)
				{
					tree.UnselectAll();
				}
			}
		}

		private void currentCellToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if ((currentGridView != null) && (currentGridView.CurrentCell != null))
			{
				// Edit mode starts without selecting the cell's whole content.
				currentGridView.BeginEdit(false);

				// The whole form is repainted when the cell belongs to one of the grid's
				// ExpressionColumns.
				if (currentGridView.ExpressionColumns.Contains(currentGridView.CurrentCell.OwningColumn))
				{
					this.Refresh();
				}
			}
		}

		public void SetFocusOnSelectionTab()
		{
			// Off the UI thread, the call re-queues itself with BeginInvoke and returns before
			// focus actually moves.
			if (!this.InvokeRequired)
			{
				areaSelectionTab.Focus();
			}
			else
			{
				this.BeginInvoke(new MethodInvoker(SetFocusOnSelectionTab));
			}
		}

		private void areaSelectionTab_KeyDown(object sender, KeyEventArgs e)
		{
			// Alt plus an arrow key moves focus between the tab strip, the tree of the selected
			// tab and the grid. Handled is set only when a move happens.
			if (e.Modifiers == Keys.Alt)
			{
				int index = areaSelectionTab.SelectedIndex;
				if (e.KeyCode == Keys.Right)
				{
					if (currentGridView != null)
					{
						// The tree at the selected tab's index is the one paired with that tab.
						treeViewList[index].UnselectAll();
						currentGridView.CurrentCell = currentGridView.FirstDisplayedCell;
						currentGridView.Focus();
						e.Handled = true;
					}
				}
				else if (e.KeyCode == Keys.Down)
				{
					treeViewList[index].Focus();
					treeViewList[index].Select();
					for (int i = 0 ; i < areaSelectionTab.TabCount ; i++)
					{
						treeViewList[i].UnselectAll();
					}
					// Needs at least one root node in the tree, since Nodes[0] is selected
					// directly.
					treeViewList[index].SelectNode(treeViewList[index].Nodes[0]);
					e.Handled = true;
				}
				else if (e.KeyCode == Keys.Up)
				{
					treeViewList[index].UnselectAll();
					areaSelectionTab.Select();
					e.Handled = true;
				}
			}
		}

		private void areaSelectionTab_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The GPI input tree update is put off until a tab change, applied once here and then
			// cleared.
			if (GPIInputTreePendingUpdate)
			{
				UpdateTreeListGPIInputUnits();
				GPIInputTreePendingUpdate = false;
			}
			if (tallyTypeIOSpecPendingUpdate)
			{
				tallyTypeIOSpecPendingUpdate = false;
			}
			// Assumes treeViewList holds at least one tree per tab.
			for (int i = 0 ; i < areaSelectionTab.TabCount ; i++)
			{
				treeViewList[i].UnselectAll();
			}
		}

		private void navigateToLeftControlToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (currentGridView != null)
			{
				// Clearing the current cell and the drag range leaves no visible grid selection
				// behind once focus goes to the tabs.
				currentGridView.CurrentCell = null;
				currentGridView.StartDragCell = currentGridView.EndDragCell = null;
			}
			this.SetFocusOnSelectionTab();
		}

		private void navigateToRightControlToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Moves to the grid from either the tab strip or a focused tree. In both cases the
			// grid starts at its first displayed cell.
			if (areaSelectionTab.Focused)
			{
				if (currentGridView != null)
				{
                    int index = areaSelectionTab.SelectedIndex;
                    treeViewList[index].UnselectAll();
                    currentGridView.CurrentCell = currentGridView.FirstDisplayedCell;
                    currentGridView.Focus();
				}
			}
			else if (currentGridView != null)
			{
				for (int i = 0 ; i < areaSelectionTab.TabCount ; i++)
				{
					// Only the first focused tree is cleared.
					if (treeViewList[i].Focused)
					{
						treeViewList[i].UnselectAll();
						break;
					}
				}
				currentGridView.CurrentCell = currentGridView.FirstDisplayedCell;
				currentGridView.Focus();
			}
		}

		private void navigateToUpperControlToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Acts only when one of the trees has focus.
			for (int i = 0 ; i < areaSelectionTab.TabCount ; i++)
			{
				if (treeViewList[i].Focused)
				{
					treeViewList[i].UnselectAll();
					this.SetFocusOnSelectionTab();
					break;
				}
			}
		}

		private void navigateToLowerControlToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Acts only from the tab strip, doing the same steps as Alt+Down.
			if (areaSelectionTab.Focused)
			{
				int index = areaSelectionTab.SelectedIndex;
                treeViewList[index].Focus();
                treeViewList[index].Select();
                for (int i = 0 ; i < areaSelectionTab.TabCount ; i++)
				{
					treeViewList[i].UnselectAll();
				}
                treeViewList[index].SelectNode(treeViewList[index].Nodes[0]);
            }
		}

		private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			frmSessionProperties properties = new frmSessionProperties();
			// Shown modally, so the handler waits until the dialog closes.
			properties.ShowDialog();
		}

		private void overridePort1Box_CheckedChanged(object sender, EventArgs e)
		{
			portPortNum1.Enabled = overridePort1Box.Checked;
			// Color.Empty restores the default background. The Control system color makes the
			// disabled box look greyed out.
			portPortNum1.BackColor = overridePort1Box.Checked ? Color.Empty : Color.FromKnownColor(KnownColor.Control);
			// Port validity depends on the override, so the current device row is checked again
			// when there is one.
			if (portDeviceGridView.CurrentRow != null) { portDeviceGridView_PassiveValidation(portDeviceGridView, portDeviceGridView.CurrentRow.Index); }
		}

		private void overridePort2Box_CheckedChanged(object sender, EventArgs e)
		{
			portPortNum2.Enabled = overridePort2Box.Checked;
			portPortNum2.BackColor = overridePort2Box.Checked ? Color.Empty : Color.FromKnownColor(KnownColor.Control);
			if (portDeviceGridView.CurrentRow != null) { portDeviceGridView_PassiveValidation(portDeviceGridView, portDeviceGridView.CurrentRow.Index); }
		}

		private void overrideCommBox_CheckedChanged(object sender, EventArgs e)
		{
			// The four serial settings are enabled together. Unlike the port overrides, no
			// validation runs here.
			portBaud.Enabled = overrideCommBox.Checked;
			portDataBits.Enabled = overrideCommBox.Checked;
			portStopBits.Enabled = overrideCommBox.Checked;
			portParity.Enabled = overrideCommBox.Checked;
		}

		private void SetModifiedDevice()
		{
			// Port-panel changes use this wrapper, which passes true as the second argument. Grid
			// handlers in this file pass false.
			SetModifiedSession(true, true);
		}

		private void portDataBits_SelectionChangeCommitted(object sender, EventArgs e)
		{
			SetModifiedDevice();
		}

		private void portBaud_SelectionChangeCommitted(object sender, EventArgs e)
		{
			SetModifiedDevice();
		}
		
		private void portParity_SelectionChangeCommitted(object sender, EventArgs e)
		{
			SetModifiedDevice();
		}
		
		private void portStopBits_SelectionChangeCommitted(object sender, EventArgs e)
		{
			SetModifiedDevice();
		}

		private void portPrimaryCOM_SelectionChangeCommitted(object sender, EventArgs e)
		{
			portDeviceGridView.Focus();

			// Focus moves to the grid before the cell-change logic and validation run. The grid
			// must have a current row.
			portDeviceConfigPanel_PrimaryCOM_CellChangeLogic();
			portDeviceGridView_PassiveValidation(portDeviceGridView, portDeviceGridView.CurrentRow.Index);
			SetModifiedDevice();
		}

		private void portPrimaryCOM_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				// Clears the selection. A change made in code does not raise
				// SelectionChangeCommitted, so the cell-change logic and the modified flag are not
				// run for it.
				portPrimaryCOM.SelectedIndex = -1;
			}
		}

		private void portSecondaryCOM_SelectionChangeCommitted(object sender, EventArgs e)
		{
			portDeviceGridView.Focus();

			portDeviceConfigPanel_SecondaryCOM_CellChangeLogic();
			portDeviceGridView_PassiveValidation(portDeviceGridView, portDeviceGridView.CurrentRow.Index);
			SetModifiedDevice();
		}

		private void portSecondaryCOM_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				portSecondaryCOM.SelectedIndex = -1;
			}
		}

		private void overrideCommBox_MouseClick(object sender, MouseEventArgs e)
		{
			// These MouseClick handlers only mark the device modified. Enabling and disabling is
			// handled in the CheckedChanged handlers.
			SetModifiedDevice();
		}

		private void overridePort1Box_MouseClick(object sender, MouseEventArgs e)
		{
			SetModifiedDevice();
		}

		private void overridePort2Box_MouseClick(object sender, MouseEventArgs e)
		{
			SetModifiedDevice();
		}

		private void shortNameSourceCheckBox_MouseClick(object sender, MouseEventArgs e)
		{
			SetModifiedDevice();
		}

		private void longNameSourceCheckBox_MouseClick(object sender, MouseEventArgs e)
		{
			SetModifiedDevice();
		}

		private void routerCreateAllInputsCheckBox_MouseClick(object sender, MouseEventArgs e)
		{
			// MouseClick fires after the box has already toggled, so a No answer flips Checked
			// back. The device is marked modified either way.
			if (MessageBox.Show("This option changes the router interface behaviour.\nAre you sure you want to change this option?", "Change Option", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				((CheckBox)sender).Checked = !((CheckBox)sender).Checked;
			}
			SetModifiedDevice();
		}

		private void routerCreateAllOutputsCheckBox_MouseClick(object sender, MouseEventArgs e)
		{
			if (MessageBox.Show("This option changes the router interface behaviour.\nAre you sure you want to change this option?", "Change Option", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				((CheckBox)sender).Checked = !((CheckBox)sender).Checked;
			}
			SetModifiedDevice();
		}

		private void routerNonVolatileXptCheckBox_MouseClick(object sender, MouseEventArgs e)
		{
			SetModifiedDevice();
		}

		private void reentryCheckBox_MouseClick(object sender, MouseEventArgs e)
		{
			// The current row's data item is taken to be a PortDevice.
			PortDevice portDevice = (PortDevice)((IList)portDeviceGridView.DataSource)[portDeviceGridView.CurrentRow.Index];
			portDevice.ModifiedDefaultReEntries = true;
			// The default re-entry list update is queued with no argument.
			UpdateTSIConfiguration(false, new TSIUpdate(new UpdateTSIFunctionDelegate(UpdateTSIDefaultReEntryList), null));
			SetModifiedDevice();
		}

		// Function to remove this object from any control expression defiinitions it might be referenced in: Called from DynamicTableGridView
		private void RemoveObjectFromMonitorControlParametersCore(IList table, object objectReference)
		{
			Hashtable parameters;
			bool remove;
			List<string> list = new List<string>();

			for (int i=0 ; i < table.Count ; i++)
			{
				object monitorControl = table[i];

				// Each item in the table must implement IMonitorControl here and IRawExpression
				// below.
				parameters = ((IMonitorControl)monitorControl).GetMonitorControl().GetExpressionLevelParameters().GetParameterHashTable();

				IDictionaryEnumerator enumerator = parameters.GetEnumerator();
				while (enumerator.MoveNext())
				{
					InputParameter parameter = (InputParameter)enumerator.Value;
					remove = false;

					// Determine if this particular parameter is a reference to the to-be-removed object
					if ( parameter != null && parameter.objectReference != null)
					{
                        // GPI specs match through their GPIPortDevice, so removing a port device
                        // drops every GPI parameter on it. The else-if chain means a GPI spec
                        // whose port device differs is kept, even if the spec itself is the object
                        // being removed.
                        if (parameter.objectReference is GPISpec)
                        {
                            if (((GPISpec)parameter.objectReference).GPIPortDevice == objectReference)
							{
								remove = true;
							}
						}
                        else if (parameter.objectReference is GPIGroupSpec)
						{
							if (((GPIGroupSpec)parameter.objectReference).GPIPortDevice == objectReference)
							{
								remove = true;
							}
						}
                        else if (parameter.objectReference == objectReference)
						{
							remove = true;
						}
					}

					// Save that parameter to be deleted in a list, can't delete while iterating through this list with for each.
					if (remove)
					{
						list.Add((string)enumerator.Key);
					}
				}

				// Keys are removed only after enumeration has finished. The raw expression text is
				// rebuilt only for items that actually lost a parameter, and the key list is reset
				// for the next item.
				if (list.Count > 0)
				{
					for (int j=0 ; j<list.Count ; j++)
					{
						parameters.Remove(list[j]);
					}
					((IRawExpression)monitorControl).UpdateRawExpression();
					list.Clear();
				}
			}
		}

        public void RemoveControlExpressionStyle(ControlExpression ce)
        {
            // The expression's concrete type decides which tables of controls can use it. Any type
            // not listed here is looked for in the destination list.
            if (ce is UMDControlExpression)
            {
                RemoveControlExpressionStyleCore(Tables.umdDeviceList, ce);
            }
            else if (ce is GPIOutputControlExpression)
            {
                foreach (GPIOutputUnit gpiOutputUnit in Tables.gpiOutList)
                {
                    RemoveControlExpressionStyleCore(gpiOutputUnit.GPIOutput, ce);
                }
            }
            else if (ce is LEDControlExpression)
            {
                foreach (CPanel panel in Tables.controlPanelList)
                {
                    RemoveControlExpressionStyleCore(panel.PanelLEDs, ce);
                }
            }
            else
            {
                RemoveControlExpressionStyleCore(Tables.destList, ce);
            }
        }

        // Function to remove this style from any monitor control instances that use it: Called from StyleListEditor
        private void RemoveControlExpressionStyleCore(IList table, ControlExpression ce)
        {
            for (int i = 0; i < table.Count; i++)
            {
                // Matching is by reference. Tally-map output styles restore the control's own
                // parameters, while every other style just clears the style name.
                if (((IMonitorControl)(table[i])).GetControlExpression() == ce)
                {
                    if (ce.GetStyleType() == ExpressionStyleType.TALLY_MAP_OUTPUT)
                    {
                        ((IMonitorControl)(table[i])).RestoreStyleParameters();
                    }
                    else
                    {
                        ((IMonitorControl)(table[i])).ControlStyleName = null;
                    }
                }
            }
        }

		// Function to remove a specific object from all control expression parameter definitions.
		// This is useful when deleting items that are used in expressions: ie. sources and devices.
		public void RemoveObjectFromMonitorControlParameters(object objectReference)
		{
            // Covers UMD devices, destinations, every GPI output unit, every panel's LEDs and
            // every tally map's inputs.
            RemoveObjectFromMonitorControlParametersCore(Tables.umdDeviceList, objectReference);
            RemoveObjectFromMonitorControlParametersCore(Tables.destList, objectReference);

			foreach (GPIOutputUnit gpiOutputUnit in Tables.gpiOutList)
			{
				RemoveObjectFromMonitorControlParametersCore(gpiOutputUnit.GPIOutput, objectReference);
			}

            foreach (CPanel panel in Tables.controlPanelList)
            {
				RemoveObjectFromMonitorControlParametersCore(panel.PanelLEDs, objectReference);
			}

            foreach (TallyMap tallyMap in Tables.tallyMapList)
            {
                RemoveObjectFromMonitorControlParametersCore(tallyMap.GetTallyMapInputs(), objectReference);
            }
        }
		#endregion

		#region Class Monitor Wall, RCP Layout Control Related Functions

		private void directSendToUMDToolStripMenuItem_Click(object sender, EventArgs e)
		{
			frmUMDDirectControl directControlForm = new frmUMDDirectControl();
			directControlForm.ShowDialog();
		}

		private void monitorWallGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			// Acts only for a row that the grid recorded as deleted. The layout's placed and
			// selected objects are emptied before the record is cleared.
			if (monitorWallGridView.LastRowDeleted != null)
			{
				LayoutTable layoutTable = (LayoutTable)monitorWallGridView.LastRowDeleted;

				layoutTable.Layout.GridObjects.Clear();
				layoutTable.Layout.SelectedObjects.Clear();
				
				monitorWallGridView.ClearLastDeletedRow();
			}
		}

        #endregion
        #region Class Table Help and Refresh Logic

        private void tableHelpButton_Click(object sender, EventArgs e)
		{
			TableType tableType;
			// Layout tabs are checked first, each needing both its tab to be selected and a loaded
			// LayoutSource. Otherwise the table type comes from the grid's data source. If nothing
			// matches, no help is shown.
			if ((monitorWallControl.LayoutSource != null) && (resourceTableTab.SelectedIndex == 16))
			{
				tableType = TableType.MONITOR_WALL_LAYOUT;
				ShowHelp(tableType);
			}
			else if ((rcpLayoutControl.LayoutSource != null) && (resourceTableTab.SelectedIndex == RCP_LAYOUT_TAB))
			{
				tableType = TableType.RCP_PANEL_LAYOUT;
				ShowHelp(tableType);
			}
			else if ((tallyMapControl.LayoutSource != null) && (resourceTableTab.SelectedIndex == TALLY_MAP_LAYOUT_TAB))
			{
				tableType = TableType.TALLY_MAPS_LAYOUT;
				ShowHelp(tableType);
			}
			else if (currentGridView != null)
			{
				tableType = GetCurrentTableType((IList)currentGridView.DataSource);
				ShowHelp(tableType);
			}
		}

		private void ShowHelp(TableType tableType)
		{
			// The first topic entry with a matching table type opens the help file at
			// InstallFolder plus the file name. With no match, nothing opens.
			if (tableType != TableType.NONE)
			{
				foreach (HelpTopicItem item in helpTopicItems)
				{
					if (item.tableType == tableType)
					{
						Help.ShowHelp(mainFormControl, Config.InstallFolder + '\\' + Config.HelpfileName, HelpNavigator.Topic, item.helpTopic);
						break;
					}
				}
			}
		}

		#endregion

		private string TitleText
		{
			get { return (_titleText); }
			// The panel is invalidated so that its Paint handler draws the new title.
			set
			{
				_titleText = value;
				this.titlePanel.Invalidate();
			}
		}

		private void titlePanel_Paint(object sender, PaintEventArgs e)
		{
			// The clip rectangle is filled with light gray, then a 30-pixel vertical gradient band
			// is drawn across the clip's horizontal span at the top. The title is drawn at offset
			// (10, 5).
			if (!e.ClipRectangle.IsEmpty)
			{
				e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

				Rectangle rect = new Rectangle(e.ClipRectangle.X, 0, e.ClipRectangle.Width, 30);
				SolidBrush solidbrush = new SolidBrush(Color.LightGray);
				LinearGradientBrush linearGradientBrush = new LinearGradientBrush(rect, Color.GhostWhite, Color.Gainsboro, LinearGradientMode.Vertical);

				e.Graphics.FillRectangle(solidbrush, e.ClipRectangle);
				e.Graphics.FillRectangle(linearGradientBrush, rect);
				
                if (!string.IsNullOrEmpty(TitleText))
				{
					// The font and brush are created and disposed on every paint.
					Font sftbndFont = new Font("Segoe UI", 20, FontStyle.Regular);
					SolidBrush brush = new SolidBrush(Color.Black);
					e.Graphics.DrawString(TitleText, sftbndFont, brush, 10, 5);
					brush.Dispose();
					sftbndFont.Dispose();
				}

				linearGradientBrush.Dispose();
				solidbrush.Dispose();
			}
		}

		private void tableControlPanel_Paint(object sender, PaintEventArgs e)
		{
			if (!e.ClipRectangle.IsEmpty)
			{
				// The same pattern on a silver background, with a 3-pixel gradient line along the
				// top edge.
				Rectangle rect = new Rectangle(e.ClipRectangle.X, 0, e.ClipRectangle.Width, 3);
				LinearGradientBrush linearGradientBrush = new LinearGradientBrush(rect, Color.Gray, Color.Silver, LinearGradientMode.Vertical);
				SolidBrush solidbrush = new SolidBrush(Color.Silver);

				e.Graphics.FillRectangle(solidbrush, e.ClipRectangle);
				e.Graphics.FillRectangle(linearGradientBrush, rect);

				solidbrush.Dispose();
				linearGradientBrush.Dispose();
			}
		}

		private void helpMenuItem_Click(object sender, EventArgs e)
		{
			// Opens the help file without a topic.
			Help.ShowHelp(mainFormControl, Config.InstallFolder + '\\' + Config.HelpfileName);
		}

		private void tableHelpButton_MouseEnter(object sender, EventArgs e)
		{
			// Existing tips are removed before the tip is set, each time the pointer enters the
			// button.
			buttonToolTip.RemoveAll();
			buttonToolTip.SetToolTip(tableHelpButton, "Help About Current Page");
		}

		private void SetCurrentSessionTSIIP(string tsiName, string replacedIP)
		{
			// Only the first system with a matching name gets the new IP. If no name matches,
			// nothing changes.
			foreach (TSISystem aTSISystemRecord in TSISystemList.tsiSystemList)
			{
				if (aTSISystemRecord.Name == tsiName)
				{
					aTSISystemRecord.IPAddress = replacedIP;
					break;
				}
			}
		}

        private void splitContainerConsole_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Moving the splitter reuses the form's resize logic so the layout is recalculated.
            this.frmTallySystem_Resize(sender, e);
        }
    }
}
