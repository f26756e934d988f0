using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace CSharpCustomTabControl
{
    [ToolboxBitmap(typeof(TabControl))]
    public class GardadexStyleTabControl : TabControl
    {

        /// Current display manager
        private TabControlDisplayManager _DisplayManager = TabControlDisplayManager.Custom;

        /// <summary>
        /// Set style expression
        /// </summary>
        public GardadexStyleTabControl()
        {
            // _DisplayManager is initialised to Custom before the constructor body runs, so this
            // branch always applies at construction.
            if (_DisplayManager.Equals(TabControlDisplayManager.Custom))
            {
                this.SetStyle(ControlStyles.UserPaint, true);
                // Fixes the tab strip height at 15 pixels for the custom look.
                this.ItemSize = new Size(0, 15);
                this.Padding = new Point(9, 0);
            }
            // Double buffering and ResizeRedraw stop flicker and stale strips when the control is
            // resized.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.ResizeRedraw = true;
        }

        #region properties

        /// <summary>
        /// Get or set tab display manager
        /// </summary>
        [DefaultValue(typeof(TabControlDisplayManager), "Custom")]
        public TabControlDisplayManager DisplayManager
        {
            get { return _DisplayManager; }
            set
            {
                //if value changed
                if (_DisplayManager != value)
                {
                    _DisplayManager = value;
                    if (_DisplayManager.Equals(TabControlDisplayManager.Custom))
                    {
                        this.SetStyle(ControlStyles.UserPaint, true);
                        this.ItemSize = new Size(0, 15);
                        this.Padding = new Point(9, 0);
                    }
                    else
                    {
                        // With UserPaint off, the system draws the tabs again; Padding (6,3) is
                        // TabControl's default.
                        this.SetStyle(ControlStyles.UserPaint, false);
                        this.ItemSize = new Size(0, 0);
                        this.Padding = new Point(6, 3);
                    }
                }
            }
        }

        #endregion properties

        #region Draw Control 
        /// <summary>
        /// At run time the parent's background and content are painted under the control, so the
        /// area around the tabs looks transparent. In the designer a solid dark fill is used
        /// instead.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (this.DesignMode == false)
            {
                InvokePaintBackground(this.Parent, pevent);
                InvokePaint(this.Parent, pevent);
            }
            else
            {
                Brush sb = new SolidBrush(Color.FromArgb(38, 42, 47));

                pevent.Graphics.FillRectangle(sb, this.Bounds);
                sb.Dispose();
            }

        }
        /// <summary>
        /// The page border is drawn after the tabs, so it covers any tab pixels it overlaps.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            PaintAllTheTabs(e);
            PaintTheTabPageBorder(e);
            PaintTheSelectedTab(e);
        }


        private void PaintAllTheTabs(PaintEventArgs e)
        {
            if (this.TabCount > 0)
            {
                for (int i = 0; i < TabCount; i++)
                {
                    PaintTab(e, i);
                }

            }
        }

        private void PaintTab(PaintEventArgs e, int index)
        {
            GraphicsPath path = GetPath(index);
            PaintTabBackground(e.Graphics, index, path);
            PaintTabBorder(e.Graphics, index, path);
            PaintTabText(e.Graphics, index);
            PaintTabImage(e.Graphics, index);
        }

        private void PaintTabBackground
            (Graphics graph, int index, GraphicsPath path)
        {
            Rectangle tabBounds = GetTabRect(index);
            // Tabs with an empty rectangle get no fill.
            if (tabBounds.Width > 0 && tabBounds.Height > 0)
            {
                Brush backBrush;
                if (index == this.SelectedIndex)
                {
                    backBrush = new SolidBrush(Color.FromArgb(71, 105, 134));
                }
                else
                {
                    backBrush = new SolidBrush(Color.FromArgb(67, 74, 86));
                }
                graph.FillPath(backBrush, path);
                backBrush.Dispose();
            }
        }

        private void PaintTabBorder
    (Graphics graph, int index, GraphicsPath path)
        {
            Pen borderPen;

            if (index == this.SelectedIndex)
            {
                borderPen = new Pen(Color.FromArgb(38, 42, 47));
            }
            else
            {
                borderPen = new Pen(Color.FromArgb(38, 42, 47));
            }
            graph.DrawPath(borderPen, path);
            borderPen.Dispose();
        }


        private void PaintTabText(Graphics graph, int index)
        {
            Rectangle tabBounds = GetTabRect(index);
            tabBounds.X += 5;
            string tabTitle = TabPages[index].Text;
            StringFormat stringFormat = new StringFormat();
            //For leading alignment, far from origin.
            stringFormat.Alignment = StringAlignment.Near;
            //the text vertical aligns center.
            stringFormat.LineAlignment = StringAlignment.Center;
            //(...)
            stringFormat.Trimming = StringTrimming.EllipsisCharacter;

            Brush textBrush = new SolidBrush(this.ForeColor);
            Font textFont = this.Font;
            // The selected tab uses white bold text; the others use ForeColor.
            if (index == this.SelectedIndex)
            {
                textBrush = new SolidBrush(Color.White);
                textFont = new Font(this.Font, FontStyle.Bold);
            }
            else
            {
                textBrush = new SolidBrush(this.ForeColor);
            }
            graph.DrawString(tabTitle, textFont,
                textBrush, tabBounds, stringFormat);
            textBrush.Dispose();
        }

        /// <summary>
        /// Draw Image
        /// </summary>
        /// <param name="graph"></param>
        /// <param name="index"></param>
        private void PaintTabImage(Graphics graph, int index)
        {
            Image img = null;
            // ImageIndex takes precedence over ImageKey, and both need an ImageList.
            if (this.TabPages[index].ImageIndex > -1 && ImageList != null)
            {
                img = ImageList.Images[this.TabPages[index].ImageIndex];
            }
            else if (!string.IsNullOrWhiteSpace(TabPages[index].ImageKey) && ImageList != null)
            {
                img = ImageList.Images[this.TabPages[index].ImageKey];
            }
            if (img != null)
            {
                Rectangle tabBounds = GetTabRect(index);

                // Centres the image vertically, then moves it 3 pixels down, never above 0. For
                // example, a tab 15 high with a 9-high image gives (15-9)/2+3 = 6.
                int imgy = (tabBounds.Height - img.Height) / 2 + 3;
                if (imgy < 0) imgy = 0;
                // DrawImageUnscaled draws at the image's own size; the width and height passed do
                // not scale it. The image sits in a square at the tab's right end, Height pixels
                // from Right.
                graph.DrawImageUnscaled(img, tabBounds.Right - tabBounds.Height, imgy, tabBounds.Width, tabBounds.Height);
            }
        }

        private void PaintTheTabPageBorder(PaintEventArgs e)
        {
            if (this.TabCount > 0)
            {

                // All pages share the same bounds, so page 0's rectangle grown by one pixel frames
                // the display area for whichever page is shown.
                Rectangle rect = this.TabPages[0].Bounds;
                rect.Inflate(1, 1);
                ControlPaint.DrawBorder(e.Graphics, rect, Color.FromArgb(38, 42, 47), ButtonBorderStyle.Solid);
            }

        }

        private void PaintTheSelectedTab(PaintEventArgs e)
        {
            Pen selectPen = new Pen(new SolidBrush(Color.White), 4.0f);
            selectPen.Dispose();
        }


        /// <summary>
        /// Get path  according index
        /// </summary>
        private GraphicsPath GetPath(int index)
        {
            GraphicsPath path = new GraphicsPath();
            path.Reset();
            Rectangle tabBounds = GetTabRect(index);
            // Open path of left, top and right edges with no bottom, so the tab runs into the page
            // below. The +1 on the left leaves a one-pixel gap between neighbouring tabs. FillPath
            // closes the shape implicitly.
            path.AddLine(tabBounds.Left + 1, tabBounds.Bottom, tabBounds.Left + 1, tabBounds.Top);
            path.AddLine(tabBounds.Left + 1, tabBounds.Top, tabBounds.Left + tabBounds.Width, tabBounds.Top);
            path.AddLine(tabBounds.Left + tabBounds.Width, tabBounds.Top, tabBounds.Left + tabBounds.Width, tabBounds.Bottom);
            return path;
        }
        #endregion

        #region Events
        /// <summary>
        /// Change Tab Page 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelected(TabControlEventArgs e)
        {
            //pemanent drawing
            this.Invalidate();
        }

        /// <summary>
        /// Invalidating on both Selecting and Selected repaints the highlight as soon as the
        /// selection moves.
        /// </summary>
        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            //pemanent drawing
            this.Invalidate();
        }
        #endregion Events

        public enum TabControlDisplayManager
        {
            Default,
            Custom
        }

    }
}
