/*
 * Paints an info panel for a 16-section UMD display. It fills an off-screen bitmap, sized to the
 * initial display area, with a translucent dark background. It writes one device's name, section,
 * style and description on it. Then it scales the bitmap into the first current display area.
 */
using System.Drawing;

namespace TallyConsoleApplication
{
    public class SolleNex16InfoOverlay : UMDInfoOverlay
    {
        public SolleNex16InfoOverlay(DisplayObject display, DisplayOverlay displayOverlay)
            : base(display, displayOverlay)
        {            
        }

        public override void Paint(Graphics g)
        {
            Rectangle[] displayAreas = _displayOverlay.GetDisplayAreas();
            // Alpha 200 of 255 leaves the background slightly see-through.
            System.Drawing.SolidBrush bgBrush = new System.Drawing.SolidBrush(Color.FromArgb(200, 30, 30, 30));
            System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(Color.GhostWhite);

            // Bicubic interpolation smooths the stretching done by the final DrawImage.
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // First display area
            Rectangle displayArea = displayAreas[0];

            Bitmap bmpBackground = new Bitmap(_initialDisplayArea.Width, _initialDisplayArea.Height);
            Graphics gBackground = Graphics.FromImage(bmpBackground);
            gBackground.FillRectangle(bgBrush, _initialDisplayArea);

            // Only indices 0 to 15 are searched, and the break stops at the first non-null device,
            // so at most one device's text is drawn; if all are null only the background shows.
            for (int i = 0; i < 16; i++)
            {
                UMDDevice umd = ((UMDDevice)_displayObject.SectionReference[i]);
                if (umd != null)
                {
                    RectangleF rectText = new RectangleF(0, 0, _initialDisplayArea.Width, _initialDisplayArea.Height);
                    using (Font font = new Font("Arial", 8))
                    {
                        gBackground.DrawString(umd.Name + "\nSection #" + umd.Section.ToString() + "\nStyle: " + umd.ControlStyleName + "\n" + umd.ControlDescription, font, textBrush, rectText);
                    }
                    break;
                }
            }

            // Draw into graphics
            g.DrawImage(bmpBackground, displayArea.X, displayArea.Y, displayArea.Width, displayArea.Height);
            gBackground.Dispose();
            bmpBackground.Dispose();
        }
    }
}
