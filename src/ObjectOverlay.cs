using System.Drawing;

namespace TallyConsoleApplication
{
    /// <summary>
    /// One drawing layer of a layout object: the picture or text of a display, a panel button, or
    /// an axis or the grid of a tally map. The position is kept in layout (virtual) coordinates.
    /// </summary>
    public abstract class ObjectOverlay
    {
        /// <summary>
        /// Area covered by the overlay. Left/Top/Width/Height and Boundary all read and write it.
        /// </summary>
        protected Rectangle _location;
        /// <summary>
        /// Edge of the area the overlay's content is drawn against.
        /// </summary>
        protected Anchor _anchor = Anchor.NONE;

        public abstract void Paint(Graphics g);

        public virtual Rectangle Boundary
        {
            get { return _location; }
            set { _location = value; }
        }

        public virtual int Left
        {
            get { return _location.X; }
            set { _location.X = value; }
        }

        public virtual int Top
        {
            get { return _location.Y; }
            set { _location.Y = value; }
        }

        public virtual int Width
        {
            get { return _location.Width; }
            set { _location.Width = value; }
        }

        public virtual int Height
        {
            get { return _location.Height; }
            set { _location.Height = value; }
        }

        public virtual Anchor Anchor
        {
            get { return _anchor; }
            set { _anchor = value; }
        }
    }
}
