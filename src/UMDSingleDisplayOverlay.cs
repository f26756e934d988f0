using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Overlay representing a Single UMD (Universal Multi Display) Display
    /// </summary>
    internal class UMDSingleDisplayOverlay : DisplayOverlay
    {
        private double _aspectRatio;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ar">The aspect ratio of width/height of the display</param>
        public UMDSingleDisplayOverlay(double ar, DisplayObject displayObject)
        {
            this._aspectRatio = ar;
            this._anchor = Anchor.TOP;
            this._displayObject = displayObject;
        }

        private const int DISPLAY_MARGIN = 5;
        private Rectangle displayRect;

        /// <summary>
        /// Generates the area of the display that will be used, depending on the aspect ratio and the position
        /// within the layout grid specified
        /// </summary>
        public override void SetDisplayAreas()
        {
            // Set the size of the display to fit inside the parent area, choosing a height or width that will fit largest,
            // but still maintain the right aspect ratio
            displayRect.Width = _location.Width - DISPLAY_MARGIN * 2;
            // The height comes from the full location width, not the reduced width, so it is
            // slightly taller than the aspect ratio gives before clamping.
            displayRect.Height = (int)(_location.Width / _aspectRatio);

            const int ABOVE_BOTTOM_CONSTRAINT = 20;

            // Anchors other than MIDDLE keep 20 pixels clear for the text strip.
            int constraint = (_anchor == Anchor.MIDDLE) ? 0 : ABOVE_BOTTOM_CONSTRAINT;


            if (displayRect.Height > _location.Height - DISPLAY_MARGIN * 2 - constraint)
            {
                displayRect.Height = _location.Height - DISPLAY_MARGIN * 2 - constraint;
                // When the height is clamped, the width is taken from the aspect ratio again so
                // the shape is kept.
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
            displayRect.X = _location.X + (_location.Width - displayRect.Width) / 2;
        }

        public override void Paint(Graphics g)
        {
            // Recomputed on every paint, so location or anchor changes show without any separate
            // update.
            SetDisplayAreas();

            SolidBrush black_brush = new SolidBrush(Color.Black);
            g.FillRectangle(black_brush, displayRect);
            g.DrawRectangle(new Pen(Color.FromArgb(130, 130, 130)), displayRect);

            black_brush.Dispose();

            // Make sure the display object is selected when its first section is selected
            if (_displayObject.SelectedSection == 1)
            {
                // Painting has a side effect: a selected first section adds the object to the
                // grid's selection on every repaint.
                _displayObject.ParentGrid.AddToSelectedObjects(_displayObject);
            }
        }

        /// <summary>
        /// Returns the location of the hardware display associated with the overlay
        /// </summary>
        /// <returns>The location on screen</returns>
        public override Rectangle[] GetDisplayAreas()
        {
            return new Rectangle[] { _location };
        }

        /// <summary>
        /// Returns the locations of the different sections of the Overlay
        /// </summary>
        /// <returns></returns>
        public override Rectangle[] GetInfoDisplayAreas()
        {
            return new Rectangle[] { displayRect };
        }
    }
}
