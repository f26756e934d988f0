/*
 * Paints a tool strip with custom visuals. The background gets a gray line along its bottom row,
 * then a translucent dark fill, then a light-gray-to-transparent vertical gradient over the whole
 * area. A button gets a rounded, lightly filled and outlined highlight only while it is pressed,
 * checked or selected. Each separator is drawn as two adjacent thin vertical lines.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// A renderer for the tool strip control on the bottom of the monitor wall (the control for panning
    /// and other things).
    /// </summary>
    class LayoutEditorStripRenderer : ToolStripRenderer
    {
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            Rectangle bounds = e.AffectedBounds;
            Rectangle rect = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height - 30);
            Graphics g = e.Graphics;
            // Alpha 120 over a dark blue-gray lets content behind the strip show through.
            SolidBrush SB = new SolidBrush(Color.FromArgb(120, Color.FromArgb(20, 20, 40)));
            // The gradient runs top to bottom, from light gray at alpha 100 to fully transparent.
            LinearGradientBrush LB = new LinearGradientBrush(bounds, Color.FromArgb(100, Color.LightGray), Color.Transparent, LinearGradientMode.Vertical);
            g.DrawLine(new Pen(Color.DimGray), bounds.X, bounds.Y+bounds.Height-1, bounds.X+bounds.Width, bounds.Y+bounds.Height-1);
            g.FillRectangle(SB, bounds);
            g.FillRectangle(LB, bounds);
            LB.Dispose();
            LB.Dispose();
            SB.Dispose();
            SB = null;
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int pad = 0;

            // With pad at 0, r covers the whole item. The shapes start at 1,1 and are 3 smaller in
            // each direction: a 36 by 36 button gets 33 by 33.
            Rectangle r = new Rectangle(pad, pad, e.Item.Width - 2 * pad, (int)(e.Item.Height - 2 * pad));
            // The cast throws InvalidCastException for any item that is not a ToolStripButton, so
            // strips using this renderer must hold only buttons here.
            ToolStripButton s = (ToolStripButton)e.Item;
            // Buttons in none of these states draw nothing, so the strip background shows through.
            if (s.Pressed || s.Checked || s.Selected)
            {
                LinearGradientBrush lb = new LinearGradientBrush(r,
                    Color.FromArgb(100,Color.White) , Color.FromArgb(30,Color.LightGray), 45);

                UIGraphics.DrawFilledRoundRect(g, new Pen(Color.Transparent, 4), lb, r.X + 1, r.Y + 1,
                    r.Width - 3, r.Height - 3, 3);
                UIGraphics.DrawRoundRect(g, new Pen(Color.FromArgb(70, Color.White), 1),
                    r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3, 2);
                lb.Dispose();
                lb = null;
            }
        }
        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            Rectangle r = new Rectangle(0, 2, e.Item.Width, e.Item.Height - 4);
            
            // A dark line at x 3 and a faint indigo line at x 4 run from y 4 to 6 above the
            // bottom.
            e.Graphics.DrawLine(new Pen(Color.DimGray), new Point(3, 4), new Point(3, e.Item.Height-6));
            e.Graphics.DrawLine(new Pen(Color.FromArgb(100,Color.Indigo)), new Point(4, 4), new Point(4, e.Item.Height-6));
        }
    }
}
