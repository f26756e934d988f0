// Stand-in for the third-party "Glass.GlassButton" WinForms control (not available as a package): a Button painted with a glass look, only the members the forms use.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Glass
{
    /// <summary>
    /// A button drawn as a rounded glass plate: the BackColor body, a shine over the upper half,
    /// a glow over the lower half while the mouse is over it, an outer border and an optional
    /// inner border. Click, DialogResult, Image and text behave as on a normal Button.
    /// </summary>
    public class GlassButton : Button
    {
        private Color _glowColor = Color.FromArgb(141, 189, 255);
        private Color _innerBorderColor = Color.Black;
        private Color _outerBorderColor = Color.White;
        private Color _shineColor = Color.White;
        private bool _showInnerBorder = true;

        private bool _isHovered;
        private bool _isPressed;

        public GlassButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            base.BackColor = Color.Black;
            base.ForeColor = Color.White;
        }

        /// <summary>
        /// Colour of the glow drawn over the lower half while the mouse is over the button.
        /// </summary>
        [Category("Appearance")]
        public virtual Color GlowColor
        {
            get { return _glowColor; }
            set { if (_glowColor != value) { _glowColor = value; Invalidate(); } }
        }

        /// <summary>
        /// Colour of the inner border (drawn only when ShowInnerBorder is true).
        /// </summary>
        [Category("Appearance")]
        public virtual Color InnerBorderColor
        {
            get { return _innerBorderColor; }
            set { if (_innerBorderColor != value) { _innerBorderColor = value; Invalidate(); } }
        }

        /// <summary>
        /// Colour of the outer border.
        /// </summary>
        [Category("Appearance")]
        public virtual Color OuterBorderColor
        {
            get { return _outerBorderColor; }
            set { if (_outerBorderColor != value) { _outerBorderColor = value; Invalidate(); } }
        }

        /// <summary>
        /// Colour of the shine over the upper half.
        /// </summary>
        [Category("Appearance")]
        public virtual Color ShineColor
        {
            get { return _shineColor; }
            set { if (_shineColor != value) { _shineColor = value; Invalidate(); } }
        }

        /// <summary>
        /// Whether the inner border is drawn.
        /// </summary>
        [Category("Appearance"), DefaultValue(true)]
        public virtual bool ShowInnerBorder
        {
            get { return _showInnerBorder; }
            set { if (_showInnerBorder != value) { _showInnerBorder = value; Invalidate(); } }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _isHovered = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _isHovered = false;
            _isPressed = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (mevent.Button == MouseButtons.Left)
            {
                _isPressed = true;
                Invalidate();
            }
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            _isPressed = false;
            Invalidate();
            base.OnMouseUp(mevent);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            _isHovered = _isPressed = false;
            Invalidate();
            base.OnEnabledChanged(e);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Corners outside the rounded plate show the parent.
            Color parentBack = Parent != null ? Parent.BackColor : SystemColors.Control;
            using (SolidBrush b = new SolidBrush(parentBack))
            {
                pevent.Graphics.FillRectangle(b, ClientRectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            if (rect.Width < 2 || rect.Height < 2)
            {
                return;
            }

            g.SmoothingMode = SmoothingMode.AntiAlias;
            int radius = Math.Max(2, Math.Min(6, Math.Min(rect.Width, rect.Height) / 4));

            Color body = BackColor.A == 0 && Parent != null ? Parent.BackColor : BackColor;
            if (!Enabled)
            {
                body = Blend(body, Color.Gray, 0.5f);
            }
            else if (_isPressed)
            {
                body = Blend(body, Color.Black, 0.3f);
            }

            using (GraphicsPath outer = RoundedRect(rect, radius))
            {
                using (SolidBrush b = new SolidBrush(body))
                {
                    g.FillPath(b, outer);
                }

                // Glow over the lower half while hovered.
                if (Enabled && _isHovered)
                {
                    Rectangle glowRect = new Rectangle(rect.X - rect.Width / 4, rect.Y + rect.Height / 2, rect.Width + rect.Width / 2, rect.Height);
                    using (GraphicsPath glowPath = new GraphicsPath())
                    {
                        glowPath.AddEllipse(glowRect);
                        using (PathGradientBrush pgb = new PathGradientBrush(glowPath))
                        {
                            pgb.CenterColor = Color.FromArgb(_isPressed ? 110 : 170, GlowColor);
                            pgb.SurroundColors = new Color[] { Color.FromArgb(0, GlowColor) };
                            Region old = g.Clip;
                            g.SetClip(outer, CombineMode.Intersect);
                            g.FillEllipse(pgb, glowRect);
                            g.Clip = old;
                        }
                    }
                }

                // Shine over the upper half.
                Rectangle shineRect = new Rectangle(rect.X, rect.Y, rect.Width, Math.Max(1, rect.Height / 2));
                using (GraphicsPath shinePath = RoundedRect(shineRect, radius))
                using (LinearGradientBrush lgb = new LinearGradientBrush(new Rectangle(shineRect.X, shineRect.Y, shineRect.Width, shineRect.Height + 1),
                                                                         Color.FromArgb(Enabled ? 110 : 60, ShineColor),
                                                                         Color.FromArgb(Enabled ? 30 : 15, ShineColor),
                                                                         LinearGradientMode.Vertical))
                {
                    g.FillPath(lgb, shinePath);
                }

                if (ShowInnerBorder && rect.Width > 4 && rect.Height > 4)
                {
                    Rectangle inner = Rectangle.Inflate(rect, -1, -1);
                    using (GraphicsPath innerPath = RoundedRect(inner, Math.Max(1, radius - 1)))
                    using (Pen p = new Pen(Color.FromArgb(Enabled ? 150 : 80, InnerBorderColor)))
                    {
                        g.DrawPath(p, innerPath);
                    }
                }

                using (Pen p = new Pen(Enabled ? OuterBorderColor : Blend(OuterBorderColor, body, 0.5f)))
                {
                    g.DrawPath(p, outer);
                }
            }

            g.SmoothingMode = SmoothingMode.Default;
            DrawImageAndText(g, Rectangle.Inflate(ClientRectangle, -3, -2));

            if (Focused && ShowFocusCues && Enabled)
            {
                ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(ClientRectangle, -3, -3), ForeColor, body);
            }
        }

        private void DrawImageAndText(Graphics g, Rectangle content)
        {
            Image image = Image;
            if (image == null && ImageList != null)
            {
                if (ImageIndex >= 0 && ImageIndex < ImageList.Images.Count)
                {
                    image = ImageList.Images[ImageIndex];
                }
                else if (!string.IsNullOrEmpty(ImageKey) && ImageList.Images.ContainsKey(ImageKey))
                {
                    image = ImageList.Images[ImageKey];
                }
            }

            string text = Text;
            bool hasText = !string.IsNullOrEmpty(text);
            Size textSize = hasText ? TextRenderer.MeasureText(g, text, Font) : Size.Empty;

            Rectangle textRect = content;
            if (image != null)
            {
                Size imgSize = image.Size;
                Rectangle imageRect;
                if (!hasText || TextImageRelation == TextImageRelation.Overlay)
                {
                    imageRect = Align(content, imgSize, ImageAlign);
                }
                else
                {
                    switch (TextImageRelation)
                    {
                        case TextImageRelation.ImageBeforeText:
                        case TextImageRelation.TextBeforeImage:
                            {
                                int total = imgSize.Width + 2 + textSize.Width;
                                int x = content.X + Math.Max(0, (content.Width - total) / 2);
                                int imgX = TextImageRelation == TextImageRelation.ImageBeforeText ? x : x + textSize.Width + 2;
                                int txtX = TextImageRelation == TextImageRelation.ImageBeforeText ? x + imgSize.Width + 2 : x;
                                imageRect = new Rectangle(imgX, content.Y + (content.Height - imgSize.Height) / 2, imgSize.Width, imgSize.Height);
                                textRect = new Rectangle(txtX, content.Y, Math.Min(textSize.Width, content.Right - txtX), content.Height);
                                break;
                            }
                        default:
                            {
                                int total = imgSize.Height + textSize.Height;
                                int y = content.Y + Math.Max(0, (content.Height - total) / 2);
                                int imgY = TextImageRelation == TextImageRelation.ImageAboveText ? y : y + textSize.Height;
                                int txtY = TextImageRelation == TextImageRelation.ImageAboveText ? y + imgSize.Height : y;
                                imageRect = new Rectangle(content.X + (content.Width - imgSize.Width) / 2, imgY, imgSize.Width, imgSize.Height);
                                textRect = new Rectangle(content.X, txtY, content.Width, textSize.Height);
                                break;
                            }
                    }
                }

                if (Enabled)
                {
                    g.DrawImage(image, imageRect);
                }
                else
                {
                    ControlPaint.DrawImageDisabled(g, image, imageRect.X, imageRect.Y, BackColor);
                }
            }

            if (hasText)
            {
                TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis | ToTextFormat(TextAlign);
                if (!UseMnemonic)
                {
                    flags |= TextFormatFlags.NoPrefix;
                }
                else if (!ShowKeyboardCues)
                {
                    flags |= TextFormatFlags.HidePrefix;
                }
                if (TextImageRelation == TextImageRelation.ImageBeforeText || TextImageRelation == TextImageRelation.TextBeforeImage)
                {
                    if (image != null)
                    {
                        flags = (flags & ~(TextFormatFlags.Right | TextFormatFlags.HorizontalCenter)) | TextFormatFlags.Left;
                    }
                }
                Color textColor = ForeColor;
                if (!Enabled)
                {
                    // Disabled text stays readable against the greyed body.
                    Color body = BackColor.A == 0 && Parent != null ? Parent.BackColor : BackColor;
                    textColor = Blend(body, Color.Gray, 0.5f).GetBrightness() > 0.45f ? Color.FromArgb(80, 80, 80) : Color.FromArgb(150, 150, 150);
                }
                TextRenderer.DrawText(g, text, Font, textRect, textColor, flags);
            }
        }

        private static Rectangle Align(Rectangle bounds, Size size, ContentAlignment align)
        {
            int x = bounds.X + (bounds.Width - size.Width) / 2;
            int y = bounds.Y + (bounds.Height - size.Height) / 2;
            if ((align & (ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft)) != 0)
            {
                x = bounds.X;
            }
            else if ((align & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
            {
                x = bounds.Right - size.Width;
            }
            if ((align & (ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight)) != 0)
            {
                y = bounds.Y;
            }
            else if ((align & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
            {
                y = bounds.Bottom - size.Height;
            }
            return new Rectangle(x, y, size.Width, size.Height);
        }

        private static TextFormatFlags ToTextFormat(ContentAlignment align)
        {
            TextFormatFlags flags;
            if ((align & (ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft)) != 0)
            {
                flags = TextFormatFlags.Left;
            }
            else if ((align & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
            {
                flags = TextFormatFlags.Right;
            }
            else
            {
                flags = TextFormatFlags.HorizontalCenter;
            }
            if ((align & (ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight)) != 0)
            {
                flags |= TextFormatFlags.Top;
            }
            else if ((align & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
            {
                flags |= TextFormatFlags.Bottom;
            }
            else
            {
                flags |= TextFormatFlags.VerticalCenter;
            }
            return flags;
        }

        private static GraphicsPath RoundedRect(Rectangle r, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            int d = radius * 2;
            if (d <= 0 || d > r.Width || d > r.Height)
            {
                path.AddRectangle(r);
                return path;
            }
            path.AddArc(r.X, r.Y, d, d, 180, 90);
            path.AddArc(r.Right - d, r.Y, d, d, 270, 90);
            path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90);
            path.AddArc(r.X, r.Bottom - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }

        private static Color Blend(Color a, Color b, float amountOfB)
        {
            return Color.FromArgb(
                a.A,
                (int)(a.R + (b.R - a.R) * amountOfB),
                (int)(a.G + (b.G - a.G) * amountOfB),
                (int)(a.B + (b.B - a.B) * amountOfB));
        }
    }
}
