/*
 * Lays out a single 4:3 display with a text strip, starting at 180×135. Its static lastWidth and
 * lastHeight are separate from the 16:9 class, so each kind remembers its own last size. Positions
 * come from 15-pixel grid units or a given point. InitializeLayers builds the display, info and
 * text overlays from the current bounds.
 */
using System;
using System.Web;
using System.Drawing;
using System.Windows.Forms;



namespace TallyConsoleApplication{
    class Single4x3Display : DisplayObject {
		/// <summary>
		/// Shared by all instances; -1 means no display of this kind has been sized yet, which
		/// makes the constructors fall back to the INITIAL_* sizes.
		/// </summary>
		private static int lastHeight = -1;
		private static int lastWidth = -1;

		private const Double ASPECT_RATIO = 4.0 / 3.0;
		public const int INITIAL_HEIGHT = 9 * 15;
		public const int INITIAL_WIDTH = 12 * 15;

		public Single4x3Display(int xUnits, int yUnits, Boolean textIsBelow)
			: base() {
			this.LayoutObjectType = LayoutObjectType.UMD_SINGLE_4x3;
			TextIsBelow = textIsBelow;
			if (lastHeight <= 0 || lastWidth <= 0) {
				lastHeight = INITIAL_HEIGHT;
				lastWidth = INITIAL_WIDTH;
			}
			Height = lastHeight;
			Width = lastWidth;
			// Grid units are multiplied by 15, so xUnits 4 and yUnits 1 give Left 60 and Top 15.
			Top = yUnits * 15;
			Left = xUnits * 15;
			UpdatePosition();
			InitializeLayers();
		}
		public Single4x3Display(Point p, Boolean textIsBelow)
			: base() {
			this.LayoutObjectType = LayoutObjectType.UMD_SINGLE_4x3;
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
			_displayOverlay.Anchor = _textIsBelow ? Anchor.TOP : Anchor.BOTTOM;
			((UMDSingleDisplayOverlay)_displayOverlay).SetDisplayAreas();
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
                // Writing the static too makes the next new Single4x3Display open at this width.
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
