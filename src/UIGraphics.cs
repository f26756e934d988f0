using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    class UIGraphics
    {
        /// <summary>
        /// Builds the outline clockwise from the top-left, alternating straight edges and quarter
        /// arcs, and then closes it. The arcs use a 2*radius box, so the radius should not exceed
        /// half the width or the height.
        /// </summary>
        public static GraphicsPath MakeRoundedRect(float X, float Y, float width, float height, float radius)
        {
            GraphicsPath pth = new GraphicsPath();

            // The straight edges stop at 2*radius from the far corner while the arcs start at
            // radius. The path joins the gaps with connecting segments, so the outline stays
            // continuous.
            pth.AddLine(X + radius, Y, X + width - (radius * 2), Y); //TOP)
            pth.AddArc(X + width - (radius * 2), Y, radius * 2, radius * 2, 270, 90); //TOP WITH RIGHT ^
            pth.AddLine(X + width, Y + radius, X + width, (Y + height) - (radius * 2)); //RIGHT
            pth.AddArc(X + width - (radius * 2), Y + height - (radius * 2), radius * 2, radius * 2, 0, 90); //RIGHT WITH BOTTOM ^
            pth.AddLine(X + width - (radius * 2), Y + height, X + radius, Y + height);
            pth.AddArc(X, Y + height - (radius * 2), radius * 2, radius * 2, 90, 90);
            pth.AddLine(X, Y + height - (radius * 2), X, Y + radius);
            pth.AddArc(X, Y, radius * 2, radius * 2, 180, 90);
            pth.CloseFigure();

            return pth;
        }

        /// <summary>
        /// Every coordinate is multiplied by overSampling so the shape can be drawn onto a larger
        /// bitmap and shrunk afterwards. Only arcs are added; GraphicsPath draws the connecting
        /// straight sides between them.
        /// </summary>
        public static GraphicsPath MakeRoundedRect(int overSampling, float x, float y, float width, float height, float radius)
        {
            GraphicsPath path = new GraphicsPath();

            path.StartFigure();
            // The arc box starts at x+width-radius, so each corner arc extends radius past the
            // nominal right and bottom edges. This is why the caller sizes its bitmap with extra
            // room.
            path.AddArc((x + width - radius) * overSampling, y * overSampling, radius * 2 * overSampling, radius * 2 * overSampling, 270, 90);
            path.AddArc((x + width - radius) * overSampling, (y + height - radius) * overSampling, radius * 2 * overSampling, radius * 2 * overSampling, 0, 90);
            path.AddArc(x * overSampling, (y + height - radius) * overSampling, radius * 2 * overSampling, radius * 2 * overSampling, 90, 90);
            path.AddArc(x * overSampling, y * overSampling, radius * 2 * overSampling, radius * 2 * overSampling, 180, 90);
            path.CloseFigure();

            return path;
        }

        //use this to draw the sides of 'boxes' with rounded corners.
        public static void DrawFilledRoundRectOversampled(Graphics g, Pen border, Brush fillBrush, int x, int y, int w, int h, float radius)
        {
            // Any drawing failure is traced and swallowed, so a bad size draws nothing instead of
            // breaking the paint.
            try
            {
                int oversampling = 2;
                // Sized as (w + 2x + radius) * 2, which leaves room for the arc overshoot. For
                // example, w=100, x=5, radius=8 gives 236 pixels.
                var hiResBitmap = new Bitmap((w + x + x + (int)radius) * oversampling, (h + y + y + (int)radius) * oversampling);

                // WITH DRAWING GRAPHIC
                using (Graphics hiResGraphics = Graphics.FromImage(hiResBitmap))
                {
                    // WORK AT HIGH RES
                    hiResGraphics.SmoothingMode = SmoothingMode.None;

                    // DRAW FIGURES
                    var path = MakeRoundedRect(oversampling, 0, 2, w - 6, h - 10, radius);
                    // The box is inset (w-6, h-10, offset 2 down) so the border pen stays inside
                    // the bitmap after scaling.
                    hiResGraphics.FillPath(fillBrush, path);
                    hiResGraphics.DrawPath(border, path);
                    path.Dispose();
                }


                // SHRINK TO TARGET RES
                Bitmap normalResBitmap = new Bitmap(hiResBitmap.Width / oversampling, hiResBitmap.Height / oversampling);

                // Halving the size with bicubic interpolation averages the jagged edges, which
                // gives smoothing even though SmoothingMode is None.
                using (Graphics normalResGraphics = Graphics.FromImage(normalResBitmap))
                {
                    normalResGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    normalResGraphics.DrawImage(hiResBitmap, 0, 0, normalResBitmap.Width, normalResBitmap.Height);
                }

                // DRAW ONTO TARGET GRAPHICS
                g.DrawImageUnscaled(normalResBitmap, x, y);
                normalResBitmap.Dispose();
                hiResBitmap.Dispose();
            }
            catch (Exception e)
            {
                // The line number passed here is a fixed literal, so it will not follow later
                // edits.
                Trace.WriteException(e, Utils.__FUNCTION__("DrawFilledRoundRectOversampled"), Utils.__LINE__(114));
            }
        }

        public static void DrawFilledRectangle(Graphics g, Pen border, Brush fillBrush, int x, int y, int w, int h)
        {
            g.FillRectangle(fillBrush, x, y, w, h);
            g.DrawRectangle(border, x, y, w, h);
        }


        public static void DrawRoundRect(Graphics g, Pen p, float X, float Y, float width, float height, float radius)
        {
            GraphicsPath path = MakeRoundedRect(X, Y, width, height, radius);
            g.DrawPath(p, path);
            path.Dispose();
        }

        public static void DrawRoundRect(Graphics g, Pen p, RectangleF rect, float radius)
        {
            DrawRoundRect(g, p, rect.Left, rect.Top, rect.Width, rect.Height, radius);
        }

        public static void DrawFilledRoundRect(Graphics g, Pen borderColour, Brush fillBrush, float X, float Y, float width, float height, float radius)
        {
            GraphicsPath path = MakeRoundedRect(X, Y, width, height, radius);
            g.FillPath(fillBrush, path);
            g.DrawPath(borderColour, path);
            path.Dispose();
        }

        /// <summary>
        /// Creates a GraphicsPath in the shape of a rectangle with a chipped bottom right corner used in TSI button
        /// images.
        /// </summary>
        public static GraphicsPath MakeChippedRect(float X, float Y, float width, float height)
        {
            // The cut is a quarter of the height, so a height of 40 chips off 10 pixels both
            // across and down at the top-left corner.
            float cutRatio = 0.25F;
            float cut = height * cutRatio;
            GraphicsPath path = new GraphicsPath();

            path.AddLine(X + cut, Y, X + width, Y);
            path.AddLine(X + width, Y, X + width, Y + height);
            path.AddLine(X + width, Y + height, X, Y + height);
            path.AddLine(X, Y + height, X, Y + cut);
            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Open path of just the chip diagonal and the top edge, used to stroke the upper border by
        /// itself.
        /// </summary>
        public static GraphicsPath MakeChippedRectUpperEdge(float X, float Y, float width, float height)
        {
            float cutRatio = 0.25F;
            float cut = height * cutRatio;
            GraphicsPath path = new GraphicsPath();

            path.AddLine(X, Y + cut, X + cut, Y);
            path.AddLine(X + cut, Y, X + width, Y);

            return path;
        }

        /// <summary>
        /// Creates a GraphicsPath in the shape of a slanted rectangle with a chipped bottom left corner used in TSI button
        /// images.
        /// </summary>
        public static GraphicsPath MakeSlantedChippedRectLeftEdge(float X, float Y, float width, float height, double angle)
        {
            // The cut is a tenth of the height. The angle arrives in degrees and is converted to
            // radians. xdu/ydu is the full slanted side; xdi/ydi is that side minus the cut.
            float cutRatio = 0.1F;
            float cut = height * cutRatio;
            angle *= Math.PI / 180;
            float xdu = (float)(height * Math.Cos(angle));
            float ydu = (float)(height * Math.Sin(angle));
            float xdi = (float)((height - cut) * Math.Cos(angle));
            float ydi = (float)((height - cut) * Math.Sin(angle));
            GraphicsPath path = new GraphicsPath();

            // Open path of two segments forming the chipped lower-left edge only.
            path.AddLine(X + xdu - xdi, Y + ydu - ydi, X + xdu - xdi, Y);
            path.AddLine(X + xdu, Y + ydu, X + xdu - xdi, Y + ydu - ydi);

            return path;
        }

        /// <summary>
        /// Parallelogram whose sides lean at the given angle. The top-left corner is chipped by cut
        /// measured along the slant, and the last edge is closed automatically.
        /// </summary>
        public static GraphicsPath MakeSlantedChippedRect(float X, float Y, float width, float height, double angle)
        {
            float cutRatio = 0.1F;
            float cut = height * cutRatio;
            angle *= Math.PI / 180;
            float xdi = (float)(cut * Math.Cos(angle));
            float ydi = (float)(cut * Math.Sin(angle));
            float xdu = (float)(height * Math.Cos(angle));
            float ydu = (float)(height * Math.Sin(angle));
            float xdic = (float)((height - cut) * Math.Cos(angle));
            float ydic = (float)((height - cut) * Math.Sin(angle));
            GraphicsPath path = new GraphicsPath();

            path.AddLine(X + xdi, Y, X + width, Y);
            path.AddLine(X + width, Y, X + width + xdu, Y + ydu);
            path.AddLine(X + width + xdu, Y + ydu, X + xdu, Y + ydu);
            path.AddLine(X + xdu, Y + ydu, X + xdu - xdic, Y + ydu - ydic);
            path.CloseFigure();

            return path;
        }

        public static void DrawChippedRect(Graphics g, Pen p, float X, float Y, float width, float height)
        {
            GraphicsPath path = MakeChippedRect(X, Y, width, height);
            g.DrawPath(p, path);
            path.Dispose();
        }

        public static void DrawFilledChippedRect(Graphics g, Pen borderColour, Brush fillBrush, float X, float Y, float width, float height)
        {
            GraphicsPath path = MakeChippedRect(X, Y, width, height);
            g.FillPath(fillBrush, path);
            g.DrawPath(borderColour, path);
            path.Dispose();
        }

        /// <summary>
        /// Outline only; the path is released right after drawing.
        /// </summary>
        public static void DrawSlantedChippedRect(Graphics g, Pen p, float X, float Y, float width, float height, double angle)
        {
            GraphicsPath path = MakeSlantedChippedRect(X, Y, width, height, angle);
            g.DrawPath(p, path);
            path.Dispose();
        }

        public static void DrawFilledSlantedChippedRect(Graphics g, Pen borderColour, Brush fillBrush, float X, float Y, float width, float height, double angle)
        {
            GraphicsPath path = MakeSlantedChippedRect(X, Y, width, height, angle);
            g.FillPath(fillBrush, path);
            g.DrawPath(borderColour, path);
            path.Dispose();
        }

        /// <summary>
        /// Draws a string that is rotated by the given angle around the given origin.
        /// </summary>
        /// <param name="g">The graphics object onto which to draw.</param>
        /// <param name="f">The font to use for the string.</param>
        /// <param name="s">The string to draw.</param>
        /// <param name="angle">The angle to rotate the string around the origin by.</param>
        /// <param name="b">The brush to use for the strings.</param>
        /// <param name="x">The x coordinate for the origin of the rotation.</param>
        /// <param name="y">The y coordinate for the origin of the rotation.</param>
        public static void RotateText(Graphics g, Font f, string s, float angle, Brush b, float x, float y)
        {
            //make sure angle is in 0 to 360 degree range..
            if (angle > 360)
            {
                while (angle > 360)
                    angle -= 360;
            }
            else if (angle < 0)
            {
                while (angle < 0)
                    angle += 360;
            }

            // Saving and restoring the state undoes the translate and rotate, so later drawing on
            // g is unaffected.
            GraphicsState gs = g.Save();
            g.TranslateTransform(x, y);
            g.RotateTransform(angle);
            g.DrawString(s, f, b, 0, 0);
            g.Restore(gs);
        }

        /// <summary>
        /// Determines if a given point is within a given polygon.
        /// </summary>
        /// <param name="polyCorners">The corners of the polygon.</param>
        /// <param name="p">The point.</param>
        public static bool PointInPoly(PointF[] polyCorners, PointF p)
        {
            // Even-odd ray casting: k trails i, so every edge including the closing one is tested.
            // The half-open Y test keeps a vertex from being counted twice. An empty array returns
            // false.
            int k = polyCorners.Length - 1;
            bool active = false;
            float x = p.X;
            float y = p.Y;
            for (int i = 0; i < polyCorners.Length; ++i)
            {
                if ((polyCorners[i].Y < y && (polyCorners[k].Y >= y)) || (polyCorners[k].Y < y && (polyCorners[i].Y >= y)))
                    if (polyCorners[i].X + (y - polyCorners[i].Y) /
                      (polyCorners[k].Y - polyCorners[i].Y) * (polyCorners[k].X - polyCorners[i].X) < x)
                        active = !active;
                k = i;
            }

            return active;
        }

        /// <summary>
        /// Calculates the size of the bounding rectange of text using the given settings but with a 1 pixel
        /// border on all sides.
        /// </summary>
        /// <param name="g">The graphics object onto which you will be drawing.</param>
        /// <param name="p">The point on g where the text origin will be.</param>
        /// <param name="font">The font of the text you will be drawing.</param>
        /// <param name="text">The text you will be drawing.</param>
        /// <param name="maxWidth">The maximum width of the text in pixels.</param>
        /// <returns>A rectangle describing the boundary of the text.</returns>
        public static RectangleF GetTextBoxBoundary(Graphics g, Point p, Font font, string text, int maxWidth)
        {
            // MeasureString wraps at maxWidth, so a long text grows taller instead of wider.
            SizeF size = g.MeasureString(text, font, maxWidth);

            RectangleF rect = new RectangleF(p, size);
            // Inflate(2, 2) grows each side by 2, adding 4 to both width and height.
            rect.Inflate(2, 2);

            return rect;
        }

        /// <summary>
        /// Draws a drop shadowed text box graphic on a given graphics object.
        /// </summary>
        /// <param name="g">The graphics object onto which to draw.</param>
        /// <param name="p">The point at which to draw the center left of the textbox</param>
        /// <param name="font">The font with which to draw the text</param>
        /// <param name="text">The text itself</param>
        /// <param name="maxWidth">The maximum width of the text box</param>
        public static void DrawShadedTextBox(Graphics g, Point p, Font font, string text, int maxWidth)
        {
            // Must measure the same way as GetTextBoxBoundary so that hit areas match what is
            // drawn.
            SizeF size = g.MeasureString(text, font, maxWidth);

            RectangleF rect = new RectangleF(p, size);
            //add a one pixel boarder around the text
            rect.Inflate(2, 2);

            GraphicsPath gp = new GraphicsPath();
            // The shadow uses the uninflated text size shifted by 9,9. It is painted first so the
            // box covers its top-left part.
            RectangleF dropShadow = new RectangleF(p, size);
            dropShadow.Offset(9, 9);

            gp.AddRectangle(dropShadow);
            PathGradientBrush pb = new PathGradientBrush(gp);
            pb.CenterColor = Color.Black;
            // The gradient runs from black at the centre to nearly transparent black (alpha 5) at
            // the edges, which softens the shadow.
            pb.SurroundColors = new Color[] { Color.FromArgb(5, Color.Black) };
            g.FillRectangle(pb, dropShadow);
            pb.Dispose();
            gp.Dispose();

            //create and draw the text box
            StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            // The brush, text brush, pen and StringFormat created here are never disposed.
            g.FillRectangle(new LinearGradientBrush(rect, Color.White, Color.LightSteelBlue, 90), rect);
            g.DrawString(text, font, new SolidBrush(Color.Black), rect, sf);
            g.DrawRectangle(new Pen(Color.Gray), rect.X, rect.Y, rect.Width, rect.Height);
        }

        public enum TriangleDirection
        {
            UP,
            DOWN,
            LEFT,
            RIGHT
        };

        public static void DrawFilledTriangle(Graphics g, Pen borderColour, Brush fillBrush, float X, float Y, float length, TriangleDirection direction)
        {
            GraphicsPath path = new GraphicsPath();

            PointF TopLeft = new PointF(X, Y);
            PointF TopRight = new PointF(X + length, Y);
            PointF BotLeft = new PointF(X, Y + length);
            PointF BotRight = new PointF(X + length, Y + length);

            // pt is the height of an equilateral triangle with side length, which is
            // length*sqrt(3)/2. For length 20 that gives about 17.3, so the apex sits within the
            // square.
            float sideMid = length / 2.0F;
            float pt = sideMid * (float)Math.Sqrt(3);

            PointF triPoint;
            PointF edgeL, edgeR;
            if (direction == TriangleDirection.UP)
            {
                edgeL = BotLeft;
                edgeR = BotRight;
                triPoint = new PointF(X + sideMid, Y + (length - pt));
            }
            else if (direction == TriangleDirection.LEFT)
            {
                edgeL = TopRight;
                edgeR = BotRight;
                triPoint = new PointF(X + (length - pt), Y + sideMid);
            }
            else if (direction == TriangleDirection.RIGHT)
            {
                edgeL = TopLeft;
                edgeR = BotLeft;
                triPoint = new PointF(X + pt, Y + sideMid);
            }
            else
            {
                edgeL = TopLeft;
                edgeR = TopRight;
                triPoint = new PointF(X + sideMid, Y + pt);
            }

            // The base is added first, then the two sides run out to the apex; CloseFigure joins
            // the end back to the start.
            path.AddLine(edgeL, edgeR);
            path.AddLine(edgeL, triPoint);
            path.AddLine(triPoint, edgeR);
            path.CloseFigure();

            g.FillPath(fillBrush, path);
            g.DrawPath(borderColour, path);
            path.Dispose();
        }
    }
}
