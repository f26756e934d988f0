using System.Drawing;

namespace TallyConsoleApplication
{
    /// <summary>
    /// A display unit shown without a picture: only its tally text strip, split into as many
    /// sections as the assigned device uses. Also used to render UMD text into grid cells.
    /// </summary>
    class NoDisplay : DisplayObject
    {
        public const int INITIAL_HEIGHT = 2 * 15;
        public const int INITIAL_WIDTH = 12 * 15;
        private const int SHADOW_OFFSET = 3;

        private bool _drawShadows = true;

        public NoDisplay(Point p, bool textIsBelow)
        {
            this.LayoutObjectType = LayoutObjectType.UMD_NONE;
            this.TextIsBelow = textIsBelow;
            this.Height = INITIAL_HEIGHT;
            this.Width = INITIAL_WIDTH;
            this.Top = p.Y;
            this.Left = p.X;
            UpdatePosition();

            InitializeLayers();
        }

        /// <summary>
        /// Draw a drop shadow under the text strip (off when rendering into a grid cell).
        /// </summary>
        public bool DrawShadows
        {
            get { return _drawShadows; }
            set { _drawShadows = value; }
        }

        public override void InitializeLayers()
        {
            _sectionReference = new object[this.MaxSections];
            _textOverlay = new UMDTextOverlay(this);
            _textOverlay.Boundary = new Rectangle(this.Left, this.Top, this.Width, this.Height);
            _textOverlay.ResizeOnHeight = true;
            _textOverlay.Anchor = Anchor.MIDDLE;
            _layers.Add(_textOverlay);
        }

        public override int MaxSections
        {
            get { return 3; }
        }

        public override Rectangle Section1Area
        {
            get { return GetSectionArea(1); }
        }

        public override Rectangle Section2Area
        {
            get { return GetSectionArea(2); }
        }

        public override Rectangle Section3Area
        {
            get { return GetSectionArea(3); }
        }

        /// <summary>
        /// The strip is split evenly between the sections in use; a section past them has an empty
        /// area.
        /// </summary>
        private Rectangle GetSectionArea(int section)
        {
            int count = _textOverlay.SectionCount;
            if (section > count)
                return new Rectangle();
            int sectionWidth = Width / count;
            return new Rectangle(Left + (section - 1) * sectionWidth, Top, sectionWidth, Height);
        }

        /// <summary>
        /// Only the text strip is drawn, with no display body around it.
        /// </summary>
        public override void Paint(Graphics g)
        {
            if (_drawShadows)
            {
                using (SolidBrush shadow = new SolidBrush(Color.FromArgb(90, Color.Black)))
                {
                    g.FillRectangle(shadow, Left + SHADOW_OFFSET, Top + SHADOW_OFFSET, Width, Height);
                }
            }
            foreach (ObjectOverlay overlay in _layers)
            {
                overlay.Paint(g);
            }
        }
    }
}
