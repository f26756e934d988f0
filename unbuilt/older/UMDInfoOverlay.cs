/*
 * Paints a dark translucent panel over each info area of a display overlay, listing the name,
 * section, control style and description of the UMD device tied to that area. The constructor
 * picks a fixed canvas size once, from whether any info areas exist and from the display's layout
 * type. Paint then draws each area's text onto a new bitmap of that size and stretches it onto the
 * area.
 */
using System.Drawing;
using System.Drawing.Text;

namespace TallyConsoleApplication
{
    public class UMDInfoOverlay : ObjectOverlay
    {
        protected DisplayObject _displayObject;
        protected DisplayOverlay _displayOverlay;
        protected Rectangle _initialDisplayArea;

        public UMDInfoOverlay(DisplayObject display, DisplayOverlay displayOverlay)
        {
            _displayObject = display;
            _displayOverlay = displayOverlay;
            // Overlays with no info areas get a 1x1 bitmap; single occupied displays get a wider
            // 160x90 canvas.
            if (_displayOverlay.GetInfoDisplayAreas().Length > 0)
            {
                if (_displayObject.LayoutObjectType != LayoutObjectType.UMD_OCCUPIED_1x1)
                {
                    // Any other layout type that has info areas uses 120x90; a 240x180 area then
                    // shows the text at twice its drawn size.
                    _initialDisplayArea = new Rectangle(0, 0, 120, 90);
                }
                else
                {
                    _initialDisplayArea = new Rectangle(0, 0, 160, 90);
                }
            }
            else
            {
                _initialDisplayArea = new Rectangle(0, 0, 1, 1);
            }
        }

        public override void Paint(Graphics g)
        {
            Rectangle[] frameRect = _displayOverlay.GetInfoDisplayAreas();
            // An alpha of 200 out of 255 leaves whatever lies beneath the panel faintly visible.
            SolidBrush brushDisplayAreaBackground = new SolidBrush(Color.FromArgb(200, 30, 30, 30));
            SolidBrush brushTextInfo = new SolidBrush(Color.GhostWhite);
            // Bicubic interpolation smooths the text when DrawImage stretches the small bitmap
            // onto a larger area.
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            
            for (int i = 0; i < frameRect.Length; i++)
            {
                Rectangle r = frameRect[i];

                // Areas with zero or negative width or height are skipped, so their section
                // references are never read.
                if (r.Width > 0 && r.Height > 0)
                {
                    // The text is drawn onto a fixed-size bitmap and then scaled to each area, so
                    // the text size follows the area size.
                    Bitmap bmp = new Bitmap(_initialDisplayArea.Width, _initialDisplayArea.Height);
                    Graphics gBMP = Graphics.FromImage(bmp);

                    gBMP.FillRectangle(brushDisplayAreaBackground, _initialDisplayArea);

                    // Info area i is paired with section reference i, so both arrays must be at
                    // least as long as the area list.
                    UMDDevice referenceUMD = (UMDDevice)_displayObject.SectionReference[i];

                    // With a null reference the area still gets the bare background panel, only
                    // without text.
                    if (referenceUMD != null)
                    {
                        RectangleF info = new RectangleF();
                        info.X = 0;
                        info.Y = 0;
                        info.Width = _initialDisplayArea.Width;
                        info.Height = _initialDisplayArea.Height;
                        Font fontInfo = new Font("Arial", 8);


                        // The text wraps inside the canvas rectangle, and lines past its height
                        // are clipped.
                        gBMP.DrawString((referenceUMD.Name
                            + "\nSection #" + referenceUMD.Section.ToString()
                            + "\nStyle: " + referenceUMD.ControlStyleName
                            + "\n" + referenceUMD.ControlDescription),
                          fontInfo,
                          brushTextInfo,
                          info);
                        fontInfo.Dispose();
                    }

                    g.DrawImage(bmp, r.X, r.Y, r.Width, r.Height);

                    // A new bitmap and Graphics are made for every area, so each pair is released
                    // before the next pass.
                    gBMP.Dispose();
                    bmp.Dispose();
                }
            }
        }
    }
}
