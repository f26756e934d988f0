/*
 * Draws three side-by-side display panels inside the overlay's _location, keeping the given
 * width-to-height ratio for each panel. Paint first calls SetDisplayAreas, which computes the
 * three adjacent panel rectangles, and then fills and outlines them and frosts the panel matching
 * the display object's selected section. GetInfoDisplayAreas returns those painted panels, while
 * GetDisplayAreas splits the raw _location into three strips whose widths depend on the remainder
 * of the width divided by 3.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Overlay representing a Triple UMD (Universal Multi Display) Display
    /// </summary>
    internal class UMDTripleDisplayOverlay : DisplayOverlay
    {
        /// <summary>
        /// Width divided by height for a single panel, not for the group of three.
        /// </summary>
        private double _aspectRatio;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ar">The aspect ratio of width/height of each display</param>
        public UMDTripleDisplayOverlay(double ar, DisplayObject displayObject)
        {
            this._aspectRatio = ar;
            this._anchor = Anchor.TOP;
            this._displayObject = displayObject;
        }

        /// <summary>
        /// Used on both sides horizontally and at the top; the constraint below adds to it.
        /// </summary>
        private const int DISPLAY_MARGIN = 5;

        private Rectangle rect1;
        private Rectangle rect2;
        private Rectangle rect3;

        /// <summary>
        /// Generates the area of the display that will be used, depending on the aspect ratio and the position
        /// within the layout grid specified
        /// </summary>
        public override void SetDisplayAreas()
        {
            Rectangle displayRect = new Rectangle();
            displayRect.Width = (_location.Width - DISPLAY_MARGIN * 2) / 3;
            // For example, a location 310 wide with aspect ratio 2 gives panels (310 - 10) / 3 =
            // 100 wide and 50 high.
            displayRect.Height = (int)((1 / _aspectRatio) * displayRect.Width);

            const int ABOVE_BOTTOM_CONSTRAINT = 20;

            // Anchors other than MIDDLE reserve 20 pixels of height, keeping the panels shorter.
            int constraint = (_anchor == Anchor.MIDDLE) ? 0 : ABOVE_BOTTOM_CONSTRAINT;


            // If the panels are too tall, height becomes the limit and width is derived from it.
            // For example, a location 60 high anchored TOP allows 60 - 10 - 20 = 30, so panels
            // become 30 high and 60 wide.
            if (displayRect.Height > _location.Height - DISPLAY_MARGIN * 2 - constraint)
            {
                displayRect.Height = _location.Height - DISPLAY_MARGIN * 2 - constraint;
                displayRect.Width = (int)(_aspectRatio * displayRect.Height);
            }

            // Set the y-coordinate of the display based on the Anchor specified
            if (_anchor == Anchor.MIDDLE || _anchor == Anchor.TOP)
            {
                displayRect.Y = _location.Y + DISPLAY_MARGIN;
            }
            else
            {
                displayRect.Y = _location.Y + DISPLAY_MARGIN + constraint;
            }

            // Center the display horizontally
            displayRect.X = _location.X + (_location.Width - 3 * displayRect.Width) / 2;

            // The three panels share Y, width and height and touch edge to edge. Their X was
            // centred on the whole row: with width 310 and 60-wide panels, the row starts at X +
            // (310 - 180) / 2 = X + 65.
            rect1.Y = displayRect.Y;
            rect1.X = displayRect.X;
            rect1.Height = displayRect.Height;
            rect1.Width = displayRect.Width;

            rect2.Y = displayRect.Y;
            rect2.X = rect1.X + rect1.Width;
            rect2.Height = displayRect.Height;
            rect2.Width = displayRect.Width;

            rect3.Y = displayRect.Y;
            rect3.X = rect2.X + rect2.Width;
            rect3.Height = displayRect.Height;
            rect3.Width = displayRect.Width;
        }

        public override void Paint(Graphics g)
        {
            // Recomputing here keeps the panels in step with the current location and anchor, and
            // fills the rectangles that GetInfoDisplayAreas returns.
            SetDisplayAreas();

            SolidBrush black_brush = new SolidBrush(Color.Black);
            SolidBrush frost_brush = new SolidBrush(Color.FromArgb(200, Color.LightSlateGray));

            g.FillRectangle(black_brush, rect1);
            g.FillRectangle(black_brush, rect2);
            g.FillRectangle(black_brush, rect3);

            g.DrawRectangle(new Pen(Color.FromArgb(130, 130, 130)), rect1);
            g.DrawRectangle(new Pen(Color.FromArgb(130, 130, 130)), rect2);
            g.DrawRectangle(new Pen(Color.FromArgb(130, 130, 130)), rect3);

            // The highlight takes the panel's X and width but the display object's Top and Height,
            // so it spans the object's full height. Only section values 1 to 3 draw a highlight.
            if (_displayObject.SelectedSection == 1)
            {
                Rectangle area = rect1;
                area.Height = _displayObject.Height;
                area.Y = _displayObject.Top;
                g.FillRectangle(frost_brush, area);

                return;
            }

            if (_displayObject.SelectedSection == 2)
            {
                Rectangle area = rect2;
                area.Height = _displayObject.Height;
                area.Y = _displayObject.Top;
                g.FillRectangle(frost_brush, area);

                return;
            }

            if (_displayObject.SelectedSection == 3)
            {
                Rectangle area = rect3;
                area.Height = _displayObject.Height;
                area.Y = _displayObject.Top;
                g.FillRectangle(frost_brush, area);
            }
        }

        /// <summary>
        /// Returns the location of the hardware display associated with the overlay
        /// </summary>
        /// <returns>The location on screen</returns>
        public override Rectangle[] GetDisplayAreas()
        {
            Rectangle first;
            Rectangle second;
            Rectangle third;
            // Each strip leaves a 1-pixel gap before the next. The row always ends at X + Width:
            // for width 300 the strips are 100, 99 and 99 wide, starting at X, X + 101 and X +
            // 201.
            int displayWidth = _location.Width / 3;
            int remainder = _location.Width % 3;

            if (remainder == 0)
            {
                first = new Rectangle(_location.X, _location.Y, displayWidth, _location.Height);
                second = new Rectangle(_location.X + displayWidth + 1, _location.Y, displayWidth - 1, _location.Height);
                third = new Rectangle(_location.X + displayWidth + 1 + displayWidth - 1 + 1, _location.Y, displayWidth - 1, _location.Height);
            }
            else if (remainder == 1)
            {
                first = new Rectangle(_location.X, _location.Y, displayWidth, _location.Height);
                second = new Rectangle(_location.X + displayWidth + 1, _location.Y, displayWidth, _location.Height);
                // Width 301 gives strips 100, 100 and 99 wide, starting at X, X + 101 and X + 202.
                third = new Rectangle(_location.X + displayWidth + 1 + displayWidth + 1, _location.Y, displayWidth - 1, _location.Height);
            }
            else
            {
                first = new Rectangle(_location.X, _location.Y, displayWidth, _location.Height);
                second = new Rectangle(_location.X + displayWidth + 1, _location.Y, displayWidth, _location.Height);
                // Width 302 gives three 100-wide strips, starting at X, X + 101 and X + 202.
                third = new Rectangle(_location.X + displayWidth + 1 + displayWidth + 1, _location.Y, displayWidth, _location.Height);
            }

            return new Rectangle[] { first, second, third };
        }

        /// <summary>
        /// Returns the locations of the different sections of the Overlay
        /// </summary>
        /// <returns></returns>
        public override Rectangle[] GetInfoDisplayAreas()
        {
            // These are the rectangles from the most recent SetDisplayAreas; before the first
            // Paint they are still default zero-size rectangles.
            return new Rectangle[] { rect1, rect2, rect3 };
        }
    }
}
