using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// The drawn area of one button position on a control panel layout object. It may hold a
    /// button (PButton) and shows whether it is selected, part of the highlighted group or under
    /// the mouse.
    /// </summary>
    public abstract class _ButtonOverlay : ObjectOverlay
    {
        /// <summary>
        /// Role of an LCP button: NONE for a position without a role, NORMAL for an ordinary
        /// (group) button, or one of the special panel functions.
        /// </summary>
        public enum LCPSpecialButtonType { NONE, NORMAL, TEST, SELECT, LOCK, RED_GREEN };

        public const int ButtonWidth = 45;
        public const int ButtonHeight = 45;

        /// <summary>
        /// Space between the buttons drawn next to each other.
        /// </summary>
        private const int BUTTON_MARGIN = 3;

        protected _PanelObject _panel;
        private int _index;
        private _PButton _pButton;
        private string _text;
        private bool _selected;
        private bool _selectedGroup;
        private bool _mouseOverButton;
        private bool _assigned;
        private LCPSpecialButtonType _lcpButtonType = LCPSpecialButtonType.NONE;

        protected _ButtonOverlay(_PanelObject panel, int x, int y, int index)
        {
            _panel = panel;
            _index = index;
            _location = new Rectangle(x, y, ButtonWidth, ButtonHeight);
        }

        /// <summary>
        /// Position on the panel, 0 based.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        public virtual _PButton PButton
        {
            get { return _pButton; }
            set { _pButton = value; }
        }

        /// <summary>
        /// Caption drawn on the button; when empty the button shows what is assigned to it.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        /// <summary>
        /// Set while the group the button belongs to is highlighted.
        /// </summary>
        public bool SelectedGroup
        {
            get { return _selectedGroup; }
            set { _selectedGroup = value; }
        }

        public bool MouseOverButton
        {
            get { return _mouseOverButton; }
        }

        public LCPSpecialButtonType LcpButtonType
        {
            get { return _lcpButtonType; }
            set { _lcpButtonType = value; }
        }

        public void MouseOverHighlightButton()
        {
            _mouseOverButton = true;
        }

        public void MouseOverUnhighlightButton()
        {
            _mouseOverButton = false;
        }

        /// <summary>
        /// Marks the position as holding a button; it is then drawn as assigned.
        /// </summary>
        public void AssignButton()
        {
            _assigned = true;
        }

        /// <summary>
        /// Marks the position as unused again, which also clears its LCP button type.
        /// </summary>
        public void UnassignButton()
        {
            _assigned = false;
            _lcpButtonType = LCPSpecialButtonType.NONE;
        }

        /// <summary>
        /// Reads a saved button type; anything unknown is a normal button.
        /// </summary>
        public static LCPSpecialButtonType GetLcpButtonTypeEnum(string typeName)
        {
            LCPSpecialButtonType type;
            if (!string.IsNullOrEmpty(typeName) && Enum.TryParse(typeName.Trim(), true, out type))
                return type;
            return LCPSpecialButtonType.NORMAL;
        }

        public static bool InLcpGroup(_ButtonOverlay overlay)
        {
            return overlay != null && overlay.PButton != null && overlay.PButton.AssignedLcpGroup != null;
        }

        /// <summary>
        /// Mouse click on the button, passed on by its panel (right button only).
        /// </summary>
        public virtual void OnMouseClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Text drawn on the button when no caption is set.
        /// </summary>
        protected abstract string GetLabel();

        public override void Paint(Graphics g)
        {
            PaintOverlay(g, Boundary);
        }

        /// <summary>
        /// Draws the button into the given rectangle: its face (coloured by state), its number and
        /// its label.
        /// </summary>
        public void PaintOverlay(Graphics g, Rectangle area)
        {
            Rectangle face = Rectangle.Inflate(area, -BUTTON_MARGIN, -BUTTON_MARGIN);
            if (face.Width <= 0 || face.Height <= 0)
                return;

            Color top, bottom;
            if (_selected)
            {
                top = Color.FromArgb(150, 180, 225);
                bottom = Color.FromArgb(90, 120, 170);
            }
            else if (_selectedGroup)
            {
                top = Color.FromArgb(225, 190, 110);
                bottom = Color.FromArgb(170, 130, 60);
            }
            else if (_assigned || PButton != null)
            {
                top = Color.FromArgb(120, 120, 135);
                bottom = Color.FromArgb(80, 80, 92);
            }
            else
            {
                top = Color.FromArgb(62, 62, 66);
                bottom = Color.FromArgb(42, 42, 46);
            }

            using (LinearGradientBrush faceBrush = new LinearGradientBrush(face, top, bottom, LinearGradientMode.Vertical))
            {
                g.FillRectangle(faceBrush, face);
            }
            using (Pen border = new Pen(_mouseOverButton ? Color.White : Color.FromArgb(20, 20, 20)))
            {
                g.DrawRectangle(border, face);
            }

            using (Font numberFont = new Font("Tahoma", 6.5f))
            using (Font labelFont = new Font("Tahoma", 7f))
            using (SolidBrush textBrush = new SolidBrush(Color.White))
            using (StringFormat centered = new StringFormat())
            {
                g.DrawString((_index + 1).ToString(), numberFont, Brushes.Gainsboro, face.X + 1, face.Y + 1);

                string label = string.IsNullOrEmpty(_text) ? GetLabel() : _text;
                if (!string.IsNullOrEmpty(label))
                {
                    centered.Alignment = StringAlignment.Center;
                    centered.LineAlignment = StringAlignment.Center;
                    centered.Trimming = StringTrimming.EllipsisCharacter;
                    RectangleF labelRect = new RectangleF(face.X + 1, face.Y + 9, face.Width - 2, face.Height - 10);
                    g.DrawString(label, labelFont, textBrush, labelRect, centered);
                }
            }
        }
    }
}
