/*
 * Paints the layout editor's tool strip in a dark style: a near-black background, translucent
 * rounded highlights on buttons that are pressed, checked or hovered, and a two-tone vertical
 * separator line.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    class LayoutEditorStripRenderer : ToolStripRenderer
    {
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            System.Drawing.Rectangle r = e.AffectedBounds;

            System.Drawing.Graphics g = e.Graphics;
            System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(27, 30, 33));
            g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.DimGray), r.X, r.Y + r.Height - 1, r.X + r.Width, r.Y + r.Height - 1);
            g.FillRectangle(sb, r);
            sb.Dispose();
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            System.Drawing.Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            int d = 0;
            // With d at 0 the highlight covers the whole item. The rounded shapes are inset one
            // pixel and shrunk by three pixels so that their edges stay inside it.
            Rectangle r = new Rectangle(d, d, e.Item.Width - 2*d, e.Item.Height - 2*d);
            ToolStripButton nb = (ToolStripButton)e.Item;
            // Buttons in none of these states get no background drawn.
            if (nb.Pressed || nb.Checked || nb.Selected)
            {
                LinearGradientBrush br = new LinearGradientBrush(r, Color.FromArgb(100, Color.White), Color.FromArgb(30, Color.LightGray), 45f);
                UIGraphics.DrawFilledRoundRect(g, new Pen(Color.Transparent, 4), br, r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3, 3);
                UIGraphics.DrawRoundRect(g, new Pen(Color.FromArgb(70, Color.White), 1f), r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3, 2f);
                br.Dispose();
                br = null;
            }
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            // A dim gray line at x 3 sits next to a translucent indigo line at x 4, running from 4
            // pixels below the top to 6 above the bottom, for an etched look.
            e.Graphics.DrawLine(new Pen(Color.DimGray), new Point(3, 4), new Point(3, e.Item.Height - 6));
            e.Graphics.DrawLine(new Pen(Color.FromArgb(100, Color.Indigo)), new Point(4, 4), new Point(4, e.Item.Height - 6));
        }
    }
}
