/*
 * Lays out a single 16:9 display with a text strip, placed either on a grid of 15 pixels per unit
 * or at a given point. All instances share the static lastWidth and lastHeight, so a new display
 * takes the size most recently set on any instance of this class, or 240×135 the first time.
 * InitializeLayers builds the display, info and text overlays from the current bounds.
 */
using System;
using System.Web;
using System.Drawing;
using System.Windows.Forms;



namespace TallyConsoleApplication{
    class Single16x9Display : DisplayObject {
		/// <summary>
		/// Negative until the first construction; the Width and Height setters keep them equal to
		/// the latest size.
		/// </summary>
		private static int lastHeight = -1;
		private static int lastWidth = -1;

		private const Double ASPECT_RATIO = 16.0 / 9.0;
		public const int INITIAL_HEIGHT = 9 * 15;
		public const int INITIAL_WIDTH = 16 * 15;

		public Single16x9Display(int xUnits, int yUnits, Boolean textIsBelow)
			: base() {
			this.LayoutObjectType = LayoutObjectType.UMD_SINGLE_16x9;
			TextIsBelow = textIsBelow;
			// Size and position are set before InitializeLayers, which copies them into the
			// overlay boundary; for example, xUnits 2 and yUnits 3 give Left 30 and Top 45.
			if (lastHeight <= 0 || lastWidth <= 0) {
				lastHeight = INITIAL_HEIGHT;
				lastWidth = INITIAL_WIDTH;
			}
			Height = lastHeight;
			Width = lastWidth;
			Top = yUnits * 15;
			Left = xUnits * 15;
			UpdatePosition();
			InitializeLayers();
		}
		public Single16x9Display(Point p, Boolean textIsBelow)
			: base() {
			this.LayoutObjectType = LayoutObjectType.UMD_SINGLE_16x9;
			TextIsBelow = textIsBelow;
			if (lastHeight <= 0 || lastWidth <= 0) {
				lastHeight = INITIAL_HEIGHT;
				lastWidth = INITIAL_WIDTH;
			}
			Height = lastHeight;
			Width = lastWidth;
			Top = p.Y;
			Left = p.X;
			UpdatePosition();
			InitializeLayers();
		}
		public override Rectangle Section1Area {
			get {
				return ((UMDSingleDisplayOverlay)_displayOverlay).GetDisplayAreas()[0];
			}
		}
		public override void InitializeLayers() {
			_sectionReference = new object[this.MaxSections];
			_displayOverlay = new UMDSingleDisplayOverlay(ASPECT_RATIO, this);
			_textOverlay = new UMDTextOverlay(this);
			Rectangle r = new Rectangle();
			r.Y = Top;
			r.X = Left;
			r.Width = Width;
			r.Height = Height;
			_displayOverlay.Boundary = r;
			// Picture and text are anchored to opposite edges, so textIsBelow puts the picture at
			// the top and the text at the bottom.
			_displayOverlay.Anchor = _textIsBelow ? Anchor.TOP : Anchor.BOTTOM;
			_textOverlay.Boundary = r;
			_textOverlay.ResizeOnHeight = true;
			_textOverlay.Anchor = _textIsBelow ? Anchor.BOTTOM : Anchor.TOP;
			_layers.Add(_displayOverlay);
			_infoOverlay = new UMDInfoOverlay(this, _displayOverlay);
			_layers.Add(_infoOverlay);
			_layers.Add(_textOverlay);
		}
		public override int MaxSections {
			get {
				return 1;
			}
		}
		public override int Width {
            get {
                return base.Width;
            }
            set {
                lastWidth = base.Width = value;
            }
        }
        public override int Height {
            get {
                return base.Height;
            }
            set {
                lastHeight = base.Height = value;
            }
        }
	}
}
