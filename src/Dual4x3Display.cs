using System.Drawing;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Windows representation of the UMD Dual 4x3 Display object: two 4:3 displays side by side,
    /// one text section each.
    /// </summary>
    class Dual4x3Display : DisplayObject
    {
        private const double ASPECT_RATIO = (double)4.0 / 3.0;
        /// <summary>
        /// Last size is shared by every instance, so a new display opens at the size the most
        /// recent one was given; -1 means none has been set yet.
        /// </summary>
        private static int lastHeight = -1;
        private static int lastWidth = -1;
        public const int INITIAL_HEIGHT = 6 * 15;
        public const int INITIAL_WIDTH = 12 * 15;

        public Dual4x3Display(Point p, bool textIsBelow)
        {
            this.LayoutObjectType = LayoutObjectType.UMD_DUAL_4x3;
            this.TextIsBelow = textIsBelow;

            if (lastHeight <= 0 || lastWidth <= 0)
            { lastHeight = INITIAL_HEIGHT; lastWidth = INITIAL_WIDTH; }
            this.Height = lastHeight;
            this.Width = lastWidth;
            this.Top = p.Y;
            this.Left = p.X;
            UpdatePosition();

            InitializeLayers();
        }

        public override Rectangle Section1Area
        {
            get { return ((UMDDualDisplayOverlay)_displayOverlay).GetDisplayAreas()[0]; }
        }

        public override Rectangle Section2Area
        {
            get { return ((UMDDualDisplayOverlay)_displayOverlay).GetDisplayAreas()[1]; }
        }

        /// <summary>
        /// Layers in draw order: displays, info, then text on top, anchored at opposite edges.
        /// </summary>
        public override void InitializeLayers()
        {
            _sectionReference = new object[this.MaxSections];

            _displayOverlay = new UMDDualDisplayOverlay(ASPECT_RATIO, this);
            _textOverlay = new UMDTextOverlay(this);

            Rectangle r = new Rectangle(this.Left, this.Top, this.Width, this.Height);

            _displayOverlay.Boundary = r;
            _displayOverlay.Anchor = (_textIsBelow ? Anchor.TOP : Anchor.BOTTOM);
            _displayOverlay.SetDisplayAreas();

            _textOverlay.Boundary = r;
            _textOverlay.ResizeOnHeight = true;
            _textOverlay.Anchor = (_textIsBelow ? Anchor.BOTTOM : Anchor.TOP);

            _layers.Add(_displayOverlay);
            _infoOverlay = new UMDInfoOverlay(this, _displayOverlay);
            _layers.Add(_infoOverlay);
            _layers.Add(_textOverlay);
        }

        public override int MaxSections
        {
            get { return 2; }
        }

        public override int Width
        {
            get { return base.Width; }
            set { lastWidth = base.Width = value; }
        }

        public override int Height
        {
            get { return base.Height; }
            set { lastHeight = base.Height = value; }
        }
    }
}
