/*
 * Implements the form's handlers for three areas: tree-node drops onto the input-definition and
 * GPI input grids, edits to GPI and macro rows that refresh the tree views and mark the session
 * modified, and mouse work on the RCP layout wall (selecting, rubber-band selection, dragging
 * buttons between slots, reordering a group, and scrolling LCP groups). The layout-wall handlers
 * share state kept on the CPLayoutControl. MouseDown sets the Move* source and target properties
 * and InDraggingButtonsMode. MouseMove updates the target and the form-level virtualMouseLocation,
 * Paint draws the dragged buttons at MoveMouseLocation, and MouseUp commits the move and clears
 * the drag flags. BringIntoFocus and ShowMessageBox let other threads drive the form through
 * Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using Renci.SshNet;
using Newtonsoft.Json;
using StackExchange.Redis;
using System.Linq;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
		/// <summary>
		/// Handles a drop of tree nodes on the input-definition grid. A device or device-IO cell
		/// accepts only nodes whose source is "ResourceItemIn". Nothing happens when the drop
		/// misses a cell or BuildDragDropRequest returns null.
		/// </summary>
		private void inputDefnGridView_DragDrop( object sender, DragEventArgs e )
		{
			// Control.MousePosition is in screen coordinates, so it is converted to grid client
			// coordinates before the hit test.
			Point p = ((DataGridView)sender).PointToClient(Control.MousePosition);
			DataGridView.HitTestInfo ht = ((DataGridView)sender).HitTest(p.X, p.Y);
			// Only the first format the data object reports is used, and its payload is cast to a
			// list of tree nodes.
			string[]  dataPresent= e.Data.GetFormats();
			if(ht.Type  == DataGridViewHitTestType.Cell && e.Data.GetDataPresent(dataPresent[0], false ) == true)
			{
				List<TreeNode>  selectedNodes = (List<TreeNode>)e.Data.GetData(dataPresent[0]);
				DragDropObject package = BuildDragDropRequest(selectedNodes);
				if(package != null)		// Must return software objects, otherwise cancel assignment
				{
					if(inputDefnGridView[ht.ColumnIndex, ht.RowIndex].ReadOnly == false)
					{
						// A drop on any other writable column assigns nothing, but the row still
						// goes through passive validation below.
						if(ht.ColumnIndex == inputDefnDeviceColumn.Index || ht.ColumnIndex ==  inputDefnDeviceIOColumn.Index)
						{
							if(ValidateDraggedNodeSource(selectedNodes, new string[] { "ResourceItemIn"} ) == true )
							{
								DragDrop_IOSpecToInputDefn(ht.RowIndex, e);
							}
							else
							{
								MessageBox.Show("Unable to perform drag and drop operation.  Node(s) are not compatible with the column type",
									"Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
							}
						}
						// Runs after every drop on a writable cell, whether or not the drop
						// assigned anything.
						InputDefnGridView_PassiveValidation(sender, ht.RowIndex);
						return;
					}
					else
					{
						MessageBox.Show("Cannot assign/drop object(s) into a row that is read-only", "Cannot Assign/Drop Object(s)", MessageBoxButtons.OK, MessageBoxIcon.Warning );
					}
				}
			}
		}

		/// <summary>
		/// Sets the drag effect while the cursor moves over the grid. Only the device and device-IO
		/// columns can accept a drop, and DoDragAcceptance decides the effect from the
		/// "ResourceItemIn" source type. Every other spot gets None.
		/// </summary>
		private void inputDefnGridView_DragOver( object sender, DragEventArgs e )
		{
			// The event's X and Y are screen coordinates, so they are converted before the hit
			// test.
			Point virtualMouseLocation = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
			DataGridView.HitTestInfo ht = ((DataGridView)sender).HitTest(virtualMouseLocation.X, virtualMouseLocation.Y);
			if( ht.Type == DataGridViewHitTestType.Cell )
			{
				if(ht.ColumnIndex == inputDefnDeviceColumn.Index || ht.ColumnIndex ==  inputDefnDeviceIOColumn.Index)
				{
					DoDragAcceptance( ref e, new string[] { "ResourceItemIn" } );
				}
				else
				{
					e.Effect = DragDropEffects.None;				
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Can be called from any thread. Off the UI thread it calls itself again through Invoke,
		/// so Activate always runs on the thread that owns the form.
		/// </summary>
		public void BringIntoFocus()
		{
			if(!InvokeRequired)
			{
				Activate();			
			}
			else
			{
				Invoke(new MethodInvoker(BringIntoFocus));
			}
		}

		/// <summary>
		/// Shows a message box on the UI thread and returns the user's choice. From another thread
		/// the call is sent through Invoke, and the boxed result is cast back to DialogResult.
		/// </summary>
		public DialogResult ShowMessageBox(String msg, String caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			DialogResult retVal = DialogResult.None;
			if( !InvokeRequired )
			{
				retVal = MessageBox.Show(msg, caption, buttons, icon );
			}
			else
			{
				retVal = (DialogResult)Invoke(new ShowMessageBoxDelegate(ShowMessageBox), new Object[] {msg, caption, buttons, icon});
			}
			return retVal;
		}

		/// <summary>
		/// When a GPI row's number, alias or colour changes, this recomputes the row's address from
		/// the current parallel interface device, refreshes that device's tree node, pushes the
		/// status to LocateAndSetAllGPIInputStatus, revalidates the row and marks the session
		/// modified.
		/// </summary>
		private void GPIInputDefinitionGridView_CellValueChanged( object sender, DataGridViewCellEventArgs e )
		{
			// Negative indexes mean header cells, which carry no row data.
			if( e.RowIndex >= 0 && e.ColumnIndex >= 0)
			{
				if(e.ColumnIndex == gpiInputNumberColumn.Index || e.ColumnIndex == gpiInputAliasColumn.Index || e.ColumnIndex == gpiInputColorSelectColumn.Index )
				{
					object origNumber;

					// Holds the number cell's value so the check below can tell whether the row
					// has a numeric number.
					origNumber = GPIInputDefinitionGridView[gpiInputNumberColumn.Index, e.RowIndex].Value;
					// The address counts from the device base, with number 1 at the base itself.
					// For example, device address "100" and number "3" give 100 + 3 - 1 = 102,
					// stored as "102". Nothing is recomputed unless both values are numeric.
					if(e.ColumnIndex == gpiInputNumberColumn.Index && Utils.IsNumeric(currentParallelInterfaceDevice.Address) && Utils.IsNumeric((string)GPIInputDefinitionGridView[gpiInputNumberColumn.Index, e.RowIndex].Value) )
					{
						((GPIInputDefinition)((IList)GPIInputDefinitionGridView.DataSource)[e.RowIndex]).Address =
							(Convert.ToInt32(currentParallelInterfaceDevice.Address)  + Convert.ToInt32(GPIInputDefinitionGridView[gpiInputNumberColumn.Index, e.RowIndex].Value) -1).ToString();
					}
					// The refresh runs for a colour edit, or whenever the row's number is numeric.
					// An alias edit alone on a row without a numeric number changes nothing else.
					if(e.ColumnIndex == gpiInputAddressColumn.Index || (origNumber != null && Utils.IsNumeric(origNumber.ToString())) || e.ColumnIndex == gpiInputColorSelectColumn.Index)
					{
						// Only child nodes of "GPIInNode" whose text equals the current device's
						// name are refreshed.
						foreach(TreeNode tn in GPIInputTree.Nodes["GPIInNode"].Nodes){
							if(tn.Text == currentParallelInterfaceDevice.Name){
								UpdateTreeListGPIInputValues(tn);
								int val;
								// TryParse leaves val at 0 if the address text is not an integer.
								Int32.TryParse(GPIInputDefinitionGridView[gpiInputAddressColumn.Index, e.RowIndex].Value.ToString(), out val);
								string colorval = (string)GPIInputDefinitionGridView[gpiInputColorSelectColumn.Index, e.RowIndex].Value;
								LocateAndSetAllGPIInputStatus(currentParallelInterfaceDevice,val,colorval);
							}
						}
						// Invalidate repaints the grid so cells drawn from the updated address and
						// colour show the new state.
						GPIInputDefinitionGridView.Invalidate();
						GPIInputDefnGridView_PassiveValidation(sender, e.RowIndex);
						SetModifiedSession(true, false );
					}
				}
			}
		}

		/// <summary>
		/// Accepts a drag only over the alias and number columns, and only for "GPIInput" sources,
		/// as judged by DoDragAcceptance. Everywhere else the effect is None.
		/// </summary>
		private void GPIInputDefinitionGridView_DragOver( object sender, DragEventArgs e )
		{
			Point virtualMouseLocation = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
			DataGridView.HitTestInfo ht = ((DataGridView)sender).HitTest(virtualMouseLocation.X, virtualMouseLocation.Y);
			if( ht.Type == DataGridViewHitTestType.Cell )
			{
				if(ht.ColumnIndex == gpiInputAliasColumn.Index || ht.ColumnIndex == gpiInputNumberColumn.Index)
				{
					DoDragAcceptance( ref e, new string[] { "GPIInput"} );
				}
				else
				{
					e.Effect = DragDropEffects.None;				
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Adds one GPI input row for each dragged GPI_INPUTS reference whose physical address
		/// falls within the current device's address range. Inputs outside the range are skipped
		/// and reported together in one warning after the loop.
		/// </summary>
		private void GPIInputDefinitionGridView_DragDrop( object sender, DragEventArgs e )
		{
			Point p = ((DataGridView)sender).PointToClient(Control.MousePosition);
			DataGridView.HitTestInfo ht = ((DataGridView)sender).HitTest(p.X, p.Y);
			string[]  dataPresent= e.Data.GetFormats();
			// The grid's data source is cast to the bound list, so new rows are appended to it
			// directly through Tables.Add.
			BindingList<GPIInputDefinition> GPIInputList = (BindingList<GPIInputDefinition>)GPIInputDefinitionGridView.DataSource;
			if(ht.Type  == DataGridViewHitTestType.Cell && e.Data.GetDataPresent(dataPresent[0], false ) == true)
			{
				List<TreeNode>  selectedNodes = (List<TreeNode>)e.Data.GetData(dataPresent[0]);
				DragDropObject package = BuildDragDropRequest(selectedNodes);
				if(package != null)		// Must return software objects, otherwise cancel assignment
				{
					if(GPIInputDefinitionGridView[ht.ColumnIndex, ht.RowIndex].ReadOnly == false)
					{
						if(ht.ColumnIndex == gpiInputAliasColumn.Index || ht.ColumnIndex ==  gpiInputNumberColumn.Index)
						{
							if(ValidateDraggedNodeSource(selectedNodes, new string[] { "GPIInput"} ) == true )
							{
								bool notAdded = false;
								foreach( TargetReferenceObject t in package.Reference )
								{
									if(t.type == DragDropObjectType.GPI_INPUTS)
									{
										// Only the first input of each GPI group is used for the
										// range check and for the row's values.
										GPIGroupSpec gpi = (GPIGroupSpec)t.reference;
										// Both range bounds are inclusive.
										if (gpi.Input[0].PhysicalAddress >= currentParallelInterfaceDevice.MinAddressRange
											&& gpi.Input[0].PhysicalAddress <= currentParallelInterfaceDevice.MaxAddressRange)
										{
											GPIInputDefinition gpiInputDefinition = new GPIInputDefinition();
											// The name is the grid's prefix plus the next row
											// number. For example, with 4 rows the name is prefix
											// + "5". While that key is taken, "_5" is appended
											// again, giving prefix "5_5", then "5_5_5", until the
											// key is unique.
											gpiInputDefinition.Name = GPIInputDefinitionGridView.PrefixKey + (GPIInputList.Count + 1);
											while(GPIInputDefinitionGridView.primaryKeyHashTable.ContainsKey(gpiInputDefinition.Name))
											{
												gpiInputDefinition.Name += "_" + (GPIInputList.Count + 1);
											}
											// This is the inverse of the address rule in
											// CellValueChanged. For example, physical address 102
											// on a device at "100" gives number 102 - 100 + 1 = 3.
											gpiInputDefinition.Value = (gpi.Input[0].PhysicalAddress  - Convert.ToInt32(currentParallelInterfaceDevice.Address) + 1 ).ToString();
											gpiInputDefinition.Address = gpi.Input[0].PhysicalAddress.ToString();
											// Adding through Tables.Add with the primary-key table
											// keeps the key table and the list in step, which the
											// name loop above relies on.
											Tables.Add(GPIInputList, GPIInputDefinitionGridView.primaryKeyHashTable, null, gpiInputDefinition);
											// The new row is the last one, so validation targets
											// Count - 1.
											GPIInputDefnGridView_PassiveValidation(sender, GPIInputList.Count - 1 );
											SetModifiedSession(true, false );
										}
										else
										{
											notAdded = true;
										}
									}
								}
								// Refreshes only the first tree node matching the device name,
								// even when no row was added.
								foreach(TreeNode tn in GPIInputTree.Nodes["GPIInNode"].Nodes){
									if(tn.Text == currentParallelInterfaceDevice.Name){
										UpdateTreeListGPIInputValues(tn);
										
										break;
									}
								}
								if(notAdded == true)
								{
									MessageBox.Show("One or more GPI inputs could not be added to the table because their physical addresses do not exist within parallel interface device '"
										+ currentParallelInterfaceDevice.Name + "'",
										"Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
								}
							}
							else
							{
								MessageBox.Show("Unable to perform drag and drop operation.  Node(s) are not compatible with the column type",
									"Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
							}
						}
					}
					else
					{
						MessageBox.Show("Cannot assign/drop object(s) into a row that is read-only", "Cannot Assign/Drop Object(s)", MessageBoxButtons.OK, MessageBoxIcon.Warning );
					}
				}
			}
		}

		/// <summary>
		/// Keeps the current device's tree node in step after rows are deleted. It does nothing
		/// while no parallel interface device is selected.
		/// </summary>
		private void GPIInputDefinitionGridView_RowsRemoved(object sender, System.Windows.Forms.DataGridViewRowsRemovedEventArgs e)
		{
			if(this.currentParallelInterfaceDevice != null){
				foreach(TreeNode tn in GPIInputTree.Nodes["GPIInNode"].Nodes){
					if(tn.Text == currentParallelInterfaceDevice.Name){
						UpdateTreeListGPIInputValues(tn);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Reruns passive validation on the row each time a cell in it is validated.
		/// </summary>
		private void GPIInputDefinitionGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			GPIInputDefnGridView_PassiveValidation(sender, e.RowIndex );
		}

		/// <summary>
		/// Stops an LCP group scroll when the left button is pressed over a button assigned to an
		/// LCP group. It reads the form-level virtualMouseLocation last stored by
		/// RCPLayoutWall_MouseMove, not the event's position.
		/// </summary>
		private void CancelLcpGroupScroll(Object sender, MouseEventArgs e)
		{
			if( e.Button != MouseButtons.Left )
				return;

			_PanelObject panel;
			panel = ((CPLayoutControl)sender).GetPanelObject( virtualMouseLocation );
			if( panel == null )
				return;

			LayoutGrid source = ((CPLayoutControl)sender).LayoutSource;
			_PanelObject locateObject;
			locateObject = panel;
			_ButtonOverlay button;

			// The search only looks inside the panel found under the mouse.
			button = locateObject.GetButtonOverlay( virtualMouseLocation );
			if( button != null && _PanelObject.IsLcpObject( locateObject ) )
			{
				if(button.PButton != null && button.PButton.AssignedLcpGroup != null )
				{
					Trace.TraceEvent4("lcp scroll stopped on a click ");
					((LCPProfileObject)panel).ButtonScroll.ScrollLcpGroupStop();
				}
			}
		}

		/// <summary>
		/// Starts the layout-wall interactions on a left click. In normal mode a click can select,
		/// toggle (Ctrl), range-select (Shift), start a rubber-band over empty slots, or begin
		/// dragging buttons. In reorder mode, clicking a button of ReOrderGroup toggles it in or
		/// out of the group's pending order.
		/// </summary>
		private	void RCPLayoutWall_MouseDown(Object sender, MouseEventArgs e)
		{
			Point virtualMouseLocation = ((CPLayoutControl)sender).GetVirtualMouseLocation(e);
			bool selectPanel = false;
			_PanelObject x = null;
			LayoutGrid layoutObject = ((CPLayoutControl)sender).LayoutSource;

			// Any scroll in progress is stopped before the click is interpreted.
			CancelLcpGroupScroll(sender, e);

			if(((CPLayoutControl)sender).ReOrderGroupFlag == false)
			{
				if (e.Button == MouseButtons.Left)
				{
					x =((CPLayoutControl)sender).GetPanelObject(virtualMouseLocation );
					if(x != null && ((CPLayoutControl)sender).SelectedSubComponent == true)
					{
						selectPanel = true;
						// Without Ctrl, button selections on every other panel are cleared, so a
						// plain click selects within one panel only.
						if((ModifierKeys & Keys.Control) != Keys.Control )
						{
							foreach(LayoutObject o in layoutObject.GridObjects )
							{
								if(o is _PanelObject && o != x)
								{
									((_PanelObject)o).UnselectButtons();
								}
							}
						}

						_PanelObject activePanel = x;
						_PanelObject selectObject = activePanel;

						_ButtonOverlay selectButton = selectObject.GetButtonOverlay(virtualMouseLocation );
						if(selectButton != null)
						{
							// Buttons on LCP panels never start a drag-move or a rubber band.
							// Clicking a button of the group that is already scrolling sends a
							// scroll click.
							if(_PanelObject.IsLcpObject( activePanel ) == true )
							{
								if( selectButton.PButton != null && selectButton.PButton.AssignedLcpGroup != null )
								{
									_PanelObject.LCPGroup group = ((LCPProfileObject)activePanel).LcpGroupScrolling;
									
									if( group != null && group == selectButton.PButton.AssignedLcpGroup )
										((LCPProfileObject)activePanel).ButtonScroll.ScrollLcpGroupClick();
								}
							}
							else if(selectButton.PButton == null)
							{
								if((ModifierKeys & Keys.Control) != Keys.Control && (ModifierKeys & Keys.Shift) != Keys.Shift)
								{
									activePanel.DragSelectSubComponents = true;
									activePanel.StartDragSelectSubComponentPos = activePanel.EndDragSelectSubComponentPos = virtualMouseLocation;
								}
							}
							else
							{
								((CPLayoutControl)sender).MoveButtonsFromOverlay = ((CPLayoutControl)sender).MoveButtonsToOverlay = selectButton;
								((CPLayoutControl)sender).MoveButtonsFromPanel = ((CPLayoutControl)sender).MoveButtonsToPanel = activePanel;
								((CPLayoutControl)sender).MoveMouseLocation = virtualMouseLocation;
								activePanel.MoveMouseOffset = new Point(virtualMouseLocation.X - selectButton.Boundary.X, virtualMouseLocation.Y - selectButton.Boundary.Y);
								activePanel.DragMoveSubComponents = true;
								((CPLayoutControl)sender).InDraggingButtonsMode = true;
							}	
							// If the clicked slot is empty or not yet selected, a plain click
							// clears the panel's selection first. Clicking an already selected
							// button keeps the whole selection, so it can be dragged as one set.
							if(activePanel.SelectedCount > 0)
							{
								if(selectButton.PButton == null || selectButton.PButton.PButtonOverlay.Selected == false)
								{
									if((ModifierKeys & Keys.Control) != Keys.Control && (ModifierKeys & Keys.Shift) != Keys.Shift)
									{
										x.UnselectButtons();
									}
								}
							}
							if((ModifierKeys & Keys.Control) == Keys.Control)
							{
								activePanel.FlipSelectionOnButton(virtualMouseLocation);
							}
							else if((ModifierKeys & Keys.Shift) == Keys.Shift)
							{
								// For a Shift range, take the lowest selected index and the
								// clicked index, swap them if needed, and select everything
								// between them, ends included. For example, with indexes 2 and 7
								// selected, a click on 4 selects 2 to 4, and a click on 1 swaps
								// the ends and selects 1 to 2.
								if(x.SelectedCount > 0)
								{
									_ButtonOverlay lower = x.SelectedButtons()[0];
									foreach(_ButtonOverlay i in x.SelectedButtons())
									{
										if(i.Index < lower.Index)
										{
											lower = i;
										}
									}
									_ButtonOverlay mark = x.GetButtonOverlay(virtualMouseLocation);
									if(mark != null)
									{
										if(lower.Index > mark.Index)
										{
											_ButtonOverlay temp = mark;
											mark = lower;
											lower = temp;
										}
										foreach(_ButtonOverlay i  in x.GetButtonOverlays())
										{
											if(i.Index >= lower.Index && i.Index <= mark.Index)
											{
												x.SelectButton(i);
											}
										}
									}
								}
							}
							else
							{
								activePanel.SelectButton(selectButton);
							}
						}
					}
					// A left click that misses every panel's buttons clears the button selection
					// on all panels.
					if(selectPanel == false)
					{
						foreach(LayoutObject o in layoutObject.GridObjects )
						{
							if(o is _PanelObject )
							{
								((_PanelObject)o).UnselectButtons();
							}
						}
					}
				}
			}
			else
			{
				if(e.Button == MouseButtons.Left)
				{
					x = ((CPLayoutControl)sender).GetPanelObject(virtualMouseLocation);
					if(x != null && ((CPLayoutControl)sender).SelectedSubComponent == true)
					{
						// The cast assumes reorder mode only happens on panels whose overlays are
						// RCPButtonOverlay.
						RCPButtonOverlay button = (RCPButtonOverlay)(x.GetButtonOverlay(virtualMouseLocation));
						// Buttons from other groups are ignored, so only ReOrderGroup's pending
						// order changes.
						if(button != null && button.PButton != null && button.PButton.Group == ((CPLayoutControl)sender).ReOrderGroup)
						{
							if(button.Selected == true)
							{
								button.PButton.Group.RemoveFromPendingOrder(button.RcpPanelButton);
								x.UnselectButton(button);
							}
							else
							{
								button.PButton.Group.AddToPendingOrder(button.RcpPanelButton);
								x.SelectButton(button);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ends every drag on the wall when the left button is released. The rubber-band is
		/// cleared, and a drag-move is committed through MoveButtonPosition unless
		/// mainFormControl's cursor is the No cursor.
		/// </summary>
		private void RCPLayoutWall_MouseUp(Object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)  
			{
				if(((CPLayoutControl)sender).LayoutSource != null)
				{
					foreach (LayoutObject o in ((CPLayoutControl)sender).LayoutSource.GridObjects )
					{
						if (o is _PanelObject)
						{
							_PanelObject s = (_PanelObject)o;
							s.DragSelectSubComponents = false;
							// Resets both rubber-band corners to (0,0) so no stale rectangle
							// survives into the next drag.
							s.EndDragSelectSubComponentPos = s.StartDragSelectSubComponentPos = new Point();
							if(s.DragMoveSubComponents == true  && mainFormControl.Cursor != Cursors.No)
							{
								s.MoveButtonPosition(sender,((CPLayoutControl)sender).MoveButtonsFromOverlay, ((CPLayoutControl)sender).MoveButtonsToPanel,
									((CPLayoutControl)sender).MoveButtonsToOverlay );
								// After a move, empty slots (no PButton) are dropped from the
								// selection. The loop steps i back after each RemoveAt so the
								// entry that shifts into slot i is not skipped.
								for(int i=0;i<s.SelectedButtons().Count;i++)
								{
									if(s.SelectedButtons()[i].PButton == null )
									{
										s.SelectedButtons()[i].Selected = false;
										s.SelectedButtons().RemoveAt(i);
										i--;
									}
								}
							}
							((_PanelObject)o).DragMoveSubComponents = false;
							((CPLayoutControl)sender).InDraggingButtonsMode = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Tracks the mouse over the wall. In normal mode it updates hover highlights, the drag
		/// target, the rubber-band selection and LCP scrolling, and sets MouseOverSelection and
		/// MouseOverGroup. In reorder mode it only switches the cursor to a hand over buttons of
		/// ReOrderGroup.
		/// </summary>
		private void RCPLayoutWall_MouseMove(Object sender, MouseEventArgs e)
		{

			// Stored on the form so CancelLcpGroupScroll can use the latest position.
			virtualMouseLocation = ((CPLayoutControl)sender).GetVirtualMouseLocation(e);
			
			if(((CPLayoutControl)sender).ReOrderGroupFlag == false)
			{
				// These flags record whether any panel had the mouse over a selected button or a
				// grouped button during this pass. The control's properties are reset after the
				// loop if none did.
				bool groupFound = false;
				bool mouseOverSelect = false;
				if( ((CPLayoutControl)sender).LayoutSource != null)
				{
					LayoutGrid layoutObject = ((CPLayoutControl)sender).LayoutSource;
					foreach(LayoutObject o in layoutObject.GridObjects)
					{
						if(o is _PanelObject)
						{
							_PanelObject currentPanel = (_PanelObject)o;
							// Set when this pass starts an LCP scroll on the panel, so the stop
							// check further down does not cancel it at once.
							bool forceOnDemand = false;
							if(currentPanel.Contains(virtualMouseLocation) == true)
							{
								if(currentPanel.SelectedSubComponents(virtualMouseLocation) == true)
								{
									_ButtonOverlay overlayMouseOver = currentPanel.GetButtonOverlay(virtualMouseLocation);
									if(overlayMouseOver != null)
									{
										if(currentPanel.SelectedButtons().Contains(overlayMouseOver) == true)
										{
											((CPLayoutControl)sender).MouseOverSelection = true;
											mouseOverSelect = true;
										}
										if(overlayMouseOver.PButton != null)
										{
											((CPLayoutControl)sender).MouseOverGroup = overlayMouseOver.PButton.Group;
											groupFound = true;
										}
									}
								}
								// The hover and rubber-band branch runs when the left button is up
								// or a panel drag is active. A held left button with no panel drag
								// goes to the else branch, which only tracks the drop target.
								if(e.Button != MouseButtons.Left || currentPanel.DragMoveSubComponents == true || currentPanel.DragSelectSubComponents == true)
								{
									_ButtonOverlay[] buttons = currentPanel.GetButtonOverlays();
									if(currentPanel.DragSelectSubComponents == false)
									{
										((_PanelObject)o).UnhighlightAssignedGroupButtons();
										foreach(_ButtonOverlay s in buttons)
										{
											if(s.Boundary.Contains(virtualMouseLocation) == true)
											{
												// While dragging, hovering a button makes it the
												// drop target and selects its panel as the only
												// selected layout object.
												if(((CPLayoutControl)sender).InDraggingButtonsMode == true)
												{
													if(currentPanel.Selected == false)
													{
														layoutObject.UnselectAll();
														layoutObject.SelectObject(currentPanel);
													}
													((CPLayoutControl)sender).MoveButtonsToOverlay = s;
													((CPLayoutControl)sender).MoveButtonsToPanel = currentPanel;
													((CPLayoutControl)sender).MoveMouseLocation = virtualMouseLocation;
												}
												// Buttons in a button group highlight their whole
												// group. Otherwise a button assigned to an LCP group
												// highlights that group and starts it scrolling from
												// this button.
												if(s.PButton != null && s.PButton.Group != null)
												{
													((_PanelObject)o).HighlightAssignedGroupButtons(s.PButton.Group);
												}
												else if(s.PButton != null && s.PButton.AssignedLcpGroup != null )	// LCP start scrolling
												{
													((LCPProfileObject)o).HighlightAssignedGroupButtons(s.PButton.AssignedLcpGroup);
													LCPButtonOverlay button = (LCPButtonOverlay)s;
													LCPProfileObject panel = (LCPProfileObject)currentPanel;
													panel.ButtonScroll.ScrollLcpGroupStart(button);
													panel.LcpGroupScrolling = s.PButton.AssignedLcpGroup;
													forceOnDemand = true;
												}
												s.MouseOverHighlightButton();
											}
											else
											{
												s.MouseOverUnhighlightButton();
											}
										}
									}
									////////// Drag Rectangle Selection
									else
									{
										// The rubber-band rectangle is normalised from the two
										// corners. For example, start (50,80) and end (20,100)
										// give X 20, Y 80, width 30 and height 20. Every button
										// that intersects it is selected and all others are
										// unselected.
										currentPanel.EndDragSelectSubComponentPos = virtualMouseLocation;
										Rectangle selectRect = new Rectangle();
										if(currentPanel.StartDragSelectSubComponentPos.X < currentPanel.EndDragSelectSubComponentPos.X)
										{
											selectRect.X = currentPanel.StartDragSelectSubComponentPos.X;
										}
										else
										{
											selectRect.X = currentPanel.EndDragSelectSubComponentPos.X;
										}
										if(currentPanel.StartDragSelectSubComponentPos.Y < currentPanel.EndDragSelectSubComponentPos.Y)
										{
											selectRect.Y = currentPanel.StartDragSelectSubComponentPos.Y;
										}
										else
										{
											selectRect.Y = currentPanel.EndDragSelectSubComponentPos.Y;
										}
										selectRect.Width = Math.Abs(currentPanel.StartDragSelectSubComponentPos.X - currentPanel.EndDragSelectSubComponentPos.X);
										selectRect.Height = Math.Abs(currentPanel.StartDragSelectSubComponentPos.Y - currentPanel.EndDragSelectSubComponentPos.Y);
										foreach(_ButtonOverlay s in buttons)
										{
											if(s.Boundary.IntersectsWith(selectRect) == true)
											{
												currentPanel.SelectButton(s);  
											}
											else
											{
												currentPanel.UnselectButton(s);
											}
											if(s.Boundary.Contains(virtualMouseLocation) == true)
											{
												s.MouseOverHighlightButton();
											}
											else
											{
												s.MouseOverUnhighlightButton();
											}
										}
									}
									((CPLayoutControl)sender).Invalidate();

								}
								else
								{
									if(((CPLayoutControl)sender).InDraggingButtonsMode == true)
									{
										if(currentPanel.Selected == false)
										{
											layoutObject.UnselectAll();
											layoutObject.SelectObject(currentPanel);
										}
										((CPLayoutControl)sender).MoveButtonsToPanel = currentPanel;
									}
									if(currentPanel.SelectedSubComponents(virtualMouseLocation) == true)
									{
										_ButtonOverlay[] buttons = currentPanel.GetButtonOverlays();
										foreach(_ButtonOverlay s in buttons)
										{
											if(s.Boundary.Contains(virtualMouseLocation) == true)
											{
												s.MouseOverHighlightButton();
												if(((CPLayoutControl)sender).InDraggingButtonsMode == true)
												{
													((CPLayoutControl)sender).MoveButtonsToOverlay = s;
												}
											}
											else
											{
												s.MouseOverUnhighlightButton();
											}
										}
									}
								}
							}
							else
							{
								// Off the panel, a drag still updates MoveMouseLocation so the
								// dragged image follows the cursor, and the panel's highlights are
								// cleared.
								if(((CPLayoutControl)sender).InDraggingButtonsMode == true)
								{
									((CPLayoutControl)sender).MoveMouseLocation = virtualMouseLocation;
								}
								currentPanel.UnhighlightAssignedGroupButtons();
								currentPanel.UnhighlightMouseOverButtons();
								((CPLayoutControl)sender).Invalidate();
							}
							// The layout-level drag rectangle also selects the buttons it
							// intersects on each panel.
							if(((CPLayoutControl)sender).LayoutSource.DragSelectMode == true)
							{
								foreach(_ButtonOverlay s  in currentPanel.GetButtonOverlays())
								{
									if(((CPLayoutControl)sender).LayoutSource.GetDragRectangle().IntersectsWith(s.Boundary) == true)
									{
										currentPanel.SelectButton(s);
									}
									else
									{
										currentPanel.UnselectButton(s);
									}
								}
							}

							// A scroll keeps running only while the mouse is over the first or
							// last button of some button's assigned LCP group. Otherwise it is
							// stopped, unless this pass just started it.
							if(currentPanel is LCPProfileObject)		// turn off LCP scroll if they move off of a particular confirming button.
							{
								LCPProfileObject lcpPanel = (LCPProfileObject)currentPanel;
								if(lcpPanel.LcpGroupScrolling != null && forceOnDemand == false)
								{
									bool mouseOverConfirmButton = false;
									foreach(LCPButtonOverlay b in currentPanel.GetButtonOverlays() )
									{
										if(b.Boundary.Contains(virtualMouseLocation) == true  && b.PButton != null && b.PButton.AssignedLcpGroup != null)
										{
											if(b.PButton.AssignedLcpGroup.ButtonIsFirst(b.PButton.Index) == true )
											{
												mouseOverConfirmButton = true;
											}
											else if(b.PButton.AssignedLcpGroup.ButtonIsLast(b.PButton.Index) == true)
											{
												mouseOverConfirmButton = true;
											}
										}
									}
									if(mouseOverConfirmButton == false)
									{
										Trace.TraceEvent4("LCP SCroll stopped (1) ");
										lcpPanel.ButtonScroll.ScrollLcpGroupStop();
									}
								}
							}
						}
					}
				}
				// If no panel reported a hit, the hover state is cleared so it doesn't outlive the
				// mouse leaving a button.
				if(mouseOverSelect == false)
				{
					((CPLayoutControl)sender).MouseOverSelection = false;
				}
				if(groupFound == false)
				{
					((CPLayoutControl)sender).MouseOverGroup = null;
				}
			}
			else
			{
				_PanelObject pnlObj = ((CPLayoutControl)sender).GetPanelObject(virtualMouseLocation);
				if(pnlObj != null)
				{
					if(pnlObj.SelectedSubComponents(virtualMouseLocation) == true)
					{
						_ButtonOverlay mouseOverPanel = pnlObj.GetButtonOverlay(virtualMouseLocation);
						if(mouseOverPanel != null && mouseOverPanel.PButton != null && mouseOverPanel.PButton.Group == ((CPLayoutControl)sender).ReOrderGroup)
						{
							this.Cursor = Cursors.Hand;
						}
						else
						{
							this.Cursor = Cursors.Default;
						}
					}
					else
					{
						this.Cursor = Cursors.Default;
					}
				}
			}
		}
		private void assignRCPControlRoomButton_Click(Object sender, EventArgs e)
		{
			LayoutGrid layoutObject = CPLayoutWall.LayoutSource;
			if(layoutObject.MainSelectedObject != null)
			{
				_PanelObject t = layoutObject.MainSelectedObject as _PanelObject;
				
			}
		}

        
        private void assignRCPCameraButton_Click(Object sender, EventArgs e)
        {

        }

		/// <summary>
		/// While a panel is in drag-move, this draws its selected buttons as one image at the
		/// cursor. The cursor becomes the No cursor when the image sits more than one button width
		/// left of, or one button height above, the panel's drawing area.
		/// </summary>
		private	void RCPLayoutWall_Paint(Object sender, PaintEventArgs e)
		{
			foreach(LayoutObject b in ((CPLayoutControl)sender).LayoutSource.GridObjects)
			{
				if(b is _PanelObject)
				{
					_PanelObject panel = (_PanelObject)b;
					if(panel.DragMoveSubComponents == true)
					{
						// Nothing is drawn unless the drag position lies inside the area being
						// repainted.
						if(e.Graphics.VisibleClipBounds.Contains(((CPLayoutControl)sender).MoveMouseLocation) == true)
						{
							// Works out the bounding box of the selected assigned buttons. Empty
							// slots are left out of both the box and the image.
							int minx = Int32.MaxValue;
							int miny = Int32.MaxValue;
							int maxx = Int32.MinValue;
							int maxy = Int32.MinValue;
						
							foreach(_ButtonOverlay p in panel.SelectedButtons())
							{
								if(p.PButton != null)
								{
									if(p.Boundary.X < minx)
									{
										minx = p.Boundary.X;
									}
									if(p.Boundary.Y < miny)
									{
										miny = p.Boundary.Y;
									}
									if(p.Boundary.X + p.Boundary.Width > maxx)
									{
										maxx = p.Boundary.X + p.Boundary.Width;
									}
									if(p.Boundary.Y + p.Boundary.Height > maxy)
									{
										maxy = p.Boundary.Y + p.Boundary.Height;
									}

								}
							}

							if(((CPLayoutControl)sender).MoveButtonsFromOverlay != null)
							{
								Rectangle rect = new Rectangle(0,0,maxx - minx, maxy-miny);
								Bitmap buttonImage = new Bitmap(rect.Width, rect.Height);
								Graphics gr = Graphics.FromImage(buttonImage);
								foreach(_ButtonOverlay p in panel.SelectedButtons())
								{
									if(p.PButton != null)
									{
										// Each button is drawn at its offset inside the bounding
										// box.
										Rectangle a = new Rectangle(p.Boundary.X - minx, p.Boundary.Y - miny, p.Width, p.Height);
										p.PaintOverlay(gr, a);
									}
								}

								// Places the image so the grabbed button keeps its grip offset.
								// For example, with the source at (50,40), minx 30, miny 40,
								// offset (5,5) and the mouse at (200,100), the image goes to
								// (200-5-20, 100-5-0) = (175,95).
								Point imageLocation = new Point(((CPLayoutControl)sender).MoveMouseLocation.X - panel.MoveMouseOffset.X - (((CPLayoutControl)sender).MoveButtonsFromOverlay.Boundary.X - minx),
									((CPLayoutControl)sender).MoveMouseLocation.Y - panel.MoveMouseOffset.Y - (((CPLayoutControl)sender).MoveButtonsFromOverlay.Boundary.Y - miny) );
								if(imageLocation.X <= panel.ButtonsDrawingArea.X - _ButtonOverlay.ButtonWidth || 
									imageLocation.Y <= panel.ButtonsDrawingArea.Y - _ButtonOverlay.ButtonHeight )
								{
									this.Cursor = Cursors.No;
								}
								else
								{
									this.Cursor = Cursors.Default;
								}
								e.Graphics.DrawImageUnscaled(buttonImage, imageLocation);
								
								// The Graphics and Bitmap are made on every paint, so they are
								// disposed here after drawing.
								gr.Dispose();
								buttonImage.Dispose();
								
							
							}
							else 
							{
								this.Cursor = Cursors.Default;
							}
						
						}
					}
				}
			}
		}

		/// <summary>
		/// After an edit to a macro row, this revalidates the row and marks the session modified.
		/// When the primary column changes, it also refreshes the tree names of the RCP button
		/// group that owns this macro list.
		/// </summary>
		private void macroEditorGridView_CellValueChanged( object sender, DataGridViewCellEventArgs e )
		{
			if(e.RowIndex >= 0 )
			{
				if( e.ColumnIndex == macroEditorGridView.PrimaryColumnIndex )
				{
					foreach(RCPButtonGroup r in Tables.RCPButtonGroupList )
					{
						// DataSource is an object, so == compares references here. It finds the
						// group whose assigned list is the one bound to the grid.
						if(r.GetAssignedMacroList() == macroEditorGridView.DataSource )
						{
							UpdateTreeListRCPMacroDefinitionNames(r);
							break;
						}
					}

				}
				RCPMacroDefnGridView_PassiveValidation(sender, e.RowIndex );
				SetModifiedSession(true, false );
			}
		}

		private void macroEditorGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			RCPMacroDefnGridView_PassiveValidation(sender, e.RowIndex );
		}

		private void macroEditorGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			// Combo-box edits are committed as soon as they become dirty, so CellValueChanged
			// fires on selection rather than only when the cell loses focus.
			if(((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell )
			{
				macroEditorGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		private void macroEditorGridView_RowsRemoved(object sender, System.Windows.Forms.DataGridViewRowsRemovedEventArgs e)
		{

		}
	}
}
