/*
 * A 16-section display object placed either on a grid with a step of 15 or at a given point. Its
 * size is remembered across instances in static fields, so each new display starts at the last
 * size any instance was given, or at 180 by 135 before any size has been set. InitializeLayers
 * stacks a display overlay, an info overlay and a text overlay, with the text anchored below or
 * above the display.
 */
using System;
using System.Drawing;

namespace TallyConsoleApplication
{
	/// <summary>
	/// A 16 section display that contains and array of lamps, optional text and a tally number - all in one !
	/// </summary>
	internal class SolleNex16Display : DisplayObject
	{
		#region Public Methods

		/// <summary>
		/// Passed to the display overlay. The default size of 180 by 135 has the same 4:3 ratio.
		/// </summary>
		private const double ASPECT_RATIO = 4.0/3.0;
		public const int INITIAL_HEIGHT = 135;
		public const int INITIAL_WIDTH = 180;

		public SolleNex16Display( int xUnits , int yUnits, bool textIsBelow )
		{
			LayoutObjectType = LayoutObjectType.UMD_SOLLENEX16_4x3;
			TextIsBelow = textIsBelow;

			// The Width and Height setters below update the statics, so any earlier display's size
			// carries over here.
			if ( lastHeight <= 0 || lastWidth <= 0 )
			{
				lastHeight = INITIAL_HEIGHT;
				lastWidth = INITIAL_WIDTH;
			}

			Height = lastHeight;
			Width = lastWidth;

			// Units are multiplied by 15: xUnits 2 and yUnits 3 give Left 30 and Top 45.
			Top = yUnits * 15;
			Left = xUnits * 15;

			UpdatePosition();
			// Size and position must be set first, because InitializeLayers copies Top, Left,
			// Width and Height into the layer boundaries.
			InitializeLayers();
		}

		public SolleNex16Display( Point p, bool textIsBelow )
		{
			LayoutObjectType = LayoutObjectType.UMD_SOLLENEX16_4x3;
			TextIsBelow      = textIsBelow;

			if ( lastHeight <= 0 || lastWidth <= 0 )
			{
				lastHeight = INITIAL_HEIGHT;
				lastWidth = INITIAL_WIDTH;
			}

			Height = lastHeight;
			Width = lastWidth;

			Top  = p.Y;
			Left = p.X;

			UpdatePosition();
			InitializeLayers();
		}

		/// <summary>
		/// Requires InitializeLayers to have run; it casts the display overlay and returns its
		/// first area.
		/// </summary>
		public override Rectangle Section1Area

		{
			get
			{
				UMDSingleDisplayOverlay disp = (UMDSingleDisplayOverlay) _displayOverlay;
				return disp.GetDisplayAreas()[0];
			}
		}

		/// <summary>
		/// Layers are added in the order display, info, text. The info overlay is built on the
		/// display overlay, so the display overlay has to exist first.
		/// </summary>
		public override void InitializeLayers()
		{
			_sectionReference = new Object[MaxSections];

			_displayOverlay = new UMDSingleDisplayOverlay( ASPECT_RATIO, this );
			_textOverlay    = new UMDTextOverlay( this );

			Rectangle m_size = new Rectangle();

			m_size.Y      = Top;
			m_size.X      = Left;
			m_size.Width  = Width;
			m_size.Height = Height;

			_displayOverlay.Boundary = m_size;

			// Text below puts the display at the top and the text at the bottom, and the reverse
			// otherwise.
			_displayOverlay.Anchor = _textIsBelow ? Anchor.TOP : Anchor.BOTTOM;

			UMDSingleDisplayOverlay disp = (UMDSingleDisplayOverlay) _displayOverlay;
			disp.SetDisplayAreas();

			_textOverlay.Boundary = m_size;

			_textOverlay.ResizeOnHeight = true;
			_textOverlay.Anchor         = _textIsBelow ? Anchor.BOTTOM : Anchor.TOP;

			_layers.Add( _displayOverlay     );
			_infoOverlay = new SolleNex16InfoOverlay( this, _displayOverlay );
			_layers.Add( _infoOverlay );
			_layers.Add( _textOverlay   );
		}

		public override int MaxSections
		{
			get { return 16; }
		}

		#endregion Methods

		#region Properties

		public override int Width
		{
			get { return base.Width; }
			// The chained assignment gives lastWidth the assigned value itself, not base.Width
			// read back.
			set { lastWidth = base.Width = value; }
		}

		public override int Height
		{
			get { return base.Height; }
			set { lastHeight = base.Height = value; }
		}

		#endregion Properties

		#region Data Members

		/// <summary>
		/// These are shared by every instance, and -1 marks a size that has not been set yet.
		/// </summary>
		static int lastHeight = -1;
		static int lastWidth = -1;

		#endregion Data Members
	}
}
