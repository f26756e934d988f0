using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Draws the UMD display text by rendering a NoDisplay into an off-screen bitmap and copying
    /// that bitmap into the cell.
    /// </summary>
    class DataGridViewSRDrawCell : DataGridViewCell
    {
        NoDisplay srDisplay;
        public DataGridViewSRDrawCell()
            : base()
        {
            this.ValueType = typeof(string);

            srDisplay = new NoDisplay(new Point(0, 0),
                           true);
            srDisplay.DrawShadows = false;
        }

        public bool DesignMode
        {
            get
            {
                // True only when the host process is named devenv.
                return System.Diagnostics.Process.GetCurrentProcess().ProcessName == "devenv";
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, String errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            {
                /* we don't get all the stuff from constructor */
                srDisplay.Left = 0;
                // The display is drawn at the bitmap's origin. The bitmap itself is positioned at
                // cellBounds.
                srDisplay.Top = 0;

                //Width and height into the control are defined by the 'cellBounds' argument, which comiles down to the maximum pixel footprint that this control will be allowed to draw 
                srDisplay.Width = cellBounds.Width;
                srDisplay.Height = cellBounds.Height;

                // A value of any other type throws InvalidCastException. Null clears the text.
                UMDDevice.UMDDeviceLiveDisplayObject lobj = (UMDDevice.UMDDeviceLiveDisplayObject)value;
                if (lobj != null)
                {
                    // A null value leaves ReferencedObject from the previous paint in place.
                    srDisplay.ReferencedObject = lobj.UMDDevice;  //Subtly importnat step - this allows pixel resolution guesses to be possible, because the code knows textSize and device size
                    srDisplay.Section1Text = lobj.DisplayText;
                }
                else
                {
                    /* Otherwise this is pulled from the UMDKEYLIST */
                    srDisplay.Section1Text = null;
                }

                // A zero-width or zero-height cell makes the Bitmap constructor throw.
                Bitmap TextBoxBitMap = new Bitmap(cellBounds.Width, cellBounds.Height);
                Graphics grap = Graphics.FromImage(TextBoxBitMap);

                /* Display's draw function - you could probably paint it directly but I didn't want to do all tha work */
                srDisplay.Paint(grap);

                /* Copy bitmap to this  */
                graphics.DrawImageUnscaledAndClipped(TextBoxBitMap, cellBounds);

                grap.Dispose();

                TextBoxBitMap.Dispose();
            }
        }
    }
}
