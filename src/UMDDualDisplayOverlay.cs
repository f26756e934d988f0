using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Overlay representing a Dual UMD (Universal Multi Display) Display
    /// </summary>
    internal class UMDDualDisplayOverlay : DisplayOverlay
    {
        private double _aspectRatio;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ar">The aspect ratio of width/height of each display</param>
        public UMDDualDisplayOverlay(double ar, DisplayObject displayObject)
        {
            this._aspectRatio = ar;
            this._anchor = Anchor.TOP;
            this._displayObject = displayObject;
        }

        private const int DISPLAY_MARGIN = 5;

        private Rectangle rect1;
        private Rectangle rect2;

        /// <summary>
        /// Generates the area of the display that will be used, depending on the aspect ratio and the position
        /// within the layout grid specified
        /// </summary>
        public override void SetDisplayAreas()
        {
            Rectangle displayRect = new Rectangle();
            displayRect.Width = (_location.Width - DISPLAY_MARGIN * 2) / 2;
            // Each of the two displays gets half the width inside the margins; with a width of 210
            // that is 100, and with an aspect ratio of 2, a height of 50.
            displayRect.Height = (int)((1 / _aspectRatio) * displayRect.Width);

            const int ABOVE_BOTTOM_CONSTRAINT = 20;

            int constraint = (_anchor == Anchor.MIDDLE) ? 0 : ABOVE_BOTTOM_CONSTRAINT;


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
            displayRect.X = _location.X + (_location.Width - 2 * displayRect.Width) / 2;

            rect1.Y = displayRect.Y;
            rect1.X = displayRect.X;
            rect1.Height = displayRect.Height;
            rect1.Width = displayRect.Width;

            rect2.Y = displayRect.Y;
            // The second display sits directly against the first with no gap, and the pair is
            // centred as one block.
            rect2.X = rect1.X + rect1.Width;
            rect2.Height = displayRect.Height;
            rect2.Width = displayRect.Width;
        }

        public override void Paint(Graphics g)
        {
            SetDisplayAreas();

            SolidBrush black_brush = new SolidBrush(Color.Black);
            SolidBrush frost_brush = new SolidBrush(Color.FromArgb(200, Color.LightSlateGray));

            g.FillRectangle(black_brush, rect1);
            g.FillRectangle(black_brush, rect2);

            g.DrawRectangle(new Pen(Color.FromArgb(130, 130, 130)), rect1);
            g.DrawRectangle(new Pen(Color.FromArgb(130, 130, 130)), rect2);

            // The highlight covers the object's whole height, not just the drawn display, so it
            // also covers the text strip.
            if (_displayObject.SelectedSection == 1)
            {
                Rectangle area = rect1;
                area.Height = _displayObject.Height;
                area.Y = _displayObject.Top;
                g.FillRectangle(frost_brush, area);

                // Only one section can be highlighted, and section 1 takes precedence.
                return;
            }

            if (_displayObject.SelectedSection == 2)
            {
                Rectangle area = rect2;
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
            // These areas split the raw location with a one-pixel divider, independent of the
            // aspect-ratio rectangles that are drawn.
            Rectangle first;
            Rectangle second;
            int displayWidth = _location.Width / 2;
            int remainder = _location.Width % 2;

            // For an odd width such as 101: the halves are 49 wide, at X and X+51, leaving a
            // divider at X+50.
            if (remainder > 0)
            {
                int newWidth = displayWidth;

                first = new Rectangle(_location.X, _location.Y, newWidth - 1, _location.Height);
                second = new Rectangle(_location.X + newWidth + 1, _location.Y, newWidth - 1, _location.Height);
            }
            else
            {
                first = new Rectangle(_location.X, _location.Y, displayWidth, _location.Height);
                second = new Rectangle(_location.X + displayWidth + 1, _location.Y, displayWidth, _location.Height);
            }

            return new Rectangle[] { first, second };
        }

        /// <summary>
        /// Returns the locations of the different sections of the Overlay
        /// </summary>
        /// <returns></returns>
        public override Rectangle[] GetInfoDisplayAreas()
        {
            return new Rectangle[] { rect1, rect2 };
        }
    }
}
