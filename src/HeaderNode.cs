/*
 * Works out where the expand or collapse arrow is drawn for a tree node and remembers that spot.
 * The rectangle is computed once, from the node's expanded state, bounds and level at construction
 * time, so a new HeaderNode is needed after the node expands, collapses or moves.
 */
using System.Windows.Forms;
using System.Drawing;

namespace TallyConsoleApplication
{
    public class HeaderNode
    {
        TreeNode _node;
        Rectangle _glyphPosition;
        const int LEFT_MARGIN = 10;
        const int TOP_MARGIN = 0;

        public HeaderNode(TreeNode tn)
        {
            _node = tn;

            _glyphPosition = new Rectangle();

            // An expanded node gets the down-arrow size and a collapsed node gets the right-arrow
            // size.
            if (_node.IsExpanded)
            {
                _glyphPosition.Width = Properties.Resources.down_arrow_12.Width;
                _glyphPosition.Height = Properties.Resources.down_arrow_12.Height;
            }
            else
            {
                _glyphPosition.Width = Properties.Resources.right_arrow_12.Width;
                _glyphPosition.Height = Properties.Resources.right_arrow_12.Height;
            }

            // Centres the glyph vertically in the node's row. Example: bounds Y 40, row height 20
            // and glyph height 12 give 40 + (20-12)/2 = 44.
            _glyphPosition.Y = tn.Bounds.Y + (tn.Bounds.Height - (_glyphPosition.Height)) / 2 ;
            // Indents 20 pixels for each tree level after a 10-pixel margin, so a node at level 2
            // gets X = 50.
            _glyphPosition.X = LEFT_MARGIN + (tn.Level * 20);


        }

        public TreeNode Node { get { return _node; } }
        public Rectangle GlyphPosition { get { return _glyphPosition; } }
        public int GlyphTopMargin { get { return TOP_MARGIN; } }
        public int GlyphLeftMargin { get { return LEFT_MARGIN; } }
    }
}
