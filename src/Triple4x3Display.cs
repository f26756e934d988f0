using System.Drawing;
using System.Windows.Forms;

using System.Windows.Forms.Design;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Windows representation of the UMD Triple 4x3 Display object.
    /// </summary>
    class Triple4x3Display : DisplayObject
    {
        private const double ASPECT_RATIO = (double)4.0 / 3.0;
        /// <summary>
        /// Last size is shared by every instance, so a new display opens at the size the most
        /// recent one was given; -1 means none has been set yet.
        /// </summary>
        private static int lastHeight = -1;
        private static int lastWidth = -1;
        public const int INITIAL_HEIGHT = 75;
        public const int INITIAL_WIDTH = 180;

        /// <summary>
        /// Initializes a new instance of the Triple4x3Display class. 
        /// </summary>
        /// <param name="xUnits"></param>
        /// <param name="yUnits"></param>
        /// <param name="textIsBelow"></param>
        public Triple4x3Display(int xUnits, int yUnits, bool textIsBelow)
        {
            this.LayoutObjectType = LayoutObjectType.UMD_TRIPLE_4x3;
            this.TextIsBelow = textIsBelow;

            if (lastHeight <= 0 || lastWidth <= 0)
            { lastHeight = INITIAL_HEIGHT; lastWidth = INITIAL_WIDTH; }
            this.Height = lastHeight;
            this.Width = lastWidth;
            // Grid units are 15 pixels, so xUnits 4 gives Left 60.
            this.Top = yUnits * 15;
            this.Left = xUnits * 15;
            UpdatePosition();

            InitializeLayers();
        }

        /// <summary>
        /// Initializes a new instance of the Triple4x3Display class. 
        /// </summary>
        /// <param name="p"></param>
        /// <param name="textIsBelow"></param>
        public Triple4x3Display(Point p, bool textIsBelow)
        {
            this.LayoutObjectType = LayoutObjectType.UMD_TRIPLE_4x3;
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

        /// <summary>
        /// Gets the screen area of display object 1.
        /// </summary>
        public override Rectangle Section1Area
        {
            get
            {
                return ((UMDTripleDisplayOverlay)_displayOverlay).GetDisplayAreas()[0];
            }
        }

        /// <summary>
        /// Gets the screen area of display object 2.
        /// </summary>
        public override Rectangle Section2Area
        {
            get
            {
                return ((UMDTripleDisplayOverlay)_displayOverlay).GetDisplayAreas()[1];
            }
        }

        /// <summary>
        /// Gets the screen area of display object 3.
        /// </summary>
        public override Rectangle Section3Area
        {
            get
            {
                return ((UMDTripleDisplayOverlay)_displayOverlay).GetDisplayAreas()[2];
            }
        }

        /// <summary>
        /// Initializes the overlay layers of the display object.
        /// </summary>
        public override void InitializeLayers()
        {
            _sectionReference = new object[this.MaxSections];

            _displayOverlay = new UMDTripleDisplayOverlay(ASPECT_RATIO, this);
            _textOverlay = new UMDTextOverlay(this);

            Rectangle r = new Rectangle();
            r.Y = this.Top;
            r.X = this.Left;
            r.Width = this.Width;
            r.Height = this.Height;

            // Display overlay
            _displayOverlay.Boundary = r;
            // The display and text overlays are anchored to opposite edges so the text sits below
            // or above the image according to TextIsBelow.
            _displayOverlay.Anchor = (_textIsBelow ? Anchor.TOP : Anchor.BOTTOM);
            ((UMDTripleDisplayOverlay)_displayOverlay).SetDisplayAreas();

            // Text overlay
            _textOverlay.Boundary = r;
            _textOverlay.ResizeOnHeight = true;
            _textOverlay.Anchor = (_textIsBelow ? Anchor.BOTTOM : Anchor.TOP);

            // Layers are added in this order, display then info then text, and the info overlay is
            // built from the display overlay, so the display overlay must exist first.
            _layers.Add(_displayOverlay);

            // Info
            _infoOverlay = new UMDInfoOverlay(this, _displayOverlay);

            _layers.Add(_infoOverlay);
            _layers.Add(_textOverlay);
        }

        /// <summary>
        /// Gets the maximum number of display sections supported by this display object.
        /// </summary>
        public override int MaxSections
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// Gets or sets the width of the display object.
        /// </summary>
        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                // Each width set, including the one in the constructor, becomes the default size
                // for the next display created.
                lastWidth = base.Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the display object.
        /// </summary>
        public override int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                lastHeight = base.Height = value;
            }
        }
    }
}
