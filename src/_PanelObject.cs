using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
     public abstract class _PanelObject : LayoutObject
     {
          /// <summary>
          /// Each value is the total button count of a panel. The cast to int bounds index loops
          /// over the overlays.
          /// </summary>
          public enum PanelSize { SIZE_16 = 16, SIZE_20 = 20, SIZE_40 = 40 }
          public delegate void ScrollTimerEvent(object sender, System.Timers.ElapsedEventArgs e);
          public static int PanelObject_instance_count = 0;
          public int PanelObject_instance_no = 0;
          public _CPDevice _panelPortDevice;
          public _CPDevice PanelPortDevice
          {
               get { return _panelPortDevice; }
               set { _panelPortDevice = value; }
          }
          public static bool IsLcpObject(_PanelObject panel)
          {
               if (panel is LCPPanelObject)
                    return true;
               if (panel is LCPProfileObject)
                    return true;
               return false;
          }
          public override bool HasUMDDeviceReference(UMDDevice umdDevice)
          {
               return false;
          }
          protected _PanelObject.PanelSize _panelSize;
          protected List<_ButtonOverlay> selectedButtons;
          protected _ButtonOverlay cd;             // one extra for cursor tracking
          private _ButtonOverlay _sourceMoveComponent;
          private _ButtonOverlay _destMoveComponent;

          protected _CPLayout _cpLayout;
          protected List<_PButton> panelButtons = new List<_PButton>();
          protected _ButtonOverlay[] buttonOverlays = new _ButtonOverlay[0];
          public CPLayoutControl panelObjectLayoutControl;
          protected int numButtonsAcross;
          public _PanelObject()
          {
               // Instance numbers start at 1, because the counter is incremented before it is
               // read.
               this.PanelObject_instance_no = ++PanelObject_instance_count;
          }

          // panel drag select constants, set during each mouse move event
          private bool _dragSelectSubComponents = false;
          private Point _startDragSubComponentPos;
          private Point _endDragSubComponentPos;
          public bool DragSelectSubComponents
          {
               get { return _dragSelectSubComponents; }
               set { _dragSelectSubComponents = value; }
          }
          public Point StartDragSelectSubComponentPos
          {
               get { return _startDragSubComponentPos; }
               set { _startDragSubComponentPos = value; }
          }
          public Point EndDragSelectSubComponentPos
          {
               get { return _endDragSubComponentPos; }
               set { _endDragSubComponentPos = value; }
          }

          // Move component constants, set during each mouse move event
          private bool _dragMoveSubComponents = false;
          private _PanelObject _destPanelMoveComponent;  /* for RCP move objects in LayoutControl object_moving a clone button */
          private Point _moveMouseLocation;
          private Point _moveMouseOffset;
          public bool DragMoveSubComponents
          {
               get { return _dragMoveSubComponents; }
               set { _dragMoveSubComponents = value; }
          }
          public _PanelObject MoveToPanel
          {
               get { return _destPanelMoveComponent; }
               set { _destPanelMoveComponent = value; }
          }
          public _ButtonOverlay MoveFromOverlay
          {
               get { return _sourceMoveComponent; }
               set { _sourceMoveComponent = value; }
          }
          public _ButtonOverlay MoveToOverlay
          {
               get { return _destMoveComponent; }
               set { _destMoveComponent = value; }
          }
          public Point MoveMouseLocation
          {
               get { return _moveMouseLocation; }
               set { _moveMouseLocation = value; }
          }
          public Point MoveMouseOffset
          {
               get { return _moveMouseOffset; }
               set { _moveMouseOffset = value; }
          }

          protected Rectangle buttonsDrawingArea;
          protected int ID;
          public Rectangle ButtonsDrawingArea
          {
               get { return buttonsDrawingArea; }
          }

          public _CPLayout PanelLayoutWall
          {
               get { return _cpLayout; }
               set { _cpLayout = value; }
          }

          public override bool SelectedSubComponents(Point p)
          {
               Rectangle r = new Rectangle();
               // The button area is stored relative to the panel, so the panel's origin is added
               // before hit-testing.
               r.X = buttonsDrawingArea.X + Boundary.X;
               r.Y = buttonsDrawingArea.Y + Boundary.Y;
               r.Width = buttonsDrawingArea.Width;
               r.Height = buttonsDrawingArea.Height;
               return r.Contains(p);
          }

          public override void OnMouseClick(object sender, MouseEventArgs e)
          {
               // Clicks are ignored while buttons are being reordered in a group.
               if (panelObjectLayoutControl.ReOrderGroupFlag)
                    return;

               // The sender must be a MonitorWallControl, because the cast needs its virtual mouse
               // position.
               Point p = ((MonitorWallControl)sender).GetVirtualMouseLocation(e);
               if (e.Button == MouseButtons.Right)
               {
                    // Only RCP panels handle clicks on individual buttons. Every other panel shows
                    // the panel menu.
                    if (this as RCPPanelObject == null)
                    {
                         this.GetRightClickContextMenu().Show((Control)sender, new Point(e.X, e.Y));
                         return;
                    }
                    if (this.SelectedSubComponents(p))
                    {
                         _ButtonOverlay o = this.GetButtonOverlay(p);
                         if (o != null)
                         {
                              // A right-click on an unselected button replaces the whole selection
                              // with that button before its own click handler runs.
                              if (!selectedButtons.Contains(o))
                              {
                                   this.panelObjectLayoutControl.UnselectAll();
                                   this.SelectButton(o);
                                   ((MonitorWallControl)sender).Invalidate();
                              }
                              o.OnMouseClick(sender, e);
                         }
                    }
                    else
                         this.GetRightClickContextMenu().Show((Control)sender, new Point(e.X, e.Y));
               }

          }

          /**  Drag & Drop handlers **/
          public override void OnDragOver(object sender, int x, int y, DragDropObject ddObject)
          {
               // Necessary at end to highlight the individual button being hovered over
               Point p = new Point(x, y);
               // While dragging, this panel becomes the only selected object, so the drop handlers
               // work on its buttons.
               ParentGrid.UnselectAll();
               ParentGrid.AddToSelectedObjects(this);
               _ButtonOverlay o = this.GetButtonOverlay(p);

               this.UnhighlightMouseOverButtons();
               // Group highlights are cleared and then rebuilt from the hovered button.
               foreach (_ButtonOverlay curOverlay in this.selectedButtons)
                    curOverlay.SelectedGroup = false;
               foreach (_PButton curButton in this.panelButtons)
               {
                    if (curButton != null)
                         curButton.PButtonOverlay.SelectedGroup = false;
               }
               ((CPLayoutControl)sender).MouseOverSelection = false;
               ((CPLayoutControl)sender).MouseOverGroup = null;
               if (o != null)
               {
                    o.MouseOverHighlightButton();
                    // The hovered button reports the selection first, then its LCP group, then its
                    // RCP group.
                    if (selectedButtons.Contains(o))
                         ((CPLayoutControl)sender).MouseOverSelection = true;
                    else if (o.PButton != null && o.PButton.AssignedLcpGroup != null)
                         ((CPLayoutControl)sender).MouseOverGroup = o.PButton.AssignedLcpGroup;
                    else if (o.PButton != null && o.PButton.Group != null)
                         ((CPLayoutControl)sender).MouseOverGroup = o.PButton.Group;
               }
          }

          public override bool OnDragDropToGroupedObjects(object sender, int x, int y, DragDropObject ddObject, ref object updateObject)
          {
               // need to update the data table of LED expressions, since these are re-calculated as new inputs/outputs/sources/dest are added/changed
               frmTallySystem.GetGridView(GridType.GPI_OUTPUT);

               CPLayoutControl CPLC = (CPLayoutControl)sender;
               bool drop_success = false;

               Point p = CPLC.GetVirtualMouseLocation(x, y);

               if (ddObject.ObjectCount > 0)
               {
                    if (ddObject.Reference[0].type == DragDropObjectType.LED_EXPRESSION) // LED Expression dragged from tree panel
                    {
                         StatusDeviceControlExpression c = (StatusDeviceControlExpression)ddObject.Reference[0].reference;

                         UnhighlightMouseOverButtons();

                         foreach (_ButtonOverlay curOverlay in this.selectedButtons)
                         {
                              this.AssignControlExpressionToButton(curOverlay, c, true);
                         }
                         drop_success = true;
                    }
                    else if (ddObject.Reference[0].type == DragDropObjectType.RCP_BUTTON_GROUP) // RCP group reference being dragged
                    {
                         _CPButtonGroup g = (_CPButtonGroup)ddObject.Reference[0].reference;

                         // if a selection has not been assigned, then implicitly assign the button under the cursor
                         List<_ButtonOverlay> selectedList;
                         // With no selection, the button under the cursor acts as a one-button
                         // selection.
                         if (selectedButtons.Count == 0)
                         {
                              selectedList = new List<_ButtonOverlay>();
                              _ButtonOverlay curOverlay = GetButtonOverlay(p);
                              if (curOverlay != null)
                                   selectedList.Add(curOverlay);
                         }
                         else
                              selectedList = selectedButtons;

                         foreach (_ButtonOverlay curOverlay in selectedList)
                         {
                              // ensure that an LED exists and has the correct name referencing the group
                              if (curOverlay.PButton == null)
                                   drop_success = this.AssignControlExpressionToButton(curOverlay, null, true);
                              else
                                   curOverlay.PButton.RemoveFromGroup();

                              // Throws if AssignControlExpressionToButton failed to attach a
                              // button.
                              curOverlay.PButton.AddToGroup(g);
                              drop_success = true;
                         }
                    }
                    else
                    {
                         // Dragged a resource from the tree list. First I need to know the button selection.
                         // I can then elect to assign to the group of selected buttons, or, just the button in question,
                         // I can elect to distribute the list of objects among the buttons in physical order, or assign them all to a single target
                         //		i.e. I have drag/drop source entities that are destinations.
                         // if there is just one object then we don't need any dialogs/requesters for distribution choice
                         // if I have sources, then the same rules apply
                         // PROBLEM: I dragged over a single button if there is no selection.
                         // I need to know if I have dragged over a button with nothing in it else if the button is in a group
                         // Had a multiple selection, which I'd have to explicitly assign.
                         // Could have a multiple group selection too
                         // ContextMenuStrip => dynamic menu
                         _ButtonOverlay curOverlay = GetButtonOverlay(p);

                         if (curOverlay != null)
                         {
                              // The references and the target are stored because the menu handlers
                              // run later, after Show has returned.
                              this.dragDropAssignment.dragDropReferences = ddObject.Reference;
                              this.dragDropAssignment.assignmentButton = curOverlay.PButton;
                              this.GetDragDropContextMenuForGroup().Show((Control)sender, new Point(x, y));
                         }
                    }
               }
               return drop_success;
          }

          public override bool OnDragDropToSelectedObjects(object sender, int x, int y, DragDropObject ddObject, ref object updateObject)
          {
               // need to update the data table of LED expressions, since these are re-calculated as new inputs/outputs/sources/dest are added/changed
               frmTallySystem.GetGridView(GridType.GPI_OUTPUT);

               CPLayoutControl CPLC = (CPLayoutControl)sender;
               bool drop_success = false;

               Point p = CPLC.GetVirtualMouseLocation(x, y);

               if (ddObject.ObjectCount > 0)
               {
                    if (ddObject.Reference[0].type == DragDropObjectType.LED_EXPRESSION) // LED Expression dragged from tree panel
                    {
                         StatusDeviceControlExpression c = (StatusDeviceControlExpression)ddObject.Reference[0].reference;

                         UnhighlightMouseOverButtons();
                         foreach (_ButtonOverlay curOverlay in this.selectedButtons)
                              curOverlay.SelectedGroup = false;
                         foreach (_PButton curButton in this.panelButtons)
                              curButton.PButtonOverlay.SelectedGroup = false;

                         // assign to the selection
                         foreach (_ButtonOverlay curOverlay in this.selectedButtons)
                              this.AssignControlExpressionToButton(curOverlay, c, true);
                         drop_success = true;
                    }
                    else if (ddObject.Reference[0].type == DragDropObjectType.RCP_BUTTON_GROUP) // RCP group reference being dragged
                    {
                         // Group drops here need an RCPButtonGroup. The cast throws for any other
                         // group type.
                         RCPButtonGroup g = (RCPButtonGroup)ddObject.Reference[0].reference;

                         // in this case, there can only be a selection since the reference object is always an RCP button, and can never be LCP object
                         foreach (_ButtonOverlay curOverlay in this.selectedButtons)
                         {
                              // ensure that an LED exists and has the correct name referencing the group
                              if (curOverlay.PButton == null)
                                   drop_success = this.AssignControlExpressionToButton(curOverlay, null, true);
                              else
                                   curOverlay.PButton.RemoveFromGroup();

                              curOverlay.PButton.AddToGroup(g);
                              drop_success = true;
                         }
                    }
                    else
                    {
                         // If this is outside the selection, then we assume that the intent is to drop it on all it any group assigment
                         // There's a hard limit, you can only drag onto the current layout object, i.e. LCP => LCP or RCP => RCP
                         // Dragged a resource from the tree list. First I need to know the button selection.
                         // I can then elect to assign to the group of selected buttons, or, just the button in question,
                         // I can elect to distribute the list of objects among the buttons in physical order, or assign them all to a single target
                         //		i.e. I have drag/drop source entities that are destinations.
                         // if there is just one object then we don't need any dialogs/requesters for distribution choice
                         // if I have sources, then the same rules apply
                         // PROBLEM: I dragged over a single button if there is no selection.
                         // I need to know if I have dragged over a button with nothing in it else if the button is in a group
                         // Had a multiple selection, which I'd have to explicitly assign.
                         // Could have a multiple group selection too
                         // ContextMenuStrip => dynamic menu
                         _ButtonOverlay curOverlay = GetButtonOverlay(p);

                         if (curOverlay != null)
                         {
                              this.dragDropAssignment.dragDropReferences = ddObject.Reference;
                              this.dragDropAssignment.assignmentButton = curOverlay.PButton;
                              this.GetDragDropContextMenuForSelection().Show((Control)sender, new Point(x, y));
                         }
                    }
               }
               return drop_success;
          }

          public bool AssignControlExpressionToButton(_ButtonOverlay selectedButtonOverlay, StatusDeviceControlExpression controlExpression, bool createOutputIfNonExistent)
          {
               DescriptiveExpression control;
               CPanelLED output = null;
               bool ret = false;
               try
               {
                    if (selectedButtonOverlay != null)
                    {
                         /* check to see if button overlay has an existing PButton, accessed also as RCPButton or LCPButton */
                         if (selectedButtonOverlay.PButton != null)
                         {
                              // See if we should create the LED output if it doesn't exist
                              if (createOutputIfNonExistent)
                              {
                                   // A new LED lookup happens when the button has none, or when
                                   // its expression differs from the one requested. Otherwise the
                                   // existing LED is kept.
                                   if (selectedButtonOverlay.PButton.LEDOutputEntry == null
                                        || (selectedButtonOverlay.PButton.LEDOutputEntry != null && selectedButtonOverlay.PButton.LEDOutputEntry.GetControlExpression() != controlExpression))
                                   {
                                        if (controlExpression == null)
                                             output = FindAndAssignLocalStyleToLEDOutput(this.PanelPortDevice, selectedButtonOverlay.PButton, null);
                                        else
                                             output =
                                    FindAndAssignLocalStyleToLEDOutput(this.PanelPortDevice, selectedButtonOverlay.PButton,
                                    controlExpression.Name);

                                   }
                                   else
                                        output = selectedButtonOverlay.PButton.LEDOutputEntry;

                                   // The %PN and %BT parameters are rebound on every assignment,
                                   // so the expression always names this panel and button.
                                   control = output.GetExpressionLevelParameters();
                                   this.ApplyPanelAndButtonObjectParameters(control, selectedButtonOverlay.PButton);
                                   output.UpdateRawExpression();
                                   frmTallySystem.mainFormControl.UpdateTSIConfiguration(output, "AssignControlExpressionToButton");
                              }
                              // The style name is set even when createOutputIfNonExistent is
                              // false.
                              if (controlExpression == null)
                                   selectedButtonOverlay.PButton.ButtonStyleName = null;
                              else
                                   selectedButtonOverlay.PButton.ButtonStyleName = controlExpression.Name;
                         }
                         else /* create an RCP button programmatically */
                         {
                              // An empty overlay gets a new RCPButton, whatever the panel type,
                              // and is registered before its LED is created.
                              RCPButton button = new RCPButton(this, selectedButtonOverlay, null);

                              // assign this new button to a control output
                              AssignPanelButton(button);

                              if (controlExpression == null)
                              {
                                   if (createOutputIfNonExistent)
                                        output = FindAndAssignLocalStyleToLEDOutput(this._panelPortDevice, button, null);
                                   button.ButtonStyleName = null;
                              }
                              else
                              {
                                   if (createOutputIfNonExistent)
                                        output = FindAndAssignLocalStyleToLEDOutput(this._panelPortDevice, button, controlExpression.Name);
                                   button.ButtonStyleName = controlExpression.Name;
                              }
                              if (createOutputIfNonExistent)
                              {
                                   control = output.GetExpressionLevelParameters();
                                   this.ApplyPanelAndButtonObjectParameters(control, button);
                                   output.UpdateRawExpression();
                                   frmTallySystem.mainFormControl.UpdateTSIConfiguration(output, "AssignControlExpressionToButton");
                              }
                         }
                    }
                    // Returns true even when the overlay is null. It is false only when an
                    // exception was caught and traced.
                    ret = true;
               }
               catch (Exception exc)
               {
                    Trace.WriteException(exc);
               }
               return ret;
          }

          public override bool OnDragDrop(object sender, int x, int y, DragDropObject ddObject, ref object updateObject)
          {
               // need to update the data table of LED expressions, since these are re-calculated as new inputs/outputs/sources/dest are added/changed
               frmTallySystem.GetGridView(GridType.GPI_OUTPUT);

               CPLayoutControl CPLC = (CPLayoutControl)sender;
               bool drop_success = false;

               Point p = CPLC.GetVirtualMouseLocation(x, y);

               if (ddObject.ObjectCount > 0)  // at least one element encapsulated in the dragged over object
               {
                    // curOverlay is null when the drop misses every button. The branches below
                    // check it before use.
                    _ButtonOverlay curOverlay = GetButtonOverlay(p);

                    if (ddObject.Reference[0].type == DragDropObjectType.LED_EXPRESSION) // LED Expression dragged from tree panel
                    {
                         StatusDeviceControlExpression c = (StatusDeviceControlExpression)ddObject.Reference[0].reference;

                         // remove the highlight of the selected items to note the button being hit, if it's not in the selection
                         this.UnhighlightMouseOverButtons();
                         foreach (_ButtonOverlay curSelOverlay in this.selectedButtons)
                              curSelOverlay.SelectedGroup = false;
                         foreach (_PButton curButton in this.panelButtons)
                              curButton.PButtonOverlay.SelectedGroup = false;

                         drop_success = this.AssignControlExpressionToButton(curOverlay, c, true);

                    }
                    else if (ddObject.Reference[0].type == DragDropObjectType.RCP_BUTTON_GROUP) // RCP group reference being dragged
                    {
                         RCPButtonGroup g = (RCPButtonGroup)ddObject.Reference[0].reference;

                         // ensure that an LED exists and has the correct name referencing the groups
                         if (curOverlay == null)
                              return drop_success;
                         if (curOverlay.PButton == null)
                              drop_success = this.AssignControlExpressionToButton(curOverlay, null, true);
                         else
                              curOverlay.PButton.RemoveFromGroup();

                         curOverlay.PButton.AddToGroup(g);
                         drop_success = true;
                    }
                    else if (((CPLayoutControl)sender).LayoutWall.GetType() == typeof(LCPPanelLayout))
                    {
                         // On LCP panels only profiles are assigned, but any drop still reports
                         // success.
                         if (ddObject.Reference[0].type == DragDropObjectType.LCP_PROFILE && curOverlay != null)
                         {
                              if (curOverlay.PButton == null)
                                   ((LCPPanelObject)this).AssignLCPButton(new LCPButton(this, curOverlay), (LCPProfile)ddObject.Reference[0].reference);
                              else
                                   ((LCPPanelObject)this).AssignLCPButton((LCPButton)curOverlay.PButton, (LCPProfile)ddObject.Reference[0].reference);
                         }

                         drop_success = true;
                    }
                    else if (((CPLayoutControl)sender).LayoutWall.GetType() == typeof(LCPProfileLayout))
                    {
                         // A real dropped resource is never a placeholder.
                         ddObject.Reference[0].lcpPlaceholder = false;
                         if (ddObject.Reference[0].type == DragDropObjectType.SOURCE && curOverlay != null)
                         {
                              if (curOverlay.PButton == null)
                                   ((LCPProfileObject)this).AssignLCPButton(new LCPButton(this, curOverlay), (Source)ddObject.Reference[0].reference);
                              else
                                   ((LCPProfileObject)this).AssignLCPButton((LCPButton)curOverlay.PButton, (Source)ddObject.Reference[0].reference);
                         }
                         else if (ddObject.Reference[0].type == DragDropObjectType.TALLY_AREA && curOverlay != null)
                         {
                              if (curOverlay.PButton == null)
                                   ((LCPProfileObject)this).AssignLCPButton(new LCPButton(this, curOverlay), (TallyArea)ddObject.Reference[0].reference);
                              else
                                   ((LCPProfileObject)this).AssignLCPButton((LCPButton)curOverlay.PButton, (TallyArea)ddObject.Reference[0].reference);
                         }
                         drop_success = true;
                    }
                    else if (curOverlay != null)
                    {
                         // Dragged a resource from the tree list. The intent probably is to add the resource to the resources list reference object in the LED
                         // but, if none exists then we use default expressions.  This may fail, since the default expression or its intended results are not defined
                         //
                         if (curOverlay.PButton == null)
                         {
                              // need to assign the default resource list and create the default assignment of the dragged resource object
                              StatusDeviceControlExpression c = null;
                              bool bErrorThrown = false;

                              // A default expression is looked up for each dropped reference, so
                              // several references of one type share one LED, each adding its
                              // parameter.
                              foreach (TargetReferenceObject curReference in ddObject.Reference)
                              {
                                   c = Tables.GetDefaultLEDExpression(curReference.type);
                                   if (c != null)
                                   {
                                        // we are not assigning any parameters, let's just assign the default style
                                        if (this.AssignControlExpressionToButton(curOverlay, c, true))
                                        {
                                             CPanelLED led = curOverlay.PButton.LEDOutputEntry;
                                             led.GetExpressionLevelParameters().AddParameter(curReference, NodeName.ConvertFromDragDropType(curReference.type));
                                             led.UpdateRawExpression();
                                             frmTallySystem.mainFormControl.UpdateTSIConfiguration(led, "OnDragDrop");
                                        }
                                   }
                                   else
                                        bErrorThrown = true;
                              }

                              if (bErrorThrown)
                                   System.Windows.Forms.MessageBox.Show("Could not assign one or more drag-and-drop objects because no button has not been defined at that position",
                                   "Object Assignment Error",
                                   MessageBoxButtons.OK, MessageBoxIcon.Warning);
                         }
                         else
                         {
                              CPanelLED led = curOverlay.PButton.LEDOutputEntry;
                              // it should be OFF - defined in the CreatePanelLEDEpressions
                              if (led == null)
                              {
                                   // create it
                                   frmTallySystem.mainFormControl.CreatePanelLEDOnOffExpressions();
                                   // A button without an LED gets the "OFF" style, created first
                                   // if it does not exist.
                                   led = FindAndAssignLocalStyleToLEDOutput(this._panelPortDevice, curOverlay.PButton, "OFF");
                              }
                              foreach (TargetReferenceObject curReference in ddObject.Reference)
                              {
                                   led.GetExpressionLevelParameters().AddParameter(curReference, NodeName.ConvertFromDragDropType(curReference.type));
                                   led.UpdateRawExpression();
                              }
                              frmTallySystem.mainFormControl.UpdateTSIConfiguration(led, "OnDragDrop");
                         }
                         drop_success = true;
                    }
                    else
                         System.Windows.Forms.MessageBox.Show("Could not assign one or more drag-and-drop objects because no button has been defined at that position",
                              "Object Assignment Error",
                              MessageBoxButtons.OK, MessageBoxIcon.Warning);
               }
               return drop_success;
          }

          public override void Paint(Graphics g)
          {
               base.Paint(g);
          }

          public _ButtonOverlay[] GetButtonOverlays()
          {
               return buttonOverlays;
          }
          public _ButtonOverlay SelectButton(Point p)
          {
               _ButtonOverlay ret = this.GetButtonOverlay(p);
               SelectButton(ret);
               return ret;
          }

          public void UnselectButton(_ButtonOverlay selectedButtonOverlay)
          {
               if ((selectedButtonOverlay != null) && (selectedButtons.Contains(selectedButtonOverlay)))
               {
                    selectedButtons.Remove(selectedButtonOverlay);
                    selectedButtonOverlay.Selected = false;
               }
          }
          public void UnselectAllPanelButtons()
          {
               foreach (_ButtonOverlay curOverlay in this.buttonOverlays)
                    UnselectButton(curOverlay);
          }
          public _ButtonOverlay SelectButton(_ButtonOverlay selectedButtonOverlay)
          {
               if (selectedButtonOverlay != null)
               {
                    if (!selectedButtons.Contains(selectedButtonOverlay))
                         selectedButtons.Add(selectedButtonOverlay);
                    selectedButtonOverlay.Selected = true;
               }
               return selectedButtonOverlay;
          }
          // a lock down, the buttons are the visible indication of group
          public void SelectGroup(RCPButtonGroup group)
          {
               if (group != null)
               {
                    foreach (_ButtonOverlay curOverlay in this.GetButtonOverlays())
                         if ((curOverlay.PButton != null) && (curOverlay.PButton.Group == group))
                         {
                              this.selectedButtons.Add(curOverlay);
                              curOverlay.Selected = true;
                         }
               }
          }

          public void FlipSelectionOnButton(Point p)
          {
               _ButtonOverlay o = this.GetButtonOverlay(p);
               if (o != null)
               {
                    if (!selectedButtons.Contains(o))
                    {
                         selectedButtons.Add(o);
                         o.Selected = true;
                    }
                    else
                    {
                         selectedButtons.Remove(o);
                         o.Selected = false;
                    }
                    o.MouseOverHighlightButton();
               }
          }
          public void UnselectButtons()
          {
               foreach (_ButtonOverlay curOverlay in selectedButtons)
                    curOverlay.Selected = false;
               selectedButtons.Clear();
          }
          public int SelectedCount
          {
               get { return selectedButtons.Count; }
          }
          public List<_ButtonOverlay> SelectedButtons()
          {
               return selectedButtons;
          }

          public void UnhighlightMouseOverButtons()
          {
               foreach (ObjectOverlay o in this._layers)
               {
                    if (o is _ButtonOverlay)
                         ((_ButtonOverlay)o).MouseOverUnhighlightButton();
               }
          }
          public virtual void HighlightAssignedGroupButtons(_CPButtonGroup group)
          {
               if (group != null)
               {
                    foreach (_PButton curButton in this.panelButtons)
                    {
                         if (curButton.Group == group)
                              curButton.PButtonOverlay.SelectedGroup = true;
                    }
               }
          }
          public virtual void UnhighlightAssignedGroupButtons()
          {
               foreach (_PButton curButton in this.panelButtons)
               {
                    if (curButton != null)
                         curButton.PButtonOverlay.SelectedGroup = false;
               }
          }
          public List<_PButton> GetPanelButtons()
          {
               return this.panelButtons;
          }

          public _ButtonOverlay GetButtonOverlay(Point p)
          {
               foreach (_ButtonOverlay curOverlay in this.buttonOverlays)
               {
                    if (curOverlay.Boundary.Contains(p))
                         return curOverlay;
               }
               return null;
          }
          public void AssignPanelButton(_PButton button)
          {
               _PButton curButton = null;
               // Panel button Index is unique within panelButtons. A button with an existing Index
               // replaces the old entry, otherwise it is appended. The overlay is then linked to
               // it.
               for (int idx = 0; idx < this.panelButtons.Count; idx++)
               {
                    if (this.panelButtons[idx].Index == button.Index)
                    {
                         this.panelButtons[idx] = button;
                         curButton = this.panelButtons[idx];
                         break;
                    }
               }
               if (curButton == null)
               {
                    this.panelButtons.Add(button);
                    curButton = this.panelButtons[this.panelButtons.Count - 1];
               }
               curButton.PButtonOverlay.AssignButton();
               curButton.PButtonOverlay.PButton = curButton;
          }

          public void UnassignPanelButton(_PButton button)
          {
               // The "OFF" style is created on demand, because it is assigned to the LED below.
               if (!frmTallySystem.mainFormControl.uniqueIDPKTables.LEDControlExp.ContainsKey("OFF"))
                    frmTallySystem.mainFormControl.CreatePanelLEDOnOffExpressions();

               if (this.panelButtons.Contains(button))
               {
                    // do this one since I have it available
                    this.UnselectButton(button.PButtonOverlay);
                    button.PButtonOverlay.UnassignButton();
                    button.PButtonOverlay.SelectedGroup = false;
                    if ((button.PButtonOverlay.PButton != null) && (button.PButtonOverlay.PButton.LEDOutputEntry != null))
                    {
                         button.PButtonOverlay.PButton.LEDOutputEntry.ControlStyleName = "OFF";
                         button.PButtonOverlay.PButton.LEDOutputEntry.UpdateRawExpression();
                         frmTallySystem.mainFormControl.UpdateTSIConfiguration(button.PButtonOverlay.PButton.LEDOutputEntry,
                              "UnassignPanelButton");
                    }
                    // Group removal casts to RCPButton, so a grouped button of any other class
                    // throws here.
                    if (button.Group != null)
                         button.Group.RemoveButton((RCPButton)button);
                    button.PButtonOverlay.PButton = null;
                    this.panelButtons.Remove(button);
               }
          }

          public _CPDevice GetRCPPanel()
          {
               return _panelPortDevice;
          }

          public int PanelID
          {
               get
               {
                    return ID;
               }
               set
               {
                    this.ID = value;
               }
          }

          public CPanelLED FindAndAssignLocalStyleToLEDOutput(_CPDevice panel, _PButton button, string controlStyleName)
          {
               // LED names are one-based, addresses zero-based. Panel ID 2, button Index 0 gives
               // name "P2-BTN1" and address "0".
               string ledName = string.Format("P{0}-BTN{1}", this.ID.ToString(), (button.Index + 1).ToString());
               /* first search for a matching LED output in its assigned device */
               foreach (CPanel curPanel in Tables.controlPanelList)
               {
                    // Only the table entry for this exact device object is searched. If the device
                    // is missing, the result is null and callers that dereference it will throw.
                    if (curPanel.ControlPanel == panel)
                    {
                         frmTallySystem.UpdateStatusOutputControlWrapper w;

                         foreach (CPanelLED curPanelLED in curPanel.PanelLEDs)
                         {
                              if (curPanelLED.Address == button.Index.ToString())
                              {
                                   // Style precedence: the explicit name first, then the group's
                                   // style, otherwise the LED keeps its current style. A new LED
                                   // below takes controlStyleName as given, including null.
                                   if (!string.IsNullOrEmpty(controlStyleName))
                                        curPanelLED.ControlStyleName = controlStyleName;
                                   else if ((button.Group != null) && (!string.IsNullOrEmpty(button.Group.StyleName)))
                                        curPanelLED.ControlStyleName = button.Group.StyleName;

                                   button.LEDOutputEntry = curPanelLED;
                                   return curPanelLED;
                              }
                         }

                         // we must have removed the button
                         CPanelLED newLED = new CPanelLED(curPanel);
                         newLED.Name = ledName;
                         newLED.Address = button.Index.ToString();
                         newLED.Size = "1";
                         newLED.ControlStyleName = controlStyleName;
                         newLED.UpdateRawExpression();
                         // The LED is registered in the panel's list and both hash tables at once,
                         // then the GPI output names in the tree are refreshed so it appears
                         // there.
                         Tables.Add(curPanel.PanelLEDs, curPanel.pkCPanelLEDHash, curPanel.nameCPanelLEDHash, newLED);
                         frmTallySystem.mainFormControl.UpdateTreeListGPIOutputNames();

                         button.LEDOutputEntry = newLED;

                         /* notify the tree */
                         w = new frmTallySystem.UpdateStatusOutputControlWrapper();
                         w.device = curPanel.ControlPanel;
                         w.statusOutput = newLED;
                         frmTallySystem.mainFormControl.UpdateTSIConfiguration(w, "FindAndAssignLocalStyleToLEDOutput");
                         return newLED;
                    }
               }
               return null;
          }

          // the user can start a move or copy, either with a mouse-click drag/drop operation
          // or a right click context menu for an instant move (today)
          // the model is two overlay objects, source and destination
          // destination must contain a button, but may be empty too
          // selection is a bit more complex, because if the source contains no button, and the destination
          // doesn't have a button, then we have a selection of 0
          // there's no indication of a button being grouped either, but when we do group, it's last and already moved.
          //

          public void MoveButtonPosition(object sender, _ButtonOverlay s, _ButtonOverlay d, int numSelected)
          {
               UnselectButtons();
               // Selects a run of consecutive overlays starting at s. It stops at numSelected or
               // at the panel size, whichever comes first, because the panel size is also the
               // overlay count. The selection is cleared again after the move so the temporary
               // selection does not leak to the caller.
               for (int idx = 0; idx < numSelected && s.Index + idx < (int)this._panelSize; idx++)
                    SelectButton(GetButtonOverlays()[s.Index + idx]);
               this.MoveButtonPosition(sender, s, this, d);
               UnselectButtons();
          }

          public void MoveButtonPosition(object sender, _ButtonOverlay s, _ButtonOverlay d)
          {
               this.MoveButtonPosition(sender, s, this, d);
          }

          /// <summary>
          /// Snapshot of one button taken before it is unassigned during a move. It holds a button
          /// clone and copies of the LED's parameter list and parameter hashtable. All fields stay
          /// null when the button, or its LED, is null.
          /// </summary>
          struct CloneButtonStruct
          {
               public _ButtonOverlay _ButtonOverlay;
               public string styleName;
               public _PButton cloneOfRCPButton;
               public List<ParameterStructure> cloneOfAssignedParameters;
               public Hashtable cloneOfAssignedParameterObjects;
               public CloneButtonStruct(_PButton button)
               {
                    this._ButtonOverlay = null;
                    this.styleName = null;
                    this.cloneOfAssignedParameters = null;
                    this.cloneOfAssignedParameterObjects = null;
                    this.cloneOfRCPButton = null;
                    if (button != null)
                    {
                         this.cloneOfRCPButton = button.Clone();
                         this._ButtonOverlay = button.PButtonOverlay;
                         if (button.LEDOutputEntry != null)
                         {
                              Hashtable table1 = button.LEDOutputEntry.GetExpressionLevelParameters().GetParameterHashTable();
                              // Hashtable.Clone is a shallow copy. The table is new, but the
                              // parameter objects inside it are still shared with the source LED.
                              this.cloneOfAssignedParameterObjects = (Hashtable)table1.Clone();
                              List<ParameterStructure> list = button.LEDOutputEntry.GetExpressionLevelParameters().GetParameterList();
                              this.cloneOfAssignedParameters = ParameterStructure.CloneParameterList(list);
                              this.styleName = button.LEDOutputEntry.ControlStyleName;
                         }
                    }
               }
          };

          public void MoveButtonPosition(object sender, _ButtonOverlay s, _PanelObject destPanel, _ButtonOverlay d)
          {
               bool op_modified = false;

               // compute the offset of s and d - is this ok with groups?
               int dx = (d.Index % this.numButtonsAcross) - (s.Index % this.numButtonsAcross);
               int dy = (d.Index / this.numButtonsAcross) - (s.Index / this.numButtonsAcross);

               // A drop back onto the source position changes nothing, so the method returns
               // before touching any button, LED or selection.
               if (dx == 0 && dy == 0) return;

               // temporarily store the buttons that are being moved in the selected list into a list of references
               List<CloneButtonStruct> cloneButtonList = new List<CloneButtonStruct>();

               // Every assigned button in the selection is snapshotted first. The unassign pass
               // below nulls each overlay's PButton and takes it out of panelButtons, so its
               // style, group, profile and LED parameters could not be read back afterwards.
               for (int idx = 0; idx < selectedButtons.Count; idx++)
               {
                    _ButtonOverlay tmpOverlay = selectedButtons[idx];
                    if (tmpOverlay.PButton != null)// assigned buttons
                    {
                         CloneButtonStruct cs = new CloneButtonStruct(tmpOverlay.PButton);
                         cloneButtonList.Add(cs);
                    }
               }

               // ok, start clearing out the buttons in te assigned list
               // now, only remove those buttons that are assigned
               for (int idx = 0; idx < selectedButtons.Count; idx++)
               {
                    // Only overlays that still hold a button registered on this panel are cleared.
                    // Empty selected overlays are left alone and produce no clone.
                    if (selectedButtons[idx].PButton != null)
                    {
                         if (this.panelButtons.Contains(selectedButtons[idx].PButton))
                         {
                              this.UnassignPanelButton(selectedButtons[idx].PButton);
                              // UnassignPanelButton also calls UnselectButton, which removes this
                              // overlay from selectedButtons. The list shifts down by one, so the
                              // index steps back to visit the element that moved into this slot.
                              idx--;
                         }
                    }
               }

               // now, we can reasign the selected list to something else..
               for (int idx = 0; idx < cloneButtonList.Count; idx++)
               {
                    CloneButtonStruct cs = cloneButtonList[idx];
                    // Target index keeps each button's shape relative to the others. With 8
                    // across, dx = 1 and dy = 1, a cloned button at index 3 lands at 3 + 1 + 8 =
                    // 12.
                    int offset = (cs.cloneOfRCPButton.Index + dx) + (this.numButtonsAcross * (dy));
                    // Targets outside 0 .. panelSize-1 of the destination panel are skipped. Those
                    // buttons stay unassigned after the clearing pass above, so they drop out of
                    // the layout.
                    if (offset >= 0 && offset < (int)destPanel._panelSize)
                    {
                         // checking included when dealing with a group layout.
                         _ButtonOverlay destOverlay = destPanel.buttonOverlays[offset];
                         // Targets are added to the destination panel's selection, so the moved
                         // block stays selected where it lands and a following move can pick it
                         // up.
                         if (!destPanel.selectedButtons.Contains(destOverlay))
                         {
                              destPanel.selectedButtons.Add(destOverlay);
                              destOverlay.Selected = true;
                         }
                         // An overlay that already holds a button is reused. Its group membership
                         // is dropped before it is reinserted at the clone's physical order, so it
                         // is never a member of two groups.
                         if (destOverlay.PButton != null)
                         {
                              destOverlay.PButton.ButtonStyleName = cs.cloneOfRCPButton.ButtonStyleName;
                              destOverlay.PButton.RemoveFromGroup();
                              destOverlay.PButton.InsertIntoGroup(cs.cloneOfRCPButton.Group, cs.cloneOfRCPButton.PhysicalOrderIndex);
                              destOverlay.PButton.AssignedProfile = cs.cloneOfRCPButton.AssignedProfile;
                              CPanelLED led = destOverlay.PButton.LEDOutputEntry;
                              // A reused button without an LED gets one found or created on the
                              // destination device, carrying the clone's style. The result can be
                              // null when that device is not in Tables.controlPanelList.
                              if (led == null)
                                   led = destPanel.FindAndAssignLocalStyleToLEDOutput(destPanel._panelPortDevice, destOverlay.PButton, cs.styleName);
                              // Parameters are copied only when the source had an LED at snapshot
                              // time. Otherwise the destination LED keeps whatever parameters it
                              // already had.
                              if (cs.cloneOfAssignedParameters != null)
                                   led.AssignStyleNameAndParameters(cs.cloneOfRCPButton.StyleName, cs.cloneOfAssignedParameters, cs.cloneOfAssignedParameterObjects);
                              if (led != null)
                                   led.UpdateRawExpression();
                         }
                         else
                         {
                              // The new button's class follows this panel's layout type. LCP
                              // panels and LCP profiles get LCPButton, RCP layouts and remote
                              // panels get RCPButton. Any other type creates nothing but still
                              // counts as modified.
                              switch (this.LayoutObjectType)
                              {
                                   case TallyConsoleApplication.LayoutObjectType.LCP_PANEL_LAYOUT_OBJECT:
                                        this.AssignNewButton(destPanel, destOverlay, new LCPButton(destPanel, destOverlay), cs);
                                        break;
                                   case TallyConsoleApplication.LayoutObjectType.LCP_PROFILE_LAYOUT_OBJECT:
                                        this.AssignNewButton(destPanel, destOverlay, new LCPButton(destPanel, destOverlay), cs);
                                        break;
                                   case TallyConsoleApplication.LayoutObjectType.RCP_LAYOUT_OBJECT:
                                   case TallyConsoleApplication.LayoutObjectType.REMOTE_CONTROL_PANEL:
                                        this.AssignNewButton(destPanel, destOverlay, new RCPButton(destPanel, destOverlay, null), cs);
                                        break;
                              }
                         }
                         op_modified = true;
                    }
               }
               // The session is flagged modified only when at least one button landed inside the
               // destination panel.
               if (op_modified)
                    frmTallySystem.SetModifiedSession(true, false);
          }

          // the same copy contructor is used to attach it into the source panel and into the destination panel
          // the protected methods here are used to reattach the operations
          private void AssignNewButton(_PanelObject destPanel, _ButtonOverlay dest, _PButton button, CloneButtonStruct srcButton)
          {
               // The style and profile are set before FindAndAssignLocalStyleToLEDOutput runs,
               // because that lookup reads button.Index and button.Group to name and style the
               // LED.
               button.ButtonStyleName = srcButton.cloneOfRCPButton.ButtonStyleName;
               button.AssignedProfile = srcButton.cloneOfRCPButton.AssignedProfile;
               CPanelLED led = destPanel.FindAndAssignLocalStyleToLEDOutput(destPanel._panelPortDevice, button, srcButton.styleName);

               // The overlay is marked assigned and the button is registered on the destination
               // panel before it is linked into its group and onto the overlay.
               dest.AssignButton();
               destPanel.panelButtons.Add(button);
               button.InsertIntoGroup(srcButton.cloneOfRCPButton.Group, srcButton.cloneOfRCPButton.PhysicalOrderIndex);
               dest.PButton = button;
               dest.PButton.AssignedProfile = srcButton.cloneOfRCPButton.AssignedProfile;
               dest.PButton.AssignedSource = srcButton.cloneOfRCPButton.AssignedSource;
               dest.PButton.AssignedTallyArea = srcButton.cloneOfRCPButton.AssignedTallyArea;

               // Parameter objects are copied only if the source LED had them. The %PN and %BT
               // placeholders are then rebound, so the copied expression points at the new button
               // and panel rather than the source ones.
               if (srcButton.cloneOfAssignedParameterObjects != null)
                    led.AssignStyleNameAndParameters(srcButton.cloneOfRCPButton.StyleName, srcButton.cloneOfAssignedParameters, srcButton.cloneOfAssignedParameterObjects);
               if (led != null)
                    this.ApplyPanelAndButtonObjectParameters(led.GetExpressionLevelParameters(), button);
               if (led != null)
                    led.UpdateRawExpression();
          }

          public void AddButton(_PButton button)
          {
               this.panelButtons.Add(button);
          }

          public void ApplyPanelAndButtonObjectParameters(DescriptiveExpression control, _PButton button)
          {
               // %PN and %BT are the expression placeholders for the panel and the button.
               control.ReassignParameter("%PN", new InputParameter(button.Panel, "RCPPanel"), true);
               control.ReassignParameter("%BT", new InputParameter(button, "RCPButton"), true);
          }

          // context menus
          #region DragAndDrop ContextMenu
          struct DragDropAssignment
          {
               public object dragDropReferences;
               public _PButton assignmentButton;
          }
          DragDropAssignment dragDropAssignment;
          /*
            * Assign all to an individual button in the physical order.  The remaining buttons to the right are assigned as spares
            * However, this really won't work for a group.  The assignment has to be to a specific button not a button and then all the others
            *----
            */
          private ContextMenuStrip GetDragDropContextMenuForGroup()
          {
               // A new menu is built on each call, and its handlers are wired to this panel.
               ContextMenuStrip pContextMenu = new ContextMenuStrip();
               pContextMenu.BackColor = System.Drawing.Color.GhostWhite;
               pContextMenu.ShowCheckMargin = false;
               pContextMenu.ShowImageMargin = false;

               pContextMenu.Items.Add("Assign &all items to each button in group order");
               pContextMenu.Items[0].Click += new EventHandler(RCPPanelObject_AssignAllToButtonsInGroup_Click);
               pContextMenu.Items.Add("Assign &each item to an individual button in group order");
               pContextMenu.Items[1].Click += new EventHandler(RCPPanelObject_AssignEachToButtonsInGroup_Click);
               pContextMenu.Items.Add("Assign all items &only to this button");
               pContextMenu.Items[2].Click += new EventHandler(RCPPanelObject_AssignSingleButton_Click);
               return pContextMenu;
          }

          private ContextMenuStrip GetDragDropContextMenuForSelection()
          {
               ContextMenuStrip pContextMenu = new ContextMenuStrip();
               pContextMenu.BackColor = System.Drawing.Color.GhostWhite;
               pContextMenu.ShowCheckMargin = false;
               pContextMenu.ShowImageMargin = false;

               pContextMenu.Items.Add("Assign &all items to each button in the selection");
               pContextMenu.Items[0].Click += new EventHandler(RCPPanelObject_AssignAllToButtonsInSelection_Click);
               pContextMenu.Items.Add("Assign &each item to an individual button in the selection");
               pContextMenu.Items[1].Click += new EventHandler(RCPPanelObject_AssignEachToButtonsInSelection_Click);
               pContextMenu.Items.Add("Assign all items &only to this button");
               pContextMenu.Items[2].Click += new EventHandler(RCPPanelObject_AssignSingleButton_Click);

               return pContextMenu;
          }
          #endregion
          #region Right Click Context Menu
          public virtual ContextMenuStrip GetRightClickContextMenu(_ButtonOverlay clickedOverlay = null)
          {
               ContextMenuStrip pContextMenu = new ContextMenuStrip();
               pContextMenu.BackColor = System.Drawing.Color.GhostWhite;
               pContextMenu.ShowCheckMargin = false;
               pContextMenu.ShowImageMargin = true;
               pContextMenu.Items.Add("Panel ID: " + this.ID.ToString());
               pContextMenu.Items.Add("Panel: " + this.GetRCPPanel().Name);
               pContextMenu.Items.Add(new ToolStripSeparator());
               ToolStripMenuItem pMenuGroup = (ToolStripMenuItem)pContextMenu.Items.Add("&Move to RCP Layout");
               // Moving needs another layout. The current layout is left out of the list.
               if (Tables.RCPLayoutList.Count > 1)
               {
                    foreach (RCPLayout item in Tables.RCPLayoutList)
                         if (item.Layout != this.panelObjectLayoutControl.LayoutSource)
                              pMenuGroup.DropDownItems.Add(item.Name).Click += new EventHandler(PanelObject_MoveToLayout_Click);
               }
               else
                    pMenuGroup.Enabled = false;

               pContextMenu.Items.Add("&Remove").Click += new EventHandler(CPanelObject_RemovePanel_Click);
               return pContextMenu;
          }

          public virtual void PanelObject_MoveToLayout_Click(object sender, EventArgs e)
          {
               // there may have to be some updating that takes place after a move
               // if there's an LED control that requires user-defined elements.
               // for right now, we'll just assume the this doesn't need any attention
               RCPLayout dest = Tables.GetRCPLayout(((ToolStripItem)sender).Text);
               if (dest != null)
               {
                    this.MoveToLayout(dest);
                    this.panelObjectLayoutControl.Invalidate();
               }
          }

          #endregion

          /* intent is to assign each of the multiple entries to each of the buttons in the group according to the physical order in which they are listed.  If there
          *	are more entries than buttons in the group, the extras are simply ignored
          * Intent is to use Key/Value Pair to store the key as the Index of the button, which remains unique even if we re-order the button, per the 
          * PhysicalOrderIndex value.  The value is the list of entries.  If there is only one entry, then the key is the PhysicalOrderIndex.
          * Gruesome algorithm: find the buttons in the group with the PhysicalOrderIndex value == Index of the entry in the list
          *		I'm assuming this is an optimum search over several layers, the costs of wading through the layers is still there
          * Intent is to compute an optimum scheme for iterating the layers + numbers of layers outside while iterating over a sesquence of counters
          * Actually, you know, this should be OK even for 1000s of buttons, but not in the drag-and-drop operation, which would typically update about 10 - 20 buttons at the most
          * and maybe during a panel reconstruction situation when the panel is re-assigned to an application
         */
          private void RCPPanelObject_AssignAllToButtonsInGroup_Click(object sender, EventArgs e)
          {
               AssignAllObjectsToEachButtonInGroup((List<TargetReferenceObject>)this.dragDropAssignment.dragDropReferences, this.dragDropAssignment.assignmentButton);
          }
          /* drag/drop has a similar context menu, only online to the selection */

          private void RCPPanelObject_AssignEachToButtonsInGroup_Click(object sender, EventArgs e)
          {
               this.AssignSingleObjectToEachButtonInGroup((List<TargetReferenceObject>)this.dragDropAssignment.dragDropReferences, this.dragDropAssignment.assignmentButton);
          }

          private void RCPPanelObject_AssignSingleButton_Click(object sender, EventArgs e)
          {
               this.panelObjectLayoutControl.AssignAllObjectsToSingleButton((List<TargetReferenceObject>)this.dragDropAssignment.dragDropReferences, this.dragDropAssignment.assignmentButton);
          }

          private void RCPPanelObject_AssignAllToButtonsInSelection_Click(object sender, EventArgs e)
          {
               this.panelObjectLayoutControl.AssignAllObjectsToEachButtonInSelection((List<TargetReferenceObject>)this.dragDropAssignment.dragDropReferences, this.dragDropAssignment.assignmentButton);
          }
          private void RCPPanelObject_AssignEachToButtonsInSelection_Click(object sender, EventArgs e)
          {
               this.panelObjectLayoutControl.AssignSingleObjectToEachButtonInSelection((List<TargetReferenceObject>)this.dragDropAssignment.dragDropReferences, this.dragDropAssignment.assignmentButton);
          }

          public void AssignSingleObjectToButton(List<TargetReferenceObject> referencedObjects, _ButtonOverlay assignedOverlay)
          {
               bool updateListView = false;
               int referenceObject = 0;

               // if the last assigned button is NULL, then auto assign in the current flow as long as there's no conflict
               if (assignedOverlay.PButton == null)  // no previous assignment
               {
                    StatusDeviceControlExpression c = null;
                    CPanelLED curLEDOutput;
                    // The default expression comes from the type of the first reference only. Only
                    // that reference is added as a parameter.
                    c = Tables.GetDefaultLEDExpression(referencedObjects[0].type);
                    if (c != null)
                         // we are not assigning any parameters, let's just assign the default style
                         if (updateListView = this.AssignControlExpressionToButton(assignedOverlay, c, true))
                         {
                              curLEDOutput = assignedOverlay.PButton.LEDOutputEntry;
                              curLEDOutput.GetExpressionLevelParameters().AddParameter(referencedObjects[0], NodeName.ConvertFromDragDropType(referencedObjects[0].type));
                              // refresh the expression to reflect the new assignment
                              curLEDOutput.UpdateRawExpression();
                              frmTallySystem.mainFormControl.UpdateTSIConfiguration(curLEDOutput, "AssignSingleObjectToButton");
                         }
               }
               else if (assignedOverlay.PButton.LEDOutputEntry != null)
               {
                    bool op_modified = assignedOverlay.PButton.LEDOutputEntry.GetExpressionLevelParameters().AddParameter(referencedObjects[referenceObject],
                            NodeName.ConvertFromDragDropType(referencedObjects[referenceObject].type));
                    // refresh the expression to reflect the new assignment
                    assignedOverlay.PButton.LEDOutputEntry.UpdateRawExpression();
                    if (op_modified)
                         frmTallySystem.mainFormControl.UpdateTSIConfiguration(assignedOverlay.PButton.LEDOutputEntry, "AssignSingleObjectToButton");
                    updateListView = true;
               }
               else
                    Trace.LogError("No LED output entry for button index " + assignedOverlay.Index.ToString() + ".  Cannot assign dragged-in parameter.");

               if (updateListView)
                    frmTallySystem.SetModifiedSession(true, false);
          }

          // need to add the parameter object to the LED expression
          public void AssignAllObjectsToEachButtonInGroup(List<TargetReferenceObject> referencedObjects, _PButton assignmentButton)
          {
               bool updateListView = false;
               RCPButtonGroup group = assignmentButton.Group;
               int referenceObject = 0;
               // Every button in the group receives every dropped reference. The configuration is
               // updated once per button.
               foreach (_PButton button in group.GetAssignedButtons())
               {
                    for (referenceObject = 0; referenceObject < referencedObjects.Count; referenceObject++)
                    {
                         if (button.LEDOutputEntry != null)
                         {

                              button.LEDOutputEntry.GetExpressionLevelParameters().AddParameter(referencedObjects[referenceObject],
                                   NodeName.ConvertFromDragDropType(referencedObjects[referenceObject].type));
                              // refresh the expression to reflect the new assignment
                              button.LEDOutputEntry.UpdateRawExpression();
                              updateListView = true;
                         }
                         else
                              Trace.LogError("No LED output entry for button index " + button.Index.ToString() + ".  Cannot assign dragged-in parameter.");
                    }
                    if (button.LEDOutputEntry != null)
                         frmTallySystem.mainFormControl.UpdateTSIConfiguration(button.LEDOutputEntry, "AssignAllObjectsToEachButtonInGroup");
               }
               if (updateListView)
                    frmTallySystem.SetModifiedSession(true, false);
          }
          public void AssignSingleObjectToEachButtonInGroup(List<TargetReferenceObject> referencedObjects, _PButton assignmentButton)
          {
               bool updateListView = false;
               RCPButtonGroup group = assignmentButton.Group;
               // now, iterate over the number of selected buttons and assign the number of parameter selections to those buttons
               // if we exceed the number of dragged-in objects, just leave the extra buttons unassigned
               for (int referenceObject = 0; (referenceObject < referencedObjects.Count) && (referenceObject < group.GetAssignedButtons().Count); referenceObject++)
               {
                    foreach (_PButton button in group.GetAssignedButtons())
                    {
                         // find the button with the current index
                         if (button.PhysicalOrderIndex == referenceObject)
                         {
                              if (button.LEDOutputEntry != null)
                              {
                                   button.LEDOutputEntry.GetExpressionLevelParameters().AddParameter(referencedObjects[referenceObject],
                                        NodeName.ConvertFromDragDropType(referencedObjects[referenceObject].type));
                                   // refresh the expression to reflect the new assignment
                                   button.LEDOutputEntry.UpdateRawExpression();
                                   frmTallySystem.mainFormControl.UpdateTSIConfiguration(button.LEDOutputEntry, "AssignSingleObjectToEachButtonInGroup");
                                   updateListView = true;
                                   break;
                              }
                              else
                              {
                                   Trace.LogError("No LED output entry for button index " + button.Index.ToString() + ".  Cannot assign dragged-in parameter.");
                                   break;
                              }
                         }
                    }
               }
               if (updateListView)
                    frmTallySystem.SetModifiedSession(true, false);
          }
          public void AssignAllObjectsToSingleButton(List<TargetReferenceObject> referencedObjects, _PButton assignmentButton)
          {
               bool updateListView = false;
               _PButton button = assignmentButton;
               for (int referenceObject = 0; referenceObject < referencedObjects.Count; referenceObject++)
               {
                    if (button.LEDOutputEntry != null)
                    {
                         button.LEDOutputEntry.GetExpressionLevelParameters().AddParameter(referencedObjects[referenceObject],
                              NodeName.ConvertFromDragDropType(referencedObjects[referenceObject].type));
                         // refresh the expression to reflect the new assignment
                         button.LEDOutputEntry.UpdateRawExpression();
                         frmTallySystem.mainFormControl.UpdateTSIConfiguration(button.LEDOutputEntry, "AssignAllObjectsToSingleButton");
                         updateListView = true;
                    }
                    else
                         Trace.LogError("No LED output entry for button index " + button.Index.ToString() + ".  Cannot assign dragged-in parameter.");
               }
               if (updateListView)
                    frmTallySystem.SetModifiedSession(true, false);
          }

          public virtual void CPanelObject_RemovePanel_Click(object sender, EventArgs e)
          {
               // Choosing No cancels the removal. Closing the dialog any other way continues.
               if (MessageBox.Show("Are you sure you want to remove the panel from the layout?", "Remove Panel",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
               this.OnRemove();
               // Removal casts to RCPPanelObject, so only RCP panels can be removed through this
               // path.
               this.panelObjectLayoutControl.RemovePanelFromLayout((RCPPanelObject)this);
               frmTallySystem.SetModifiedSession(true, false);
          }

          public override void OnRemove()
          {
               // The loop always takes element 0, because UnassignPanelButton removes it from
               // panelButtons.
               while (this.panelButtons.Count > 0)
                    this.UnassignPanelButton(this.panelButtons[0]);
               this.panelButtons.Clear();
               this.selectedButtons.Clear();
               for (int idx = 0; idx < Tables.controlPanelList.Count; idx++)
               {
                    if (Tables.controlPanelList[idx].ControlPanel == this.GetRCPPanel())
                    {
                         // remove every LED of the panel
                         while (Tables.controlPanelList[idx].PanelLEDs.Count > 0)
                         {
                              frmTallySystem.mainFormControl.RemoveTSIConfiguration(Tables.controlPanelList[idx].PanelLEDs[0], "OnRemove");
                              Tables.RemoveAt(Tables.controlPanelList[idx].PanelLEDs, 0);
                         }
                    }
               }
               frmTallySystem.mainFormControl.UpdateTreeListGPIOutputNames();
          }

          public override string ToString()
          {
               return "Panel: " + this.ID.ToString();
          }

          public override void MoveToLayout(LayoutTable layoutWall)
          {
               RCPLayout destLayout = (RCPLayout)layoutWall;
               LayoutGrid sourceGrid = this._cpLayout.Layout;
               // The panel is added and selected in the destination grid before the source grid
               // lets go of it, so it is never out of both grids.
               destLayout.Layout.AddLayoutObject(this, null);
               destLayout.Layout.SelectObject(this);
               this._cpLayout = destLayout;
               sourceGrid.SelectedObjects.Remove(this);
               sourceGrid.GridObjects.Remove(this);
          }

          #region Right Click Menu Options

          public class LCPGroupList
          {
               public List<LCPGroup> groupList = new List<LCPGroup>();

               /// <summary>
               /// Iteration skips null slots. index is left one past the returned group, so
               /// NextGroup continues from there. It returns null at the end of the list.
               /// </summary>
               public LCPGroup FirstGroup(ref int index)
               {
                    index = 0;
                    return this.NextGroup(ref index);
               }

               public LCPGroup NextGroup(ref int index)
               {
                    LCPGroup group = null;
                    while (group == null)
                    {
                         if (index >= groupList.Count)
                              return null;
                         if (groupList[index] == null)
                              index++;
                         else
                         {
                              group = this.groupList[index++];
                              return group;
                         }
                    }
                    return null;
               }

               public void Add(LCPGroup lcpGroup)
               {
                    // Each group keeps a reference to the shared list, so GroupIndex can find its
                    // own position. The reference is set even for a duplicate that is not added.
                    lcpGroup.groupList = groupList;
                    if (!groupList.Contains(lcpGroup))
                    {
                         groupList.Add(lcpGroup);
                         this.SetModifiedFlag();
                    }
               }

               enum ListCompareResult { UNKNOWN, SAME, INCLUDED, INTERSECTS, DISTINCT, EMPTY };

               public LCPGroup FindLcpGroup(_PanelObject panel, _ButtonOverlay btn)
               {
                    return FindLcpGroup(panel, null, btn);
               }

               public LCPGroup FindLcpGroup(_PanelObject panel, List<TargetReferenceObject> referencedObjects = null, _ButtonOverlay btn = null)
               {
                    LCPGroup newGroup;
                    LCPGroup.GroupType type;
                    /* check that all these objects are compatible, all destination or source, no mixtures */
                    int includedExcludedCount = 0, distinctOrIntersect = 0, emptyList = 0;
                    ListCompareResult lr = ListCompareResult.UNKNOWN;
                    List<int> removeList;
                    /* first, see if referenced objects source/destination */

                    if (referencedObjects != null)   // implies that the button is a member of the button group
                    {
                         DragDropObjectType referenceType = DragDropObjectType.UNKNOWN;
                         if (!LCPGroup.ValidateReferencedObjects(referencedObjects, ref referenceType))
                              return null;
                         type = LCPGroup.GetGroupType(referenceType);
                    }
                    else
                         type = LCPGroup.GroupType.NULL;        // Null list
                    /* we are going to iteratively sort over all of the existing groups, to which we are going to compare against the
                     * selected button list, and, to a lesser extent the dropped group.   We'll enumerate the list using the LCPGroup iterator, as clumsy as it gets
                     * Requirements:
                     *  For LCPGroups where buttons match, the underlying reference objects must also match
                     *  For LCPGroups where the buttons don't match, the underlying reference objects cannot match, it's assumed to be distinct
                     *  For LCPGroup lists that were not referenced by the buttons, we'll return if the groups match
                     *  
                     * Start by iterating over the list of groups, into which we might add
                    */
                    lr = ListCompareResult.UNKNOWN;
                    // The first group in an empty list is created untyped, even when resources
                    // were dropped. UpdateGroup sets its type later.
                    if (this.groupList.Count == 0)   // Empty group, empty list, so first group in the list
                    {
                         newGroup = new LCPGroup();
                         this.groupList.Add(newGroup);
                         this.SetModifiedFlag();
                         return newGroup;
                    }

                    removeList = new List<int>();

                    // Groups that intersect the selection are only collected here and removed
                    // after the loop. Removing from groupList while enumerating it throws
                    // InvalidOperationException. The early returns inside the loop do remove a
                    // group, but they leave the loop immediately.
                    foreach (LCPGroup group in this.groupList)
                    {
                         if (btn != null)
                              lr = this.ListCompare(group.ButtonList, btn);
                         else
                              lr = this.ListCompare(group.ButtonList, panel.selectedButtons);

                         switch (lr)
                         {
                              case ListCompareResult.EMPTY:
                                   emptyList++;
                                   break;
                              case ListCompareResult.SAME:
                              case ListCompareResult.INCLUDED:
                                   {
                                        // Without dropped resources, any group that already holds
                                        // the button or the whole selection is reused unchanged.
                                        if (type == LCPGroup.GroupType.NULL)
                                             return group;
                                        else if (group.groupType == LCPGroup.GroupType.NULL)
                                        {
                                             group.groupType = type;
                                             return group;
                                        }
                                        else if (group.groupType != type) // mismatch, forces a recreation and transfer across
                                        {
                                             this.groupList.Remove(group);
                                             newGroup = new LCPGroup();
                                             newGroup.groupType = type;
                                             this.groupList.Add(newGroup);

                                             this.RemoveItemsFromGroupList(removeList);

                                             this.SetModifiedFlag();
                                             return newGroup; // capture these referenced objects in this group
                                        }
                                        // Other possibilities - we don't have all the drop resources, and wewill not capture all of the buttons
                                        else
                                        {
                                             return group;
                                        }
                                   }
                              // A group that shares only part of the selection is discarded after
                              // the scan, so a button never belongs to two overlapping groups.
                              case ListCompareResult.INTERSECTS:   // set to null after compare against all so other group matched 
                                   removeList.Add(this.groupList.IndexOf(group));
                                   includedExcludedCount++;
                                   break;
                              case ListCompareResult.DISTINCT:
                                   distinctOrIntersect++;
                                   break;
                         }
                    }
                    this.RemoveItemsFromGroupList(removeList);

                    // A new group is created when any group was discarded or none overlapped. It
                    // is also created when every group compared as empty. Otherwise the result is
                    // null.
                    if (includedExcludedCount > 0 || distinctOrIntersect > 0)
                    {
                         newGroup = new LCPGroup();
                         newGroup.groupType = type;
                         this.groupList.Add(newGroup);
                         this.SetModifiedFlag();
                         return newGroup;
                    }
                    else if (emptyList == this.groupList.Count)
                    {
                         newGroup = new LCPGroup();
                         newGroup.groupType = type;
                         this.groupList.Add(newGroup);
                         this.SetModifiedFlag();
                         return newGroup;

                    }
                    return null;
               }

               private void RemoveItemsFromGroupList(List<int> removeList)
               {
                    // remove from the highest index down so the remaining indexes stay valid
                    for (int idx = removeList.Count - 1; idx >= 0; idx--)
                    {
                         this.groupList[removeList[idx]].Remove();
                         this.groupList.RemoveAt(removeList[idx]);
                         this.SetModifiedFlag();
                    }
               }

               public void RemoveGrp(LCPGroup grp)
               {
                    grp.ClearGroupButtons();
                    grp.Remove();
                    this.groupList.Remove(grp);
                    this.SetModifiedFlag();
               }

               // cannot create a new list, everything has to be done on the new allocated group
               private ListCompareResult ListCompare(List<LCPGroupButtonOverlay> buttonList, _ButtonOverlay bol)
               {
                    foreach (LCPGroupButtonOverlay btn in buttonList)
                         if (btn.assignedOverlay == bol) // same for both lists
                              return ListCompareResult.INCLUDED;
                    return ListCompareResult.DISTINCT;
               }

               /// <summary>
               /// count is the number of group buttons that are in the selection. An empty side
               /// gives EMPTY. Equal sizes with all matched give SAME. Some but not all of the
               /// selection in the group gives INTERSECTS. None gives DISTINCT. The selection
               /// entirely inside a larger group gives INCLUDED.
               /// </summary>
               private ListCompareResult ListCompare(List<LCPGroupButtonOverlay> buttonList, List<_ButtonOverlay> selected)
               {
                    int count = 0;
                    foreach (LCPGroupButtonOverlay btn in buttonList)
                         if (selected.Contains(btn.assignedOverlay))
                              count++;

                    if (selected.Count == 0 || buttonList.Count == 0)
                         return ListCompareResult.EMPTY;
                    if (selected.Count == buttonList.Count && count == buttonList.Count)
                         return ListCompareResult.SAME;
                    if (count > 0 && count < selected.Count)
                         return ListCompareResult.INTERSECTS;
                    if (count == 0)
                         return ListCompareResult.DISTINCT;
                    return ListCompareResult.INCLUDED;
               }

               public void SetModifiedFlag()
               {
                    frmTallySystem.SetModifiedSession(true, false);
               }
          }

          public class LCPGroupButtonOverlay
          {
               public _ButtonOverlay assignedOverlay;
               public int buttonID = -1;    // relative to 0 and written in the TSI file as is
          }

          // globals within defined scope, e.g. the left scroll button band must be visible to all buttons in the LCP group
          public class LCPGroupScroll
          {
               System.Timers.Timer _lcpGroupScrollTimer;
               bool _lcpGroupScrollTimerLockedOut = false;
               enum ScrollDirection { OFF, LEFT, RIGHT };
               ScrollDirection _scrollDirection;

               // mouse-enter button
               /// <param name="lcpButtonOverlay">LCPButtonOverlay that contains the group reference</param>
               public void ScrollLcpGroupStart(LCPButtonOverlay lcpButtonOverlay)
               {

                    LCPButton lcpButton = (LCPButton)lcpButtonOverlay.PButton;
                    // The leftmost button of the group scrolls left, the rightmost scrolls right,
                    // and any button in between starts no timer.
                    ScrollDirection newScrollDirection = (lcpButton.AssignedLcpGroup.ButtonIsFirst(lcpButton.Index)
                         ? ScrollDirection.LEFT : lcpButton.AssignedLcpGroup.ButtonIsLast(lcpButton.Index) ? ScrollDirection.RIGHT : ScrollDirection.OFF);

                    // Re-entering a button with the same direction while the timer runs keeps the
                    // running timer, so the scroll cadence is not reset on each mouse-enter.
                    if (newScrollDirection == this._scrollDirection && this._lcpGroupScrollTimer != null)
                    {
                         Trace.TraceEvent4("LCP SCroll timer running ");
                         return;
                    }

                    // After a click, automatic scrolling stays off until mouse-leave clears the
                    // lock in ScrollLcpGroupStop.
                    if (this._lcpGroupScrollTimerLockedOut)
                    {
                         Trace.TraceEvent4("LCP SCroll timer locked out ");
                         return;
                    }
                    // Any previous timer is stopped and disposed before a new one is made, so only
                    // one timer per LCPGroupScroll can fire.
                    if (this._lcpGroupScrollTimer != null)
                    {
                         this._lcpGroupScrollTimer.Stop();
                         this._lcpGroupScrollTimer.Dispose();
                         this._lcpGroupScrollTimer = null;
                    }
                    if (newScrollDirection == ScrollDirection.LEFT)
                    {
                         Trace.TraceEvent4("LCP Left Scroll started");
                         this._scrollDirection = newScrollDirection;
                         this._lcpGroupScrollTimer = new System.Timers.Timer();
                         // System.Timers.Timer raises Elapsed on a thread-pool thread, so
                         // ScrollLcpGroupLeft and ScrollLcpGroupRight run off the UI thread and
                         // must marshal any control access.
                         this._lcpGroupScrollTimer.Elapsed += new System.Timers.ElapsedEventHandler(lcpButtonOverlay.ScrollLcpGroupLeft);
                    }
                    else if (newScrollDirection == ScrollDirection.RIGHT)
                    {
                         Trace.TraceEvent4("LCP Right Scroll started");
                         this._scrollDirection = newScrollDirection;
                         this._lcpGroupScrollTimer = new System.Timers.Timer();
                         this._lcpGroupScrollTimer.Elapsed += new System.Timers.ElapsedEventHandler(lcpButtonOverlay.ScrollLcpGroupRight);
                    }
                    else
                    {
                         this._scrollDirection = ScrollDirection.OFF;
                         Trace.TraceEvent4("LCP No SCroll started");
                         return;
                    }
                    // The first step fires after 1 s. The scroll methods then change the interval
                    // to 500 or 2000 ms through ScrollLcpGroupInterval.
                    this._lcpGroupScrollTimer.Interval = 1000;
                    this._lcpGroupScrollTimer.Start();
               }

               // mouse-leave button
               public void ScrollLcpGroupStop()
               {
                    this._lcpGroupScrollTimerLockedOut = false;
                    if (this._lcpGroupScrollTimer != null)
                    {
                         this._lcpGroupScrollTimer.Stop();
                         this._lcpGroupScrollTimer.Dispose();
                         this._lcpGroupScrollTimer = null;
                         this._scrollDirection = ScrollDirection.OFF;
                    }
               }

               // mouse-click button - scroll once
               public void ScrollLcpGroupClick()
               {
                    // A click stops the timer without disposing it. Because _lcpGroupScrollTimer
                    // stays non-null, a later start in the same direction returns early until
                    // mouse-leave clears everything.
                    this._lcpGroupScrollTimerLockedOut = true;
                    if (this._lcpGroupScrollTimer != null)
                    {
                         this._lcpGroupScrollTimer.Stop();
                    }
               }

               public void ScrollLcpGroupInterval(int ms)
               {
                    if (this._lcpGroupScrollTimer != null)
                         this._lcpGroupScrollTimer.Interval = ms;
               }
          }

          /// <summary>
          /// A set of Buttons associated on a panel, which share the same set of resources (Source, Destination(Tally Area), Virtual Source, or Virtual Destination Tally Area
          /// The group reference may be a valid or invalid button.  In this event, it will have the group reference, but will not be part of the button list. 
          /// </summary>
          public class LCPGroup : _CPButtonGroup
          {
               public enum DropMode { INSERT, HEAD, TAIL, OVERWRITE, EXTEND };
               public enum GroupType { NULL = 0, SOURCE, DESTINATION };
               public List<LCPGroup> groupList;

               List<LCPGroupButtonOverlay> buttons = new List<LCPGroupButtonOverlay>();
               List<TargetReferenceObject> resources = new List<TargetReferenceObject>();
               public int resourceListStart = 0, buttonListStart = 0;
               public GroupType groupType = GroupType.NULL;
               public bool showSpareButton = false;

               public int LCPGroup_instance_no = -1;
               public static int LCPGroup_instance_count = 0;

               // resources without a name are given a default one (_SS<n> for sources, _TA<n> for tally areas)
               // until such time as they are explicitly assigned a name.
               private int defaultSrcNo = 0;
               private int defaultTallyAreaNo = 0;

               public LCPGroup()
               {
                    // LCPGroup numbers start at 0, because the counter is read before it is
                    // incremented.
                    this.LCPGroup_instance_no = LCPGroup_instance_count++;
               }
               // if these buttons and resources are going to be updated in a file layout system, then we cannot remove them on a resize operation
               // we need to try to find a way to keep them while resizing the row cols across ...
               public List<LCPGroupButtonOverlay> ButtonList
               {
                    get
                    {
                         return this.buttons;
                    }
                    set
                    {
                         this.buttons = value;
                    }
               }

               public List<TargetReferenceObject> ResourceList
               {
                    get
                    {
                         return this.resources;
                    }
                    set
                    {
                         this.resources = value;
                    }
               }

               /// <summary>
               /// Clears only the in-memory button and resource lists. The group stays in its
               /// owner's groupList, and the buttons keep their AssignedLcpGroup.
               /// </summary>
               public void Remove()
               {
                    // removing from the file sytem is not of any concern, only the buttons and resources held in memory
                    this.buttons.RemoveAll(item => true);

                    this.resources.RemoveAll(item => true);

                    this.SetModifiedFlag();
               }

               public int GroupIndex
               {
                    get
                    {
                         // Returns -1 when the group is not in groupList. Reading it before
                         // groupList is set throws NullReferenceException.
                         return this.groupList.IndexOf(this);
                    }
               }

               public void UpdateGroup(_PanelObject panel, _ButtonOverlay dropTargetbutton, List<TargetReferenceObject> referencedObjects = null, DropMode mode = LCPGroup.DropMode.INSERT)
               {
                    int btnIdx, i, groupIdx;
                    TargetReferenceObject reference = null;
                    // now locate the drop target button in the buttons list or the panel selected buttons list - if the button list is 0 length
                    // locate the button in the selection list.  Used to locate the current position of any dropped resources
                    if (this.buttons.Count == 0)
                         groupIdx = this.FindButtonSelectionListIndex(panel, dropTargetbutton);
                    else
                         groupIdx = this.FindButtonGroupListIndex(dropTargetbutton);

                    if (groupIdx < 0)
                         return;

                    btnIdx = 0;
                    // Buttons are added in selection order, so the selection order decides which
                    // resource each button shows. Buttons already in the group are skipped by
                    // UpdateGroupButton.
                    foreach (_ButtonOverlay btn in panel.selectedButtons)
                    {
                         this.UpdateGroupButton(panel, btnIdx++, btn.Index, btn);
                    }

                    // An empty resource list resets both windows to the start.
                    if (this.resources.Count == 0)
                         this.resourceListStart = this.buttonListStart = 0;
                    else
                    {
                         this.resourceListStart = this.FindResourceListStart();
                         this.buttonListStart = this.FindFirstButtonWithResourceAssigment();
                    }
                    // now find the dragged resource object list - if null, then we should ignore the argument
                    // build a list containing the drag/drop objects, else null if no drag/drop occurred
                    // Determine the reference object type and verify the list is the appropriate type - all items are drag/dropped on a class list
                    if (referencedObjects == null)
                         return;

                    // i.e. validate that all the items referenced are the same type - one type limit for a group, but not for an entire collection of groups
                    // referenceObjects[0].type is the object to be assigned to the drag-drop resource
                    DragDropObjectType referenceObject = DragDropObjectType.UNKNOWN;
                    // A drop that mixes resource types, or whose type differs from the group's
                    // established type, is ignored.
                    if (!LCPGroup.ValidateReferencedObjects(referencedObjects, ref referenceObject))
                         return;

                    // the second time through we drop a different group of resources
                    // reset the group type or check that it's a match against the current group, there should not be a mix in the same group
                    if ((this.groupType != GroupType.NULL) && (this.groupType != LCPGroup.GetGroupType(referenceObject)))
                         return;

                    if (this.groupType == GroupType.NULL)
                         this.groupType = LCPGroup.GetGroupType(referenceObject);

                    // overwrite the resource based on the groupIdx start - mixed mode/simple update, not drop aggregation, as we do have a GroupType valid
                    // groupType will always mimimally match the referencedObjects[0].type, because we determine that group type in GetGroupType
                    if (mode == DropMode.INSERT)  // if mode switch, else vanilla
                    {
                         // first overwrite
                         i = groupIdx;
                         btnIdx = 0;
                         // INSERT overwrites nothing. Each resource is inserted at window start +
                         // drop position + n. With start 0, drop on the second button (groupIdx 1)
                         // and two resources, they go in at 1 and 2 and push later entries right.
                         while (i < this.buttons.Count && btnIdx < referencedObjects.Count)
                         {
                              reference = CreateLCPGroupResource(referencedObjects[btnIdx]);
                              this.InsertResource(this.resources, this.resourceListStart + groupIdx + btnIdx++, reference, Utils.__FUNCTION__("UpdateGroup"), Utils.__LINE__());
                              i++;
                         }
                         // then insert, if there are more resources than buttons, don't expect this to cascade through
                         while (btnIdx < referencedObjects.Count)
                         {
                              reference = CreateLCPGroupResource(referencedObjects[btnIdx]);
                              this.InsertResource(this.resources, this.resourceListStart + groupIdx + btnIdx++, reference, Utils.__FUNCTION__("UpdateGroup"), Utils.__LINE__());
                         }
                    }
                    else if (mode == DropMode.OVERWRITE)
                    {
                         // overwrite only, regardless of extension or compression, so exactly the same as the INSERT method, except that we don't push the resources
                         i = groupIdx;
                         btnIdx = 0;
                         // OVERWRITE replaces entries from the drop position onward, then inserts
                         // any leftovers after them.
                         while (i < this.buttons.Count && btnIdx < referencedObjects.Count)
                         {
                              reference = CreateLCPGroupResource(referencedObjects[btnIdx]);

                              this.ReplaceResource(this.resources, resourceListStart + groupIdx + btnIdx++, reference, Utils.__FUNCTION__("UpdateGroup"), Utils.__LINE__());
                              i++;
                         }
                         // then insert, if there are more resources than buttons, don't expect this to cascade through
                         while (btnIdx < referencedObjects.Count)
                         {
                              reference = CreateLCPGroupResource(referencedObjects[btnIdx]);
                              this.InsertResource(this.resources, this.resourceListStart + groupIdx + btnIdx, reference, Utils.__FUNCTION__("UpdateGroup"), Utils.__LINE__());
                              btnIdx++;
                         }
                    }
                    else if (mode == DropMode.TAIL)
                    {
                         // TAIL appends after the current last entry, keeping the dropped order.
                         i = this.resources.Count;
                         btnIdx = 0;
                         while (btnIdx < referencedObjects.Count)
                         {
                              reference = CreateLCPGroupResource(referencedObjects[btnIdx++]);
                              this.resources.Insert(i, reference);
                              this.SetModifiedFlag();
                              i++;
                         }
                    }
                    else if (mode == DropMode.HEAD)
                    {
                         // first overwrite
                         i = 0;
                         btnIdx = 0;
                         // HEAD inserts at 0, 1, 2..., so the dropped block keeps its order in
                         // front of the existing entries.
                         while (btnIdx < referencedObjects.Count)
                         {
                              reference = CreateLCPGroupResource(referencedObjects[btnIdx++]);
                              this.resources.Insert(i, reference);
                              this.SetModifiedFlag();
                              i++;
                         }
                    }
                    // unselect the panel's selected buttons
                    panel.UnselectAllPanelButtons();
               }

               public void UpdateGroupButton(_PanelObject panel, int btnIdx, int btnID, _ButtonOverlay btn)
               {
                    // always insert or update, overwrites
                    if (this.FindButtonInGroup(btn) != null)    // now, we don't know which button is selected, so we don't know where to insert the ButtonOverlay
                         return;
                    LCPGroupButtonOverlay lcpBtnOverlay = new LCPGroupButtonOverlay();
                    // needed to capture the group and button attribtues for storing in the file
                    btn.LcpButtonType = _ButtonOverlay.LCPSpecialButtonType.NORMAL;
                    lcpBtnOverlay.assignedOverlay = btn;    // obtained from the panel selections
                    lcpBtnOverlay.buttonID = btnID;
                    // we do this in the new LCP object constructor
                    if (lcpBtnOverlay.assignedOverlay.PButton == null)
                         lcpBtnOverlay.assignedOverlay.PButton = new LCPButton(panel, lcpBtnOverlay.assignedOverlay);
                    lcpBtnOverlay.assignedOverlay.PButton.AssignedLcpGroup = this;
                    lcpBtnOverlay.assignedOverlay.AssignButton();
                    this.ReplaceButton(this.buttons, btnIdx, lcpBtnOverlay, Utils.__FUNCTION__("UpdateGroupButton"), TallyConsoleApplication.Utils.__LINE__());
               }
               // Note: buttons are not refreshed until all of the old and new buttons are combined and redrawn in LayoutObject.Panel
               public void UnassignGroupButton(_PanelObject panel, _ButtonOverlay btn)
               {
                    LCPGroupButtonOverlay lcpBtnOverlay = this.ButtonList.Find(item => item.assignedOverlay == btn);
                    if (lcpBtnOverlay == null)
                         return;
                    // The id is reset before the overlay link is cut, so a stale entry held
                    // elsewhere does not write out a real button number.
                    lcpBtnOverlay.buttonID = -1;    // relative to 0 in the drawing.  We have to update this during the redraw
                    // since the resize could add more buttons or delete buttons
                    lcpBtnOverlay.assignedOverlay.Selected = false;
                    // Throws if the overlay has lost its button, because the group link is cleared
                    // through PButton.
                    lcpBtnOverlay.assignedOverlay.PButton.AssignedLcpGroup = null;
                    lcpBtnOverlay.assignedOverlay = null;
                    this.ButtonList.Remove(lcpBtnOverlay);
                    this.SetModifiedFlag();
               }

               public void ClearGroupButtons()
               {
                    foreach (LCPGroupButtonOverlay btn in this.buttons)
                    {
                         // Null entries and unlinked entries are skipped. Entries are detached
                         // from the buttons, but the list itself is kept.
                         if (btn != null && btn.assignedOverlay != null)
                         {
                              btn.assignedOverlay.Selected = false;
                              btn.assignedOverlay.SelectedGroup = false;
                              btn.assignedOverlay.PButton.AssignedLcpGroup = null;
                         }
                    }
               }

               public bool MouseOverGroup(ref Point p)
               {
                    _ButtonOverlay curOverlay = null;
                    foreach (LCPGroupButtonOverlay btn in this.buttons)
                    {
                         if (btn != null && btn.assignedOverlay != null)
                         {
                              // The point returned is the group's first listed button, not the
                              // hovered one, so callers can anchor at the group's origin.
                              if (curOverlay == null)
                                   curOverlay = btn.assignedOverlay;
                              if (btn.assignedOverlay.MouseOverButton)
                              {
                                   p = new Point(curOverlay.Boundary.X, curOverlay.Boundary.Y);
                                   return true;
                              }
                         }
                    }
                    return false;
               }


               public void ScrollResourcesLeft(LCPGroupScroll s)
               {
                    // decrement list by the button list count - for normal buttons.  Discard the spare button
                    // Discard the spare button because it's only visible at the end of the list, not at the beginning

                    s.ScrollLcpGroupInterval(500);

                    // With an empty ButtonList the division in the next step throws
                    // DivideByZeroException, so this is only reached for groups that have at least
                    // one button.
                    this.resourceListStart -= this.ButtonList.Count;
                    this.showSpareButton = false;
                    // Scrolling back one page, then rounding the start up to a whole multiple of
                    // the button count so pages stay aligned. With 4 buttons: start 6 becomes 2,
                    // then (2+3)/4*4 = 4. Start 2 becomes -2, then (-2+3)/4*4 = 0. Start 0 becomes
                    // -4, then (-1)/4 truncates to 0, so the start never goes negative.
                    this.resourceListStart = ((this.resourceListStart + this.ButtonList.Count - 1) / this.ButtonList.Count) * this.ButtonList.Count;
               }

               public void ScrollSingleResource()
               {
                    // there's special case of just two resources - widows and orphans will need to remedy this
                    if (this.ResourceList.Count == 1)   // Interval stay the same
                    {                                   // switch between resource assignments - one per button if more than one is given
                         // A single resource toggles the start between 0 and 1. In state 1,
                         // ButtonAssignment shows the spare label, so the button flips between the
                         // resource and an empty slot.
                         if (this.resourceListStart == 0)
                              this.resourceListStart++;
                         else
                              this.resourceListStart = 0;
                    }
               }

               public void ScrollResourcesRight(LCPGroupScroll s)
               {
                    bool deltaInterval = (this.ButtonList.Count == 1 && this.ResourceList.Count > 1);

                    // Scrolling forward one page, wrapping past the end of the list. With 3
                    // buttons and 10 resources, start 9 becomes (9+3) % 10 = 2. An empty
                    // ResourceList throws DivideByZeroException here.
                    this.resourceListStart = (this.resourceListStart + this.ButtonList.Count) % this.ResourceList.Count;

                    if (!this.showSpareButton)              // when true, we are pushing beyond the spare button
                    {
                         // The spare slot is shown once the last visible button reaches or passes
                         // the last resource. With 3 buttons and 10 resources, start 8 gives 8+3-1
                         // = 10 >= 9, so it is true.
                         this.showSpareButton = (this.resourceListStart + this.ButtonList.Count - 1) >= (this.ResourceList.Count - 1);
                         // The timer runs at 500 ms while paging. It slows to 2000 ms when the end
                         // of the list, with the spare slot, comes into view, unless the group has
                         // a single button cycling several resources.
                         s.ScrollLcpGroupInterval((deltaInterval || !this.showSpareButton) ? 500 : 2000); // if we are showing the last few buttons, then slow the frequency down
                    }
                    else
                    {
                         if (this.ButtonList.Count == 1 && this.ResourceList.Count > 1)
                         {
                              // A single button cycling several resources alternates between the
                              // spare position and resource 0, using the long interval on the
                              // spare and the short one on the way back.
                              if (this.resourceListStart > 0)
                              {
                                   this.resourceListStart = 0;
                                   this.showSpareButton = false;
                                   s.ScrollLcpGroupInterval(500);
                              }
                              else
                              {
                                   // Start value that puts the spare slot on the last button. With
                                   // 10 resources and 3 buttons the start is 8, so the first two
                                   // buttons show resources 8 and 9 and the last shows "[ ]".
                                   this.resourceListStart = this.ResourceList.Count + 1 - this.ButtonList.Count;
                                   s.ScrollLcpGroupInterval(2000);
                              }
                         }
                         else
                              this.resourceListStart = this.ResourceList.Count + 1 - this.ButtonList.Count;  // the normal resource list use is to add +1 for the spare button
                    }
               }

               public bool ButtonIsFirst(int buttonIndex)
               {
                    // 1000 is a starting upper bound, so button indexes of 1000 or more are never
                    // reported as first.
                    int first = 1000;
                    // A single-button group is never "first" but always "last" (see ButtonIsLast),
                    // so hovering it always starts right scrolling.
                    if (this.ButtonList.Count == 1)
                         return false;
                    foreach (LCPGroupButtonOverlay tmp in this.ButtonList)
                         first = Math.Min(first, tmp.assignedOverlay.PButton.Index);
                    return buttonIndex == first;
               }
               public bool ButtonIsLast(int buttonIndex)
               {
                    int last = -1;
                    if (this.ButtonList.Count == 1)
                         return true;
                    foreach (LCPGroupButtonOverlay tmp in this.ButtonList)
                         last = Math.Max(last, tmp.assignedOverlay.PButton.Index);
                    return buttonIndex == last;
               }

               public LCPButtonOverlay GetFirstButton()
               {
                    // Same 1000 bound as ButtonIsFirst. Returns null for an empty group. The cast
                    // requires every member overlay to be an LCPButtonOverlay.
                    int first = 1000;
                    LCPButtonOverlay retButton = null;
                    foreach (LCPGroupButtonOverlay tmp in this.ButtonList)
                    {
                         if (tmp.assignedOverlay.PButton.Index < first)
                         {
                              retButton = (LCPButtonOverlay)tmp.assignedOverlay;
                              first = tmp.assignedOverlay.PButton.Index;
                         }
                    }
                    return retButton;
               }

               public LCPButtonOverlay GetLastButton()
               {
                    // Returns null for an empty group. Otherwise it returns the member whose
                    // button has the highest panel index.
                    int last = -1;
                    LCPButtonOverlay retButton = null;
                    foreach (LCPGroupButtonOverlay tmp in this.ButtonList)
                    {
                         if (tmp.assignedOverlay.PButton.Index > last)
                         {
                              retButton = (LCPButtonOverlay)tmp.assignedOverlay;
                              last = tmp.assignedOverlay.PButton.Index;
                         }
                    }
                    return retButton;
               }

               public bool ButtonAssigned(int btnIdx)
               {
                    // The predicate dereferences assignedOverlay.PButton, so every entry in
                    // buttons must be non-null with an assigned button.
                    return this.buttons.Find(item => item.assignedOverlay.PButton.Index == btnIdx) != null;
               }

               public string ButtonAssignment(int btnIdx)
               {
                    try
                    {
                         // btnIdx are the logical indexes from 0.. of each button in the group
                         LCPGroupButtonOverlay lcpButtonOverlay = this.buttons.Find(item => item.assignedOverlay.PButton.Index == btnIdx);
                         if (lcpButtonOverlay == null)
                              return null;
                         int i = this.buttons.IndexOf(lcpButtonOverlay);

                         // One resource with start 1 is the toggle state set by
                         // ScrollSingleResource, shown as an empty spare label.
                         if ((this.ResourceList.Count == 1) && (this.resourceListStart == 1))
                              return "[ ]";   // the spare button case, only works in the two-resource/one button case
                         // Start equal to Count+1-ButtonCount is the spare position set by
                         // ScrollResourcesRight. Only the highest-indexed button shows the empty
                         // label.
                         if ((this.resourceListStart == this.ResourceList.Count + 1 - this.ButtonList.Count) && this.ButtonIsLast(lcpButtonOverlay.assignedOverlay.PButton.Index))
                              return "[ ]";	// the spare button case, implies that resources continue to scroll into the spare button position, regardless of their residence in the resource list

                         // Positions past the end of the resource list, and null holes in it, show
                         // no label.
                         if (this.resourceListStart + i >= this.resources.Count)
                              return null;

                         if (this.resources[this.resourceListStart + i] != null)
                              return this.resources[this.resourceListStart + i].ButtonName;

                         return null;
                    }
                    catch (Exception)
                    {
                         return null;
                    }
               }

               public string ButtonAssignment(_ButtonOverlay bol)
               {
                    LCPGroupButtonOverlay lcpButtonOverlay = this.buttons.Find(item => item.assignedOverlay == bol);
                    if (lcpButtonOverlay == null)
                         return null;
                    int i = this.buttons.IndexOf(lcpButtonOverlay);
                    if (this.resourceListStart > i)
                         return null;
                    return this.resources[i].reference.ToString();
               }

               public string ButtonAssignment(LCPGroupButtonOverlay bol)
               {
                    LCPGroupButtonOverlay lcpButtonOverlay = this.buttons.Find(item => item == bol);
                    if (lcpButtonOverlay == null)
                         return null;
                    int i = this.buttons.IndexOf(lcpButtonOverlay);
                    if (this.resourceListStart > i)
                         return null;
                    return this.resources[i].reference.ToString();
               }

               // pried apart the two sets with two methods - the one for buttons and the other for the list of resources
               // resource capture indexes into a file when assigning controls with Set methods.
               // the buttons, however, are far more dynamic.  While you select them, the indexes change as they are added
               // to the group.  They form the drawing as well as a small set of subsidiary conditionals.
               private void UpdateList<T>(List<T> list, int index)
               {
                    // Pads the list with null entries up to and including index, so the later
                    // indexer or Insert call is in range. With 2 entries and index 4, three nulls
                    // are added, giving a Count of 5.
                    while (index >= list.Count)
                    {
                         list.Add((T)(object)null);
                         this.SetModifiedFlag();
                         Utils.WriteDebugOutput32(string.Format("{0}:{1} idx={2} newcnt={3} ", Utils.__FUNCTION__("UpdateList"), Utils.__LINE__(), index, list.Count), true);
                    }
               }

               private string ButtonResourceName(LCPGroupButtonOverlay btn)
               {
                    return this.ButtonAssignment(btn);
               }

               public void ReplaceButton(List<LCPGroupButtonOverlay> list, int index, LCPGroupButtonOverlay btn, string fnc, string line)
               {
                    // Format argument {2}, the index, is not printed. Also, ButtonResourceName
                    // indexes resources at the button's position, which can throw for a button not
                    // yet in the list.
                    Utils.WriteDebugOutput32(string.Format("{0}:{1} ID={3} res={4} ", fnc, line, index, btn.buttonID, this.ButtonResourceName(btn)), true);
                    this.UpdateList<LCPGroupButtonOverlay>(list, index);
                    // A new LCPGroupButtonOverlay is always a different object, so a replacement
                    // through UpdateGroupButton always flags the session modified.
                    if (list[index] != btn)
                         this.SetModifiedFlag();
                    list[index] = btn;
               }

               public TargetReferenceObject DefaultResource(DragDropObjectType ResourceType, string resourceName = null)
               {
                    TargetReferenceObject ret = new TargetReferenceObject();
                    if (ResourceType == DragDropObjectType.SOURCE)
                    {
                         // Each group numbers its own placeholders: the first unnamed source is
                         // _SS1, the next _SS2. Tally areas count separately. Other types return
                         // an empty reference with UNKNOWN type.
                         string srcName = (resourceName != null) ? resourceName : "_SS" + (++this.defaultSrcNo).ToString();
                         ret.reference = new Source() { Name = srcName };
                         ret.target = srcName;
                         ret.type = ResourceType;
                         ret.lcpPlaceholder = true;
                    }
                    else if (ResourceType == DragDropObjectType.TALLY_AREA)
                    {
                         string dstName = (resourceName != null) ? resourceName : "_TA" + (++this.defaultTallyAreaNo).ToString();
                         ret.reference = new TallyArea { Name = dstName };
                         ret.target = dstName;
                         ret.type = ResourceType;
                         ret.lcpPlaceholder = true;
                    }
                    return ret;
               }

               public void InsertResource(_ButtonOverlay btn)
               {
                    LCPGroupButtonOverlay lcpButtonOverlay = this.ButtonList.Find(item => item.assignedOverlay == btn);
                    int btnIdx = this.ButtonList.IndexOf(lcpButtonOverlay);
                    // The list is padded up to resIdx before the insert. A button missing from
                    // the group gives btnIdx -1 and inserts one slot before the window start.
                    int resIdx = this.resourceListStart + btnIdx;
                    TargetReferenceObject res = this.DefaultResource(GetResourceType(this.groupType));
                    this.InsertResource(this.resources, resIdx, res, Utils.__FUNCTION__("InsertResource"), Utils.__LINE__());
               }

               public void DeleteResource(_ButtonOverlay btn)
               {
                    LCPGroupButtonOverlay lcpButtonOverlay = this.ButtonList.Find(item => item.assignedOverlay == btn);
                    int btnIdx = this.ButtonList.IndexOf(lcpButtonOverlay);
                    int resIdx = this.resourceListStart + btnIdx;

                    // we can assume that even in long lists, resources will be located at the end of the list, not in the middle
                    if (resIdx >= this.ResourceList.Count)
                         return;
                    this.ResourceList.RemoveAt(resIdx);
                    this.SetModifiedFlag();
                    // we can have holes in the list, and rather than removing them, we'll rely on
                    // consolidating the list when saving it to the TSI file, much like button re-ordering / placement
               }
               protected void InsertResource(List<TargetReferenceObject> list, int index, TargetReferenceObject res, string fnc, string line)
               {
                    Utils.WriteDebugOutput32(string.Format("{0}:{1} idx={2} res={3} ", fnc, line, index, res.target), true);
                    this.UpdateList<TargetReferenceObject>(list, index);
                    // After padding, Insert shifts the existing entry at index one place right.
                    // With Count 5 and index 4, the new resource sits at 4 and a null padding slot
                    // moves to 5.
                    list.Insert(index, res);
                    // Trailing nulls left by the padding are trimmed off. The loop assumes the
                    // list is not all null, since the inserted res must itself be non-null to stop
                    // it.
                    while (list[list.Count - 1] == null) // handles deletion at the end of a list when there are no more new entries to spend index slots over the delete
                         list.RemoveAt(list.Count - 1);
                    this.SetModifiedFlag();
               }

               protected void ReplaceResource(List<TargetReferenceObject> list, int index, TargetReferenceObject res, string fnc, string line)
               {
                    Utils.WriteDebugOutput32(string.Format("{0}:{1} idx={2} res={3} ", fnc, line, index, res.target), true);
                    this.UpdateList<TargetReferenceObject>(list, index);
                    // The modified flag is raised only when a different object is stored. The
                    // public overload below stores without flagging.
                    if (list[index] != res)
                         this.SetModifiedFlag();
                    list[index] = res;
               }

               public void ReplaceResource(int index, TargetReferenceObject res, string fnc, string line)
               {
                    Utils.WriteDebugOutput32(string.Format("{0}:{1} idx={2} res={3} ", fnc, line, index, res.target), true);
                    this.UpdateList<TargetReferenceObject>(this.resources, index);
                    this.resources[index] = res;
               }

               private LCPGroupButtonOverlay CreateLCPGroupButtonOverlay(_ButtonOverlay btnoverlay)
               {
                    return new LCPGroupButtonOverlay() { assignedOverlay = btnoverlay };
               }

               // currently, we don't have a mode where we assign from one group to another - that will get complicated.
               // we'll have the modes - adding to the tail, adding to the front, replacing the current content with the new content
               // when we drag to an empty list and so on.
               private TargetReferenceObject CreateLCPGroupResource(TargetReferenceObject res)
               {
                    // if this in the file system, we would need to track the state of the resource, e.g. if new to the file, if name changed
                    // if we swap a button for a resource and so on - this just isn't worth the headache, especially when we can simply
                    // track the state of the list and flush it to the file when we shut down the application or save the tsi file. 
                    return res;
               }

               public LCPGroupButtonOverlay FindButtonInGroup(_ButtonOverlay button)
               {
                    foreach (LCPGroupButtonOverlay btn in this.buttons)
                    {
                         // Matching is by panel Index rather than by reference. A null overlay in
                         // a non-null entry throws.
                         if (btn != null && btn.assignedOverlay.Index == button.Index)
                              return btn;
                    }
                    return null;
               }

               public bool FindSelectedButtons()
               {
                    for (int i = 0; i < this.buttons.Count; i++)
                         if (this.buttons[i].assignedOverlay.Selected)
                              return true;
                    return false;
               }

               // this is called when we add a resource to the group, but there are no existing entries in the group
               protected int FindButtonSelectionListIndex(_PanelObject panel, _ButtonOverlay button)
               {
                    for (int i = 0; i < panel.selectedButtons.Count; i++)
                    {
                         if (panel.selectedButtons[i].Index == button.Index)
                              return i;
                    }
                    return -1;
               }

               // this is called when we have already added buttons with resources
               protected int FindButtonGroupListIndex(_ButtonOverlay button)
               {
                    for (int i = 0; i < this.buttons.Count; i++)
                    {
                         if (this.buttons[i].assignedOverlay.Index == button.Index)
                              return i;
                    }
                    return -1;
               }
               // no real purpose in having a complex mode, where we have an existing start (for now)
               // turn this into an inline, but keep it there in case we elect to do something window based later
               private int FindResourceListStart()
               {
                    return this.resourceListStart;
               }

               // the default is to use the first button and the first resource - N.B. no implicit support for widows and orphans at this point, we want to 
               // allow the completed part of the group object column to move with the group, and to make that scrolling (60 Hz) as fast as we can
               // the buttons are subject to physical ordering
               private int FindFirstButtonWithResourceAssigment()
               {
                    // if the button is edited as a set, and reassigned after the name as it's moved around, then the
                    // order may well shift inappropriately.  find the lowest number for a button in the list, as a start.
                    return 0;
               }

               /// <summary>
               /// Iteration skips null slots and leaves index one past the returned button.
               /// </summary>
               public LCPGroupButtonOverlay FirstButton(ref int index)
               {
                    index = 0;
                    return this.NextButton(ref index);
               }

               public LCPGroupButtonOverlay NextButton(ref int index)
               {
                    LCPGroupButtonOverlay group = null;
                    while (group == null)
                    {
                         if (index >= this.buttons.Count)
                              return null;
                         if (this.buttons[index] == null)
                              index++;
                         else
                         {
                              group = this.buttons[index++];
                              return group;
                         }
                    }
                    return null;
               }


               // Resource iterators
               public TargetReferenceObject FirstResource(ref int index)
               {
                    index = 0;
                    return this.NextResource(ref index);
               }

               /// <summary>
               /// Iteration skips null holes and leaves index one past the returned resource.
               /// </summary>
               public TargetReferenceObject NextResource(ref int index)
               {
                    TargetReferenceObject resource = null;
                    while (resource == null)
                    {
                         if (index >= this.resources.Count)
                              return null;
                         if (this.resources[index] == null)
                              index++;
                         else
                         {
                              resource = this.resources[index++];
                              return resource;
                         }
                    }
                    return null;
               }

               public static bool ValidateReferencedObjects(List<TargetReferenceObject> referencedObjects, ref DragDropObjectType type)
               {
                    foreach (TargetReferenceObject curReferencedObject in referencedObjects)
                    {
                         // The first element fixes the type. An empty list passes and leaves the
                         // type UNKNOWN.
                         if (type == DragDropObjectType.UNKNOWN)
                              type = curReferencedObject.type;
                         else if (type != curReferencedObject.type)
                         {
                              Utils.WriteErrorLog("Invalid resource list selection ", Utils.__FUNCTION__("ValidateReferencedObjects"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
                              return false;
                         }
                    }
                    return true;
               }

               public static GroupType GetGroupType(DragDropObjectType resourceType)
               {
                    switch (resourceType)
                    {
                         case DragDropObjectType.SOURCE:
                              return GroupType.SOURCE;
                         case DragDropObjectType.TALLY_AREA:
                              return GroupType.DESTINATION;
                    }
                    // Only sources and tally areas map to a group type. Everything else maps to
                    // NULL.
                    return GroupType.NULL;
               }
               public static DragDropObjectType GetResourceType(GroupType groupType)
               {
                    switch (groupType)
                    {
                         case GroupType.DESTINATION:
                              return DragDropObjectType.TALLY_AREA;
                         case GroupType.SOURCE:
                              return DragDropObjectType.SOURCE;
                         case GroupType.NULL:
                         default:
                              return DragDropObjectType.UNKNOWN;
                    }
               }

               // the model here is that we've validated the drop and given the user the option of inserting in the end of the list, first of the list, at the position of the drag,
               // etc.  then the right button context menu is up for the panel and we need to create the LCP group drop cases that fits where baseRef is connected into the LCPGroup object.
               #region Right Click Menu
               private ContextMenuStrip GetDragDropContextMenuForLcpGroup()
               {
                    ContextMenuStrip pContextMenu = new ContextMenuStrip();
                    pContextMenu.BackColor = System.Drawing.Color.GhostWhite;
                    pContextMenu.ShowCheckMargin = false;
                    pContextMenu.ShowImageMargin = false;

                    pContextMenu.Items.Add("Insert into &group");
                    pContextMenu.Items.Add("Insert at &start of group");
                    pContextMenu.Items.Add("Insert at &end of group");
                    pContextMenu.Items.Add("&Overwrite existing resources");
                    pContextMenu.Items.Add("Extend group to &include new resources");
                    pContextMenu.Items.Add("&Contract group to including only the new resources");

                    pContextMenu.Items[0].Click += new EventHandler(this.LCPPanelObject_InsertIntoGroup_Click);
                    pContextMenu.Items[1].Click += new EventHandler(this.LCPPanelObject_InsertAtStartOfGroup_Click);
                    pContextMenu.Items[2].Click += new EventHandler(this.LCPPanelObject_InsertAtEndOfGroup_Click);
                    pContextMenu.Items[3].Click += new EventHandler(this.LCPPanelObject_OverwriteExistingResources_Click);
                    pContextMenu.Items[4].Click += new EventHandler(this.LCPPanelObject_ExtendGroupToIncludeNewResources_Click);
                    pContextMenu.Items[5].Click += new EventHandler(this.LCPPanelObject_ContractGroupToIncludeOnlyNewResources_Click);
                    return pContextMenu;
               }

               private void LCPPanelObject_InsertIntoGroup_Click(object sender, EventArgs e)
               {
               }

               private void LCPPanelObject_InsertAtStartOfGroup_Click(object sender, EventArgs e)
               {
               }

               private void LCPPanelObject_InsertAtEndOfGroup_Click(object sender, EventArgs e)
               {
               }

               private void LCPPanelObject_OverwriteExistingResources_Click(object sender, EventArgs e)
               {
               }

               private void LCPPanelObject_ExtendGroupToIncludeNewResources_Click(object sender, EventArgs e)
               {
               }

               private void LCPPanelObject_ContractGroupToIncludeOnlyNewResources_Click(object sender, EventArgs e)
               {
               }
               #endregion
               public void SetModifiedFlag()
               {
                    frmTallySystem.SetModifiedSession(true, false);
               }

               public void AssignResourcesToPage(List<_ButtonOverlay> selected = null)
               {
                    int btnIdx, resIdx;
                    int first = -1;
                    // Finds the last selected button inside the visible window. Buttons beyond the
                    // end of the resources are not examined.
                    for (btnIdx = 0, resIdx = this.resourceListStart; btnIdx < this.buttons.Count && resIdx < this.ResourceList.Count; btnIdx++, resIdx++)
                    {
                         if (this.ButtonList[btnIdx].assignedOverlay.Selected)
                              first = btnIdx;
                    }
                    // nothing translates, so we start with the first selected object in the current view
                    if (first == -1)
                         return;

                    // Every button after that one gets a fresh default placeholder inserted at its
                    // window position.
                    first++;    // at the first empty button in the button list
                    while (first < this.buttons.Count)    // should satisfy  this.resources.Count < this.resourceListStart + first + 1
                    {
                         InsertResource(this.resources, this.resourceListStart + first, this.DefaultResource(GetResourceType(this.groupType)), null, Utils.__LINE__());
                         first++;
                    }
               }
          }
          #endregion
     }
}
