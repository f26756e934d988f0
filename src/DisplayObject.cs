/*
 * Base class for UMD display objects on a layout grid. It owns the display, text and info
 * overlays, one reference slot per section (indexed by section minus one) and the tally text size
 * settings, and it pushes size changes to every layer. The drag-and-drop handlers map a mouse
 * position to a section (1 to 3, or 0 for none) and then take one of three actions: bind a whole
 * display unit, set a control expression on one section's device, or add the dragged objects as
 * expression parameters. When the device has fewer sections than the one hit, a cloned entry is
 * created for that section. Subclasses supply MaxSections, the section rectangles and the layer
 * setup.
 */
using System;
using System.Drawing;

namespace TallyConsoleApplication
{
	public abstract class DisplayObject : LayoutObject
	{
		public enum TallySize { NORMAL, LARGER, LARGEST, ENTIRE_DISPLAY  };
		public abstract void InitializeLayers();
		protected DisplayOverlay _displayOverlay;
		protected UMDTextOverlay _textOverlay;
		protected UMDInfoOverlay _infoOverlay;
		/// <summary>
		/// Both aspect ratios use nine height units, so a width of 12 units gives 4:3 and a width
		/// of 16 units gives 16:9.
		/// </summary>
		public const int DEFAULT_4x3_WIDTH_UNITS = 12;
		public const int DEFAULT_4x3_HEIGHT_UNITS = 9;
		public const int DEFAULT_16x9_WIDTH_UNITS = 16;
		public const int DEFAULT_16x9_HEIGHT_UNITS = 9;
		protected bool _textIsBelow;
		/// <summary>
		/// ClearSectionReferences and the drop handlers index this array from 0 to MaxSections-1,
		/// so it must hold at least MaxSections slots.
		/// </summary>
		protected object[] _sectionReference;
		protected TallySize _tallySize;
		protected int _customFontSize;
		protected int _selectedSection;	// section currently selected while assigning control...
		public abstract int MaxSections { get;}
		public DisplayObject()
		{
			Resizable = true;
			Selectable = true;
			DragSelectable = true;
        }
		public override int Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				// The height is written straight to _area and the same value goes to each overlay,
				// so every layer stays the size of the object.
				_area.Height = value;
				foreach (ObjectOverlay overlay in _layers)
				{
					overlay.Height = value;
				}
			}
		}
		public override int Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				_area.Width = value;
				foreach (ObjectOverlay overlay in _layers)
				{
					overlay.Width = value;
				}
			}
		}
		public virtual int SelectedSection
		{
			get
			{
				return _selectedSection;
			}
			set
			{
				// Any value outside 1 to the smaller of MaxSections and 3 becomes 0, meaning no
				// section. For example, 3 on a two-section display is stored as 0.
				if (value > MaxSections || value < 1 || value > 3)
				{
					_selectedSection = 0;
					return;
				}
				_selectedSection = value;
			}
		}
		public int GetSelectedSection(Point mousePosition)
		{
			// The hit-test result goes through the SelectedSection setter, so a section out of
			// range reads back as 0.
			SelectedSection = GetSectionUnderMouse(mousePosition);
			return SelectedSection;
		}
		public override bool Selected
		{
			get
			{
				return base.Selected;
			}
			set
			{
				// Deselecting also clears the section highlight before the base class handles the
				// selection change.
				if (value == false)
					SelectedSection = 0;
				base.Selected = value;
			}
		}
		public virtual object[] SectionReference
		{
			get
			{
				return _sectionReference;
			}
			set
			{
				_sectionReference = value;
			}
		}
		public string Section1Text
		{
			get
			{
				return _textOverlay.Section1Text;
			}
			set
			{
				// On a display with fewer sections than this one, the overlay gets an empty string
				// instead of the value.
				if (MaxSections >= 1)
					_textOverlay.Section1Text = value;
				else
					_textOverlay.Section1Text = "";
			}
		}
		public string Section2Text
		{
			get
			{
				return _textOverlay.Section2Text;
			}
			set
			{
				if (MaxSections >= 2)
					_textOverlay.Section2Text = value;
				else
					_textOverlay.Section2Text = "";
			}
		}
		public string Section3Text
		{
			get
			{
				return _textOverlay.Section3Text;
			}
			set
			{
				if (MaxSections >= 3)
					_textOverlay.Section3Text = value;
				else
					_textOverlay.Section3Text = "";
			}
		}
		public void SetSectionText(int section, string text)
		{
			if (section == 1)
				Section1Text = text;
			else if (section == 2)
				Section2Text = text;
			else if (section == 3)
				Section3Text = text;
        }
		/// <summary>
		/// These empty rectangles never contain a point, so GetSectionUnderMouse returns 0 unless a
		/// subclass overrides them with real section geometry.
		/// </summary>
		public virtual System.Drawing.Rectangle Section1Area
		{
			get { return new Rectangle(); }
		}
		public virtual System.Drawing.Rectangle Section2Area
		{
			get { return new Rectangle(); }
		}
		public virtual System.Drawing.Rectangle Section3Area
		{
			get { return new Rectangle(); }
		}
		public virtual bool TextIsBelow
		{
			get
			{
				return _textIsBelow;
			}
			set
			{
				_textIsBelow = value;
				if (_displayOverlay != null)
				{
					// The display overlay and the text overlay always get opposite anchors: text
					// below means the display is anchored to the top.
					_displayOverlay.Anchor = (_textIsBelow == true) ? Anchor.TOP : Anchor.BOTTOM;
				}
				if (_textOverlay != null)
				{
					_textOverlay.Anchor = (_textIsBelow == true) ? Anchor.BOTTOM : Anchor.TOP;
				}
			}
		}
		public virtual TallySize TallyTextSize
		{
			get { return _tallySize; }
			set
			{
				_tallySize = value;
				// TallyTextSize and CustomFontSize each pass both values to the text overlay, so
				// whichever is set last, the overlay ends up with both.
				if (_textOverlay != null)
					_textOverlay.SetTallyTextSize(_tallySize, _customFontSize);
			}
		}
		public virtual int CustomFontSize
		{
			get { return _customFontSize; }
			set
			{
				_customFontSize = value;
				if (_textOverlay != null)
					_textOverlay.SetTallyTextSize(_tallySize, _customFontSize);
			}
		}
		public virtual void ClearSectionReferences()
		{
			for (int i = 0; i < MaxSections; i++)
			{
				_sectionReference[i] = null;
			}
		}
		/// <summary>
		/// Maps 1, 2 and 3 sections to their layout types; any other count falls back to the single
		/// 16x9 type.
		/// </summary>
		public static LayoutObjectType GetDisplayObjectType(int maxSections)
		{
			if (maxSections == 1)
			{
				return LayoutObjectType.UMD_SINGLE_16x9;
			}
			else if (maxSections == 2)
			{
				return LayoutObjectType.UMD_DUAL_4x3;
			}
			else if (maxSections == 3)
			{
				return LayoutObjectType.UMD_TRIPLE_4x3;
			}
			return LayoutObjectType.UMD_SINGLE_16x9;
		}
		public override void OnDragLeave(object sender, int x, int y)
		{
			SelectedSection = 0;
		}
		/// <summary>
		/// Gets the section (starting with 1) of the display object 
		/// that contains the position.  This position is in relation to 
		/// the root window.
		/// </summary>

		private int GetSectionUnderMouse(Point position)
		{
			Rectangle section1Area = Section1Area;
			Rectangle section2Area = Section2Area;
			Rectangle section3Area = Section3Area;
			// Only the horizontal extent of each section rectangle is used, because Y and Height
			// are replaced by the object's own span. Sections are tested in the order 1, 2, 3, so
			// where rectangles overlap the lower section wins.
			section1Area.Y = Top;				// convert to absolute position
			section1Area.Height = Height;
			section2Area.Y = Top;
			section2Area.Height = Height;
			section3Area.Y = Top;
			section3Area.Height = Height;
			if (section1Area.Contains(position))
				return 1;
			else if (section2Area.Contains(position))
				return 2;
			else if (section3Area.Contains(position))
				return 3;
			return 0;
		}
		public override void OnDragOver(object sender, int x, int y, DragDropObject ddObject)
		{
			Point position = new Point(x, y);
			// A drag that carries no objects is ignored; otherwise only the type of the first
			// reference decides what happens.
			if (ddObject.ObjectCount <= 0)
				return;
			if (ddObject.Reference[0].type == DragDropObjectType.DISPLAY_UNIT)
			{
                // Shortcut to select the panel and default layout entry
                Trace.TraceEvent("Setting selected to true inside displayobject");
				// Dragging a whole display unit selects this object on the parent grid instead of
				// highlighting a section.
				base.ParentGrid.AddToSelectedObjects(this);
			}
			else
			{
				// determine what section this entry is in and display that we select that section
				// for use in highlighting...
				Rectangle section1Area = Section1Area;
				Rectangle section2Area = Section2Area;
				Rectangle section3Area = Section3Area;
				section1Area.Y = Top;				// convert to absolute position
				section1Area.Height = Height;
				section2Area.Y = Top;
				section2Area.Height = Height;
				section3Area.Y = Top;
				section3Area.Height = Height;
				SelectedSection = GetSectionUnderMouse(position);
			}
		}

		/// <summary>
		/// Returns false after showing an error box when a drop is rejected, and true otherwise,
		/// including drops outside every section. The type of the first dragged reference picks one
		/// of three branches: display unit, UMD expression, or any other object.
		/// </summary>
		public override bool OnDragDrop(object sender,
                                                                        int x, 
                                                                        int y,
                                                                        DragDropObject ddObject,
                                                                        ref object updateObject)
		{
			StatusDeviceTypes deviceType;
			if (ddObject.Reference[0].type == DragDropObjectType.DISPLAY_UNIT)
			{
				// The base class binds the dropped unit first, and the section slots are then
				// rebuilt from the device table.
				base.OnDragDrop(sender, x, y, ddObject, ref updateObject);
				// remove all section references
				ClearSectionReferences();
				// reassign new section references
				UMDDevice umdDevice = (UMDDevice)ReferencedObject;
				if (umdDevice != null && umdDevice.Port != null)
				{
					int index = umdDevice.Port.GetStatusDeviceInfo().LegacyDeviceIndex;
					// A UT_D3CH device fills only the first slot; for any other device, each table
					// entry with the same port and serial goes into slot Section-1.
					if (index == (int)StatusDeviceTypes.UT_D3CH)
					{
						SectionReference[0] = umdDevice;
					}
					else
					{
						foreach (UMDDevice umd in Tables.umdDeviceList)
						{
							if ((umd.Port == umdDevice.Port) &&
								(umd.SerialID == umdDevice.SerialID) &&
								umd.Section <= this.MaxSections)
							{
								SectionReference[umd.Section - 1] = umd;
							}
						}
					}
				}
			}
			else if (ddObject.Reference[0].type == DragDropObjectType.UMD_EXPRESSION)
			{
				if (ReferencedObject == null)
				{
					System.Windows.Forms.MessageBox.Show(
						"Unable to set the expression because no display unit has been assigned to this UMD.",
						"Set UMD Expression Error",
						System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Error);
					// we did not process this message...
					return false;
				}
				// An expression dropped outside every section does nothing and still returns true.
				int umdSection = GetSectionUnderMouse(new Point(x, y));
				if (umdSection > 0)
				{
					UMDDevice umdDevice = (UMDDevice)ReferencedObject;
					if (umdDevice.Port == null)
					{
						System.Windows.Forms.MessageBox.Show("Unable to set the expression because display unit does not have the port assigned.",
							"Set UMD Expression Error",
							System.Windows.Forms.MessageBoxButtons.OK,
							System.Windows.Forms.MessageBoxIcon.Error);
						// cannot process this drag/drop...
						return false;
					}
					deviceType = (StatusDeviceTypes)umdDevice.Port.GetStatusDeviceInfo().LegacyDeviceIndex;
					// If the device has the section that was hit, that section's own table entry
					// is used (a UT_D3CH device keeps the referenced entry). Otherwise the device
					// is cloned for the new section.
					if (umdSection <= Tables.GetMaxSectionsInUMDDevice(umdDevice.SerialID))
					{
						if (deviceType != StatusDeviceTypes.UT_D3CH)	// special d3Ch case
						{
							umdDevice = Tables.GetUMDDevice(umdDevice.Port,
                                umdDevice.SerialNumberOnTSI,
								umdSection);
						}
						if (umdDevice != null)
						{
							if (!umdDevice.ReadOnly)
							{
								// The raw expression is rebuilt right after the style name
								// changes, so it reflects the newly assigned style.
								umdDevice.ControlStyleName =
									(((StatusDeviceControlExpression)ddObject.Reference[0].reference).Name);
								umdDevice.UpdateRawExpression();
							}
							else
							{
								System.Windows.Forms.MessageBox.Show(
									"Cannot set the control style for " + umdDevice.Name + " because this entry is read-only.",
									"Set UMD Expression Error",
									System.Windows.Forms.MessageBoxButtons.OK,
									System.Windows.Forms.MessageBoxIcon.Error);
								return false;
							}
							// updateObject tells the caller which table entry changed; the clone
							// path below leaves it unset.
							updateObject = umdDevice;
						}
					}
					else
					{
						// The clone gets the hit section number, is added to Tables.umdDeviceList
						// and fills slot section-1.
						UMDDevice newUmd = umdDevice.Clone();
						newUmd.ControlStyleName = 
							(((StatusDeviceControlExpression)ddObject.Reference[0].reference).Name);
                        newUmd.Section = umdSection;
						Tables.Add(Tables.umdDeviceList, newUmd);
						// create this entry on system, and eventually link... (as new entry)
						SectionReference[umdSection-1] = newUmd;
					}
				}
			}
			else
			{
				if (ReferencedObject == null)
				{
					System.Windows.Forms.MessageBox.Show(
						"Unable to set the expression because no display unit has been assigned to this UMD.",
						"Set UMD Expression Error",
						System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Error);
					return false;
				}

				// Any other dragged type, such as a source, is added to a section's device as an
				// expression parameter.
				int umdSection = GetSectionUnderMouse(new Point(x, y));
				UMDDevice umdDevice = (UMDDevice)ReferencedObject;
				if (umdDevice.Port == null)
				{
					System.Windows.Forms.MessageBox.Show(
						"Unable to set the expression because display unit does not have the port assigned.",
						"Set UMD Expression Error",
						System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Error);
					// did not process this drop...
					return false;
				}
				deviceType = (StatusDeviceTypes)umdDevice.Port.GetStatusDeviceInfo().LegacyDeviceIndex;
				if (umdSection > 0)		// inside the display object
				{
					if (umdSection <= Tables.GetMaxSectionsInUMDDevice(umdDevice.SerialID))
					{
						if (deviceType != StatusDeviceTypes.UT_D3CH)	// special d3Ch case
						{
							umdDevice = Tables.GetUMDDevice(umdDevice.Port,
								umdDevice.SerialNumberOnTSI,
								umdSection);
						}
						if (umdDevice != null)
							updateObject = umdDevice;
                    }
                    else
					{
						UMDDevice newUmd = umdDevice.Clone();
						newUmd.Section = umdSection;
						Tables.Add(Tables.umdDeviceList, newUmd);
						// create this entry on system, and eventually link... (as new entry)
						SectionReference[umdSection-1] = newUmd;
						umdDevice = newUmd;
					}
					if (umdDevice != null)
					{
						if (!umdDevice.ReadOnly)
						{
							StatusDeviceControlExpression dce =
								Tables.GetDefaultUMDExpression(ddObject.Reference[0].type);
							// If no default expression exists for the dragged type, the drop goes
							// ahead only when the device already has a style. If one exists, it is
							// applied when the configuration forces it or the device has no style,
							// and the original style control is then reset.
							if (dce == null)
							{
								if (String.IsNullOrEmpty(umdDevice.ControlStyleName))
								{
									System.Windows.Forms.MessageBox.Show("Unable to associate UMD with dragged object because no control expression was selected or no control expression with Default field set was found.",
										"Set UMD Expression Error",
										System.Windows.Forms.MessageBoxButtons.OK,
										System.Windows.Forms.MessageBoxIcon.Error);
									// did not process this
									return false;
								}
							}
							else if (Config.SelectDefaultStyleOnDragDrop || String.IsNullOrEmpty(umdDevice.ControlStyleName))
							{
								umdDevice.ControlStyleName = dce.Name;
								umdDevice.ResetOriginalStyleControl();
							}
                            // Each dragged reference is added with the node name converted from
                            // its drag type, and the raw expression is rebuilt after each
                            // addition.
                            for (int i = 0; i < ddObject.ObjectCount; ++i)
                            {
                                umdDevice.GetExpressionLevelParameters().AddParameter(ddObject.Reference[i],
                                    NodeName.ConvertFromDragDropType(ddObject.Reference[i].type));
                                umdDevice.UpdateRawExpression();
                            }
						}
						else
						{
							System.Windows.Forms.MessageBox.Show(
								"Unable to associate UMD with dragged object for " + umdDevice.Name + " because this entry is read-only.",
								"Set UMD Expression Error",
								System.Windows.Forms.MessageBoxButtons.OK,
								System.Windows.Forms.MessageBoxIcon.Error);
							return false;
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Uses the same matching as the display-unit drop: each table entry with the same port and
		/// serial goes into slot Section-1.
		/// </summary>
		public void AssignDisplaySectionReferences(UMDDevice umd)
		{
			foreach (UMDDevice iumd in Tables.umdDeviceList)
			{
				if ((iumd.Port == umd.Port) &&
					(iumd.SerialID == umd.SerialID) &&
					iumd.Section <= this.MaxSections)
				{
					SectionReference[iumd.Section - 1] = iumd;
				}
			}
		}
		/// <summary>
		/// Compares PortName and SerialID rather than object identity, so a reference to any
		/// section of the same physical unit counts as a match.
		/// </summary>
		public override bool HasUMDDeviceReference(UMDDevice umdDevice)
		{
			// never reference 0th section
			for (int i = 1; i <= MaxSections; ++i)
			{
				if (SectionReference[i - 1] != null)
				{
					if (SectionReference[i - 1] is UMDDevice)
					{
						UMDDevice sectionUmd = (UMDDevice)SectionReference[i - 1];
						if (sectionUmd.PortName == umdDevice.PortName &&
							sectionUmd.SerialID == umdDevice.SerialID)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}
