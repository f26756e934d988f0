/*
 * A Windows Forms layout control that paints a grid of control-panel objects (RCP panels, LCP
 * panels and LCP profiles) and assigns dragged-in reference objects to panel buttons. It also
 * stores state for button moves, hover highlighting and group re-ordering. Painting first sets the
 * hover highlight on every panel and lets the base class draw the grid. It then adds either a
 * hover information box or the re-order instructions. The assignment methods walk
 * LayoutSource.GridObjects and gather each panel's selected button overlays. They add objects as
 * parameters to each button's LED output entry, push a configuration update for each change and
 * then flag the session as modified. The RCP and LCP layout accessors share one field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using StackExchange.Redis;
using Newtonsoft.Json;
using System.Net.Sockets;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Extends MonitorWallControl, which supplies LayoutSource and the base paint and key handling.
	/// Every member here that reads LayoutSource checks it for null, except
	/// DisplayButtonInformationOverlay, which is reached only from inside OnPaint's check, and
	/// RemovePanelFromLayout.
	/// </summary>
	public class CPLayoutControl : MonitorWallControl
	{
		/// <summary>
		/// This class only stores this value, through InDraggingButtonsMode.
		/// </summary>
		private bool _dragButtonsMode;
		/// <summary>
		/// The source and destination panels and overlays of a button move; this class only stores
		/// them through the Move* properties.
		/// </summary>
		private _PanelObject _moveToPanel;
		private _PanelObject _moveFromPanel;
		private _ButtonOverlay _moveToOverlay;
		private _ButtonOverlay _moveFromOverlay;
		private Point _moveMouseLocation;
		/// <summary>
		/// Read by OnPaint: when it is non-null, every RCP and LCP panel highlights the buttons
		/// assigned to this group, and otherwise clears that highlight.
		/// </summary>
		private _CPButtonGroup _mouseOverGroup;
		private bool _mouseOverSelection;
		private bool dragOverFlag;
		private bool dragOverRCPMacro;
		/// <summary>
		/// While this flag is true, OnPaint draws the re-order instructions using
		/// _reorderGroup.Name, so _reorderGroup must be set before the flag is raised.
		/// </summary>
		private bool _reorderGroupFlag;
		private _CPButtonGroup _reorderGroup;
		/// <summary>
		/// A single field serves both the RCP and the LCP layout getters and setters, so whichever
		/// layout was set last is the current one.
		/// </summary>
		private _CPLayout _layoutWall;

		/// <summary>
		/// Raised by each constructor and copied into the instance number, so numbering starts at
		/// 1: the first control gets 1, the second gets 2.
		/// </summary>
		public static int CPLayoutControl_instance_count;
		public int CPLayoutControl_instance_no;

		public void SetCurrentLCPLayout(LCPLayout wall)
		{
			LayoutWall = wall;
		}

		/// <summary>
		/// The stored layout must be an LCPLayout or null; an RCPLayout stored through
		/// SetCurrentRCPLayout makes this cast throw InvalidCastException.
		/// </summary>
		public LCPLayout GetCurrentLCPLayout()
		{
			return (LCPLayout)LayoutWall;
		}

		/// <summary>
		/// A linear scan in grid order that returns the first LCP panel object whose panel compares
		/// equal with ==. It returns null when there is no layout source or no match.
		/// </summary>
		public LCPPanelObject GetLCPPanelObject(LCPDevice lcpDevice)
		{
			if (LayoutSource != null)
			{
				foreach (LayoutObject o in LayoutSource.GridObjects)
				{
					if (o is LCPPanelObject)
					{
						LCPPanelObject lcppo = (LCPPanelObject)o;
						if (lcppo.GetLCPPanel() == lcpDevice)
						{
							return lcppo;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The same first-match scan, keyed on the profile object's Profile; it returns null when
		/// nothing matches.
		/// </summary>
		public LCPProfileObject GetLCPProfileObject(LCPProfile profile)
		{
			if (LayoutSource != null)
			{
				foreach (LayoutObject o in LayoutSource.GridObjects)
				{
					Utils.Breakpoint();
					if (o is LCPProfileObject)
					{
						LCPProfileObject lcpo = (LCPProfileObject)o;
						if (lcpo.Profile == profile)
						{
							return lcpo;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Starts as a copy of the GenericTypographic settings; its flags are replaced in the
		/// constructor, and only the re-order instruction text uses it.
		/// </summary>
		private StringFormat verticalCenter = new StringFormat(StringFormat.GenericTypographic);

		public CPLayoutControl()
		{
			// Assigning FormatFlags replaces the flags copied from GenericTypographic rather than
			// adding to them.
			verticalCenter.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces;
			// The chained assignment raises the shared count first and then copies the new value
			// into this instance.
			CPLayoutControl_instance_no = CPLayoutControl_instance_count = CPLayoutControl_instance_count + 1;
		}

		/// <summary>
		/// This constructor does not chain to the parameterless one, so it repeats the same flag
		/// and numbering setup.
		/// </summary>
		public CPLayoutControl(System.ComponentModel.IContainer container) : base(container)
		{
			verticalCenter.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces;
			CPLayoutControl_instance_no = CPLayoutControl_instance_count = CPLayoutControl_instance_count + 1;
		}

		#region Button Move Properties

		/// <summary>
		/// The properties below are plain pass-throughs to the fields above and do no validation.
		/// </summary>
		public bool InDraggingButtonsMode
		{
			get { return _dragButtonsMode; }
			set { _dragButtonsMode = value; }
		}

		public _PanelObject MoveButtonsToPanel
		{
			get { return _moveToPanel; }
			set { _moveToPanel = value; }
		}
		public _PanelObject MoveButtonsFromPanel
		{
			get { return _moveFromPanel; }
			set { _moveFromPanel = value; }
		}
		public _ButtonOverlay MoveButtonsToOverlay
		{
			get { return _moveToOverlay; }
			set { _moveToOverlay = value; }
		}
		public _ButtonOverlay MoveButtonsFromOverlay
		{
			get { return _moveFromOverlay; }
			set { _moveFromOverlay = value; }
		}
		public Point MoveMouseLocation
		{
			get { return _moveMouseLocation; }
			set { _moveMouseLocation = value; }
		}

		#endregion

		public _CPButtonGroup MouseOverGroup
		{
			get { return _mouseOverGroup; }
			set { _mouseOverGroup = value; }
		}
		public bool MouseOverSelection
		{
			get { return _mouseOverSelection; }
			set { _mouseOverSelection = value; }
		}
		public bool ReOrderGroupFlag
		{
			get { return _reorderGroupFlag; }
			set { _reorderGroupFlag = value; }
		}
		public _CPButtonGroup ReOrderGroup
		{
			get { return _reorderGroup; }
			set { _reorderGroup = value; }
		}
		public _CPLayout LayoutWall
		{
			get { return _layoutWall; }
			set { _layoutWall = value; }
		}

		/// <summary>
		/// Highlight state is set on the panels before base.OnPaint runs, so the base drawing sees
		/// it. Overlays are drawn after the base call so they appear on top of the grid.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (LayoutSource != null)
			{
				foreach (LayoutObject o in LayoutSource.GridObjects)
				{
					// RCP and LCP panels are handled in separate branches; other grid objects keep
					// whatever highlight state they had.
					if ((o) is RCPPanelObject)
					{
						RCPPanelObject po = (RCPPanelObject)o;
						if (MouseOverGroup != null)
						{
							po.HighlightAssignedGroupButtons(MouseOverGroup);
						}
						else
						{
							po.UnhighlightAssignedGroupButtons();
						}
					}
					else if (o is LCPPanelObject)
					{
						LCPPanelObject po = (LCPPanelObject)o;
						if (MouseOverGroup != null)
						{
							po.HighlightAssignedGroupButtons(MouseOverGroup);
						}
						else
						{
							po.UnhighlightAssignedGroupButtons();
						}
					}
				}

				base.OnPaint(e);

				// The hover information box is suppressed while a re-order is in progress and
				// while objects are being dragged or drag-selected.
				if (!ReOrderGroupFlag)
				{
					if (!LayoutSource.DragObjectsMode && !LayoutSource.DragSelectMode)
					{
						DisplayButtonInformationOverlay(e.Graphics);
					}
				}
				// Draw the re-ordering instructions:
				else
				{
					// The instruction box is fixed at (8,8) with a size of 575x100. Its text
					// rectangle starts 8 pixels in but is only 8 pixels narrower, so it spans x 16
					// to 583, which reaches the box's right edge.
					e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					Point anchor = new Point(8, 8);
					Rectangle rect = new Rectangle(anchor.X, anchor.Y, 575, 100);
					Rectangle textRect = new Rectangle(rect.X + 8, rect.Y + 8, rect.Width - 8, rect.Height - 8);
					// The vertical gradient runs from nearly opaque white at the top (alpha 250)
					// to a more transparent light blue at the bottom (alpha 175).
					Color startColor = Color.FromArgb(250, 255, 255, 255);
					Color endColor = Color.FromArgb(175, 200, 220, 255);
					System.Drawing.Drawing2D.LinearGradientBrush labelBackFill = new System.Drawing.Drawing2D.LinearGradientBrush(rect, startColor, endColor, System.Drawing.Drawing2D.LinearGradientMode.Vertical);

					UIGraphics.DrawFilledRoundRect(e.Graphics, new Pen(Color.Gray), labelBackFill, rect.X, rect.Y, rect.Width, rect.Height, 10.0f);

					Font textFont = new Font("Arial", 9.0f);

					e.Graphics.DrawString("Re-ordering Button Sequence For Group " + _reorderGroup.Name + "\n" +
						"\n" + 
						"The current button order for the group is shown.  To change the order, click on each button in sequence.  " + 
						"The sequence affects the order in which objects are dropped into the buttons.\n" + 
						"Press [ENTER] when done to apply the button sequence to the group.\nPress [ESC] to cancel the re-ordering operation.",
						textFont, new SolidBrush(Color.Black), textRect, verticalCenter);
					// The gradient brush and font are disposed once the text has been drawn.
					labelBackFill.Dispose();
					textFont.Dispose();
				}
			}
		}

		/// <summary>
		/// For RCP panels, this finds the first overlay under the mouse that has an assigned RCP
		/// button, draws its details and stops scanning all objects. For each LCP profile, it
		/// describes the first hovered group's resources. LCP panel objects get no box here.
		/// </summary>
		private void DisplayButtonInformationOverlay(Graphics g)
		{
			foreach (LayoutObject o in LayoutSource.GridObjects)
			{
				bool found = false;
				if (o is RCPPanelObject)
				{
					foreach (RCPButtonOverlay bo in ((RCPPanelObject)o).GetButtonOverlays())
					{
						if (bo.RcpPanelButton != null && bo.MouseOverButton)
						{
							// The box sits 15 pixels right of the button and 15 pixels below its
							// top. For a boundary with X=100, Width=40 and Y=50, the 250x275 box
							// starts at (155,65).
							RectangleF bgRect = new RectangleF(bo.Boundary.X + bo.Boundary.Width + 15, bo.Boundary.Y + 15, 250, 275);
							RectangleF textRect = new RectangleF(bgRect.X, bgRect.Y, bgRect.Width, bgRect.Height);
							// Inflate(-8,-8) trims 8 pixels from each side, leaving a 234x259 text
							// area inside the box.
							textRect.Inflate(-8, -8);
							UIGraphics.DrawFilledRoundRect(g, new Pen(Color.Gray),
								new SolidBrush(Color.FromArgb(160, Color.Black)), bgRect.X, bgRect.Y, bgRect.Width, bgRect.Height, 15.0f);

							RCPButton pb = bo.RcpPanelButton;
							// Placeholders {0} to {6} are filled by string.Format below. Macros
							// and parameters are appended first with their braces doubled, so any
							// braces they contain print literally instead of being read as
							// placeholders.
							string info = "[{0}]\nButton #{1} (Index: {2})\nGroup: {3}\nOrder: {4}\n\nPanel: {5}\nStyle: {6}\n\n";

							string macros = "";
							string parms = "";
							string group = (pb.Group == null) ? "None" : pb.Group.Name;
							string style;
							// The label reads "(group style)" only when the button has no style
							// name of its own and its group has a non-empty one; in every other
							// case it reads "(local style)".
							if (string.IsNullOrEmpty(pb.ButtonStyleName) && pb.Group != null && !string.IsNullOrEmpty(pb.Group.StyleName))
							{
								style = "(group style) ";
							}
							else
							{
								style = "(local style) ";
							}
							style += pb.StyleName;

							if (pb.Group != null)
							{
								macros = pb.Group.AssignedMacros;
							}
							if (pb.LEDOutputEntry != null)
							{
								// Hashtable enumeration order is unspecified, so parameters can be
								// listed in any order. Keys starting with "%" are skipped.
								System.Collections.IDictionaryEnumerator en = pb.LEDOutputEntry.GetExpressionLevelParameters().GetParameterHashTable().GetEnumerator();
								while (en.MoveNext())
								{
									if (!en.Key.ToString().StartsWith("%"))
									{
										// The separator is added before the null checks, so a
										// parameter without an object reference still contributes
										// a comma.
										if (!string.IsNullOrEmpty(parms)) parms += ", ";
										InputParameter p = (InputParameter)en.Value;
										if ((p) != null)
										{
											if (p.objectReference != null)
												parms += p.objectReference.ToString();
										}
									}
								}
							}
							// Long macro lists are cut to 40 characters plus "...": a 55-character
							// list becomes 43 characters.
							if (macros.Length > 40)
							{
								macros = macros.Substring(0, 40) + "...";
							}
							info += "Assigned Macros:\n" + macros.Replace("{", "{{").Replace("}", "}}") + "\n\n";
							info += "Assigned Parameters:\n" + parms.Replace("{", "{{").Replace("}", "}}");

							// The button number is shown 1-based and the index 0-based, so index 4
							// reads "Button #5 (Index: 4)". A LogicalOrderIndex of -1 is shown as
							// "n/a".
							info = string.Format(info, (pb.LEDOutputEntry == null) ? "" : pb.LEDOutputEntry.SecondaryControlDescription, (pb.Index + 1).ToString(),
								pb.Index.ToString(), group, (pb.LogicalOrderIndex == -1) ? "n/a" : pb.LogicalOrderIndex.ToString(), pb.Panel.GetRCPPanel().Name, style);

							g.DrawString(info, new Font("Tahoma", 11.0f), new SolidBrush(Color.White), textRect);
							// Setting found breaks out of both the overlay loop and the grid loop,
							// so at most one RCP box is drawn per paint.
							found = true;
							break;
						}
					}
					if (found)
					{
						break;
					}
				}
				else if (o is LCPProfileObject)
				{
					// descHeight counts text lines for the box height: 3 for the header, 2 for the
					// count line and its blank line, and 1 per resource. Two resources give 7
					// lines, so the height is 7 header heights plus 10.
					int descHeight = 0;
					LCPProfileObject lpo = (LCPProfileObject)o;

					#region Group Info Display
					string info = "Resources assigned to group:";
					Font textFont = new Font("Tahoma", 11.0f);
					// Only the header line is measured; its width sets the box width, and its
					// height is the unit for each line.
					SizeF sz = g.MeasureString(info, textFont);
					info += "\n";
					info += "\n";
					descHeight += 3;
					foreach (_PanelObject.LCPGroup grp in lpo.LCPButtonGroupList.groupList)
					{
						Point pt = new Point();
						// MouseOverGroup fills pt, which places the box at (pt.X+5, pt.Y+80). The
						// break below stops at the first hovered group of this profile, but later
						// grid objects are still visited.
						if (grp.MouseOverGroup(ref pt))
						{
							info += string.Format("btnc={0} resc={1}\n\n", grp.ButtonList.Count, grp.ResourceList.Count);
							descHeight += 2;
							foreach (TargetReferenceObject ro in grp.ResourceList)
							{
								if (ro != null)
								{
									// IndexOf returns the first matching position, so a resource
									// listed twice shows the same index both times.
									info += string.Format("re:{0} {1}\n", grp.ResourceList.IndexOf(ro), ro.target);
								}
								else
								{
									info += string.Format("re:(null)\n");
								}
								descHeight++;
							}
							float height = (descHeight * sz.Height);
							RectangleF bgRect = new RectangleF(pt.X + 5, pt.Y + 80,
								sz.Width, (float)(height + 10.0f));
							RectangleF textRect = new RectangleF(bgRect.X, bgRect.Y, bgRect.Width, (float)(height + 10.0f));
							textRect.Inflate(-8, -8);
							UIGraphics.DrawFilledRoundRect(g, new Pen(Color.Gray),
								new SolidBrush(Color.FromArgb(160, Color.Black)), bgRect.X, bgRect.Y, bgRect.Width, bgRect.Height, 15.0f);
							g.DrawString(info, textFont, new SolidBrush(Color.White), textRect);
							break;
						}
					}
					#endregion
				}
			}
		}

		/// <summary>
		/// Runs over every panel object, RCP and LCP alike. Each pass takes the first selected
		/// overlay and unselects it; this must shrink SelectedButtons() or the loop does not end.
		/// Overlays with no button are just unselected.
		/// </summary>
		public void UnassignSelectedButtons()
		{
			if (LayoutSource != null)
			{
				foreach (LayoutObject o in LayoutSource.GridObjects)
				{
					if (o is _PanelObject)
					{
						_PanelObject po = (_PanelObject)o;
						while (po.SelectedButtons().Count > 0)
						{
							_ButtonOverlay bo = po.SelectedButtons()[0];
							po.UnselectButton(bo);
							if (bo.PButton != null)
							{
								po.UnassignPanelButton(bo.PButton);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds every reference object as a parameter to the one given button, which must be
		/// non-null. After each addition it rebuilds the raw expression and pushes a configuration
		/// update. If the button has no LED output entry, an error is logged once per object.
		/// </summary>
		public void AssignAllObjectsToSingleButton(List<TargetReferenceObject> referencedObjects, _PButton assignmentButton)
		{
			int i;
			_PButton tpb = assignmentButton;
			bool modified = false;
			for (i = 0; i < referencedObjects.Count; i++)
			{
				if (tpb.LEDOutputEntry != null)
				{
					tpb.LEDOutputEntry.GetExpressionLevelParameters().AddParameter(referencedObjects[i], NodeName.ConvertFromDragDropType(referencedObjects[i].type));
					tpb.LEDOutputEntry.UpdateRawExpression();
					frmTallySystem.mainFormControl.UpdateTSIConfiguration(tpb.LEDOutputEntry, "AssignAllObjectsToSingleButton", 439);
					modified = true;
				}
				else
				{
					Trace.LogError("No LED output entry for button index " + tpb.Index + ".  Cannot assign dragged-in parameter.");
				}
			}
			// The session is flagged modified once at the end, and only if at least one parameter
			// was added.
			if (modified)
			{
				frmTallySystem.SetModifiedSession(true);
			}
		}

		/// <summary>
		/// Gives every selected button on every panel all the reference objects. An empty overlay
		/// is given each object's default LED expression for that object's type before the object
		/// is added. A button without an LED entry first gets on/off expressions and the local
		/// "OFF" style.
		/// </summary>
		public void AssignAllObjectsToEachButtonInSelection(List<TargetReferenceObject> referencedObjects, _PButton assignmentButton)
		{
			int i;
			bool modified = false;
			bool noStyleWarning = false;
			CPanelLED led;
			int target;

			if (LayoutSource != null)
			{
				foreach (LayoutObject o in LayoutSource.GridObjects)
				{
					if (o is _PanelObject)
					{
						_PanelObject po = (_PanelObject)o;
						// The selection is gathered into a list before any assignment changes the
						// overlays.
						List<_ButtonOverlay> selList = new List<_ButtonOverlay>();
						for (i = 0; i < po.GetButtonOverlays().Length; i++)
						{
							if (po.GetButtonOverlays()[i].Selected)
							{
								selList.Add(po.GetButtonOverlays()[i]);
							}
						}
						foreach (_ButtonOverlay bo in selList)
						{
							_PButton tpb = bo.PButton;
							// Assign reference object to selected button(s):
							if (tpb == null)
							{
								StatusDeviceControlExpression defaultExpression = null;
								noStyleWarning = false;
								foreach (TargetReferenceObject parm in referencedObjects)
								{
									defaultExpression = Tables.GetDefaultLEDExpression(parm.type);
									if (defaultExpression != null)
									{
										if (po.AssignControlExpressionToButton(bo, defaultExpression, true) == true)
										{
											led = bo.PButton.LEDOutputEntry;
											led.GetExpressionLevelParameters().AddParameter(parm, NodeName.ConvertFromDragDropType(parm.type));
											led.UpdateRawExpression();
											frmTallySystem.mainFormControl.UpdateTSIConfiguration(led, "AssignAllObjectsToEachButtonInSelection", 513);
											modified = true;
										}
									}
									else
									{
										noStyleWarning = true;
									}
								}
							}
							else
							{
								if (tpb.LEDOutputEntry == null)
								{
									frmTallySystem.mainFormControl.CreatePanelLEDOnOffExpressions();
									led = po.FindAndAssignLocalStyleToLEDOutput(po.GetRCPPanel(), tpb, "OFF");
								}
								// The loop condition re-checks LEDOutputEntry, so a button still
								// without an entry after the style step receives nothing.
								for (target = 0; tpb.LEDOutputEntry != null && target < referencedObjects.Count; target++)
								{
									tpb.LEDOutputEntry.GetExpressionLevelParameters().AddParameter(referencedObjects[target], NodeName.ConvertFromDragDropType(referencedObjects[target].type));
									tpb.LEDOutputEntry.UpdateRawExpression();
									frmTallySystem.mainFormControl.UpdateTSIConfiguration(tpb.LEDOutputEntry, "AssignAllObjectsToEachButtonInSelection", 547);
									modified = true;
								}
							}
						}
					}
				}
			}
			// The warning is shown once after all panels are processed, not once per button.
			if (noStyleWarning)
			{
				frmTallySystem.mainFormControl.ShowMessageBox("Could not assign one or more drag-and-drop objects.  No default style was found or assigned to the button(s).", "Object Assignment Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			if (modified)
			{
				frmTallySystem.SetModifiedSession(true);
			}
		}

		/// <summary>
		/// Runs the RCP pass and then the LCP pass with the same list; each pass walks every panel
		/// object itself.
		/// </summary>
		public void AssignSingleObjectToEachButtonInSelection(List<TargetReferenceObject> referencedObjects, _PButton assignmentButton)
		{
			AssignSingleObjectToEachButtonInSelectionRCP(referencedObjects, assignmentButton);
			AssignSingleObjectToEachButtonInSelectionLCP(referencedObjects, assignmentButton);
		}

		/// <summary>
		/// Pairs objects with selected buttons in order: across panels in grid order, the n-th
		/// selected button receives object n. With 3 objects and 5 selected buttons, the first
		/// three buttons get objects 0 to 2, and the method returns after the third.
		/// </summary>
		public void AssignSingleObjectToEachButtonInSelectionRCP(List<TargetReferenceObject> referencedObjects, _PButton assignmentButton)
		{
			int i = 0;
			bool modified = false;
			bool noStyleWarning = false;
			CPanelLED led;
			if (LayoutSource != null)
			{
				foreach (LayoutObject o in LayoutSource.GridObjects)
				{
					if (o is _PanelObject)
					{
						_PanelObject po = (_PanelObject)o;
						List<_ButtonOverlay> selList = new List<_ButtonOverlay>();
						for (int j = 0; j < po.GetButtonOverlays().Length; j++)
						{
							if (po.GetButtonOverlays()[j].Selected)
							{
								selList.Add(po.GetButtonOverlays()[j]);
							}
						}
						foreach (_ButtonOverlay bo in selList)
						{
							_PButton tpb = bo.PButton;
							// Assign reference object to selected button(s):
							if (tpb == null)
							{
								StatusDeviceControlExpression defaultExpression = null;
								noStyleWarning = false;
								foreach (TargetReferenceObject parm in referencedObjects)
								{
									defaultExpression = Tables.GetDefaultLEDExpression(parm.type);
									if (defaultExpression != null)
									{
										if (po.AssignControlExpressionToButton(bo, defaultExpression, true) == true)
										{
											led = bo.PButton.LEDOutputEntry;
											led.GetExpressionLevelParameters().AddParameter(referencedObjects[i], NodeName.ConvertFromDragDropType(referencedObjects[i].type));
											led.UpdateRawExpression();
											frmTallySystem.mainFormControl.UpdateTSIConfiguration(led,"AssignSingleObjectToEachButtonInSelectionRCP", 630);
											modified = true;
										}
									}
									else
									{
										noStyleWarning = true;
									}
								}
							}
							else
							{
								if (tpb.LEDOutputEntry == null)
								{
									frmTallySystem.mainFormControl.CreatePanelLEDOnOffExpressions();
									led = po.FindAndAssignLocalStyleToLEDOutput(po.GetRCPPanel(), tpb, "OFF");
								}
								if (tpb.LEDOutputEntry != null)
								{
									tpb.LEDOutputEntry.GetExpressionLevelParameters().AddParameter(referencedObjects[i], NodeName.ConvertFromDragDropType(referencedObjects[i].type));
									tpb.LEDOutputEntry.UpdateRawExpression();
								}
								frmTallySystem.mainFormControl.UpdateTSIConfiguration(tpb.LEDOutputEntry, "AssignSingleObjectToEachButtonInSelectionRCP", 667);
								modified = true;
							}

							// i counts processed buttons across all panels, not per panel. The
							// return here skips the warning and final steps below; it flags the
							// session itself when something was changed.
							i++;
							if (i >= referencedObjects.Count)
							{
								if (modified)
								{
									frmTallySystem.SetModifiedSession(true);
								}
								return;
							}
						}
					}
				}
			}
			if (noStyleWarning)
			{
				frmTallySystem.mainFormControl.ShowMessageBox("Could not assign one or more drag-and-drop objects.  No default style was found or assigned to the button(s).", "Object Assignment Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			if (modified)
			{
				frmTallySystem.SetModifiedSession(true);
			}
		}

		/// <summary>
		/// Uses the same in-order pairing, but only for LCP profile and LCP panel objects. An empty
		/// overlay gets a new LCPButton built from its panel and overlay before the owning object
		/// assigns object i.
		/// </summary>
		public void AssignSingleObjectToEachButtonInSelectionLCP(List<TargetReferenceObject> referencedObjects, _PButton assignmentButton)
		{
			int i = 0;
			bool modified = false;
			bool noStyleWarning = false;
			if (LayoutSource != null)
			{
				foreach (LayoutObject o in LayoutSource.GridObjects)
				{
					if (o is _PanelObject)
					{
						_PanelObject po = (_PanelObject)o;
						List<_ButtonOverlay> selList = new List<_ButtonOverlay>();
						for (int j = 0; j < po.GetButtonOverlays().Length; j++)
						{
							if (po.GetButtonOverlays()[j].Selected)
							{
								selList.Add(po.GetButtonOverlays()[j]);
							}
						}
						foreach (_ButtonOverlay bo in selList)
						{
							_PButton tpb = bo.PButton;
							// Assign reference object to selected button(s):
							if (tpb == null)
							{
								noStyleWarning = false;
								// An empty overlay on any other panel type sets the warning
								// instead of being assigned.
								if (o.LayoutObjectType == LayoutObjectType.LCP_PROFILE_LAYOUT_OBJECT)
								{
									LCPButton btn = new LCPButton(po, bo);
									bo.AssignButton();
									((LCPProfileObject)o).AssignLCPButton(btn, referencedObjects[i]);
								}
								else if (o.LayoutObjectType == LayoutObjectType.LCP_PANEL_LAYOUT_OBJECT)
								{
									LCPButton btn = new LCPButton(po, bo);
									bo.AssignButton();
									((LCPPanelObject)o).AssignLCPButton(btn, referencedObjects[i]);
								}
								else
								{
									noStyleWarning = true;
								}
							}
							else
							{
								// An already assigned button must be an LCPButton for the cast to
								// succeed. Other panel types have no case, so their selected
								// buttons are skipped, but they still advance i.
								switch (o.LayoutObjectType)
								{
									case LayoutObjectType.LCP_PANEL_LAYOUT_OBJECT:
										((LCPPanelObject)o).AssignLCPButton((LCPButton)tpb, referencedObjects[i]);
										break;
									case LayoutObjectType.LCP_PROFILE_LAYOUT_OBJECT:
										((LCPProfileObject)o).AssignLCPButton((LCPButton)tpb, referencedObjects[i]);
										break;
								}
							}

							i++;
							if (i >= referencedObjects.Count)
							{
								if (modified)
								{
									frmTallySystem.SetModifiedSession(true);
								}
								return;
							}
						}
					}
				}
			}
			if (noStyleWarning)
			{
				frmTallySystem.mainFormControl.ShowMessageBox("Could not assign one or more drag-and-drop objects.  No default style was found or assigned to the button(s).", "Object Assignment Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			if (modified)
			{
				frmTallySystem.SetModifiedSession(true);
			}
		}

		#region Drag over buttons flag

		/// <summary>
		/// Stored only; this class never reads these drag flags itself.
		/// </summary>
		public bool DragOverButtons // RCP
		{
			get { return dragOverFlag; }
			set { dragOverFlag = value; }
		}

		public bool DragOverRCPMacro
		{
			get { return dragOverRCPMacro; }
			set { dragOverRCPMacro = value; }
		}

		#endregion

		/// <summary>
		/// Returns the field shared with the LCP accessors without any cast.
		/// </summary>
		public _CPLayout GetCurrentRCPLayout()
		{
			return _layoutWall;
		}
		
		public void SetCurrentRCPLayout(RCPLayout wall)
		{
			_layoutWall = wall;
		}

		/// <summary>
		/// A first-match scan over RCP panel objects by device; it returns null when nothing
		/// matches.
		/// </summary>
		public RCPPanelObject GetRCPPanelObject(RCPDevice rcpDevice)
		{
			if (LayoutSource != null)
			{
				foreach (LayoutObject o in LayoutSource.GridObjects)
				{
					if (o is RCPPanelObject)
					{
						RCPPanelObject rpo = (RCPPanelObject)o;
						if (rpo.GetRCPPanel() == rcpDevice)
						{
							return rpo;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The point is compared in the layout's own coordinates. Where panels overlap, the one
		/// earliest in grid order wins.
		/// </summary>
		public _PanelObject GetPanelObject(Point virtualMouseLocation)
		{
			if (LayoutSource != null)
			{
				foreach (LayoutObject o in LayoutSource.GridObjects)
				{
					if ((o is _PanelObject) && (o.Contains(virtualMouseLocation)))
					{
						return (_PanelObject)o;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only RCP panel objects are cleared of button selection and object selection; LCP objects
		/// keep theirs.
		/// </summary>
		public void UnselectAll()
		{
			if (LayoutSource != null)
			{
				foreach (LayoutObject o in LayoutSource.GridObjects)
				{
					if (o is RCPPanelObject)
					{
						((RCPPanelObject)o).UnselectButtons();
						o.Selected = false;
					}
				}
			}
		}

		/// <summary>
		/// Removes the panel from the wall/layout.
		/// </summary>
		/// <param name="panelObject"></param>
		public void RemovePanelFromLayout(_PanelObject panelObject)
		{
			// LayoutSource is not checked for null here. The panel is unselected before removal so
			// the grid's selection does not keep a removed object. The size is then recomputed and
			// the control repainted.
			LayoutGrid grid = LayoutSource;
			grid.UnSelectObject(panelObject);
			grid.Remove(panelObject);

			UpdateTotalControlSize();
			this.Invalidate();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Delete with a selection asks for confirmation, and answering No consumes the key.
			// Yes, no selection, or any other key passes the event to base.OnKeyDown.
			if (e.KeyCode == Keys.Delete)
			{
				if (LayoutSource != null && LayoutSource.SelectedCount > 0)
				{
					if (MessageBox.Show("One or more panels will be removed from the layout.  Continue?", "Remove Panel(s)",
						MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					{
						return;
					}
				}
			}
			base.OnKeyDown(e);
		}
	}
}
