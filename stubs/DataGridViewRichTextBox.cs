// Stand-in for the third-party "DataGridViewRichTextBox" DataGridView column/cell/editing control (not available as a package): only the members the grids use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DataGridViewRichTextBox
{
    /// <summary>
    /// DataGridView column whose cells hold RTF strings: the cells draw the formatted text and
    /// are edited in a RichTextBox.
    /// </summary>
    public class DataGridViewRichTextBoxColumn : DataGridViewColumn
    {
        public DataGridViewRichTextBoxColumn()
            : base(new DataGridViewRichTextBoxCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                if (value != null && !(value is DataGridViewRichTextBoxCell))
                {
                    throw new InvalidCastException("CellTemplate must be a DataGridViewRichTextBoxCell.");
                }
                base.CellTemplate = value;
            }
        }
    }

    /// <summary>
    /// Cell whose value is an RTF string (plain text is accepted too). It paints the text runs
    /// with their own colours and fonts; text in the default (black) colour takes the cell
    /// style's fore colour so it stays readable on the grid's background.
    /// </summary>
    public class DataGridViewRichTextBoxCell : DataGridViewCell
    {
        private struct TextRun
        {
            public string Text;
            public Color Color;
            public Font Font;
        }

        // Parsed runs per RTF string; painting happens on the UI thread only.
        private static readonly Dictionary<string, List<TextRun>> runCache = new Dictionary<string, List<TextRun>>();
        private static RichTextBox parser;
        private const int MaxCachedEntries = 2000;

        public override Type EditType
        {
            get { return typeof(DataGridViewRichTextBoxEditingControl); }
        }

        public override Type ValueType
        {
            get { return base.ValueType ?? typeof(string); }
        }

        public override Type FormattedValueType
        {
            get { return typeof(string); }
        }

        internal static bool IsRtf(string s)
        {
            return s != null && s.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal);
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            DataGridViewRichTextBoxEditingControl ctl = DataGridView.EditingControl as DataGridViewRichTextBoxEditingControl;
            if (ctl != null)
            {
                ctl.SetContent(initialFormattedValue as string);
            }
        }

        public override void DetachEditingControl()
        {
            base.DetachEditingControl();
            // For Mono: its grid leaves the editor shown unless the cell takes it away, as its own text box cell
            // does; the box stayed drawn over the cell after the edit, and a click on it kept the keys from the grid.
            if (Type.GetType("Mono.Runtime") != null)
            {
                DataGridView.EditingControl.Visible = false;
            }
        }

        public override bool KeyEntersEditMode(KeyEventArgs e)
        {
            // Printable keys start editing, as in a text box cell.
            if (((char.IsLetterOrDigit((char)e.KeyCode) && !(e.KeyCode >= Keys.F1 && e.KeyCode <= Keys.F24)) ||
                 (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.Divide) ||
                 (e.KeyCode >= Keys.OemSemicolon && e.KeyCode <= Keys.Oem102) ||
                 (e.KeyCode == Keys.Space && !e.Shift)) &&
                !e.Alt && !e.Control)
            {
                return true;
            }
            return base.KeyEntersEditMode(e);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                                      DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
                                      DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                      DataGridViewPaintParts paintParts)
        {
            if ((paintParts & DataGridViewPaintParts.Border) != 0)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }

            Rectangle borderWidths = BorderWidths(advancedBorderStyle);
            Rectangle valBounds = new Rectangle(cellBounds.X + borderWidths.X, cellBounds.Y + borderWidths.Y,
                                                cellBounds.Width - borderWidths.X - borderWidths.Width,
                                                cellBounds.Height - borderWidths.Y - borderWidths.Height);
            if (valBounds.Width <= 0 || valBounds.Height <= 0)
            {
                return;
            }

            bool selected = (cellState & DataGridViewElementStates.Selected) != 0 &&
                            (paintParts & DataGridViewPaintParts.SelectionBackground) != 0;
            Color backColor = selected ? cellStyle.SelectionBackColor : cellStyle.BackColor;
            Color foreColor = selected ? cellStyle.SelectionForeColor : cellStyle.ForeColor;

            if ((paintParts & DataGridViewPaintParts.Background) != 0 && backColor.A > 0)
            {
                using (SolidBrush b = new SolidBrush(backColor))
                {
                    graphics.FillRectangle(b, valBounds);
                }
            }

            if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0 && value != null)
            {
                Rectangle textBounds = new Rectangle(valBounds.X + cellStyle.Padding.Left + 2, valBounds.Y + cellStyle.Padding.Top,
                                                     valBounds.Width - cellStyle.Padding.Horizontal - 3, valBounds.Height - cellStyle.Padding.Vertical);
                if (textBounds.Width > 0 && textBounds.Height > 0)
                {
                    DrawRuns(graphics, textBounds, GetRuns(value.ToString()), cellStyle.Font, foreColor);
                }
            }

            if ((paintParts & DataGridViewPaintParts.Focus) != 0 && DataGridView != null && DataGridView.Focused &&
                DataGridView.CurrentCellAddress.X == ColumnIndex && DataGridView.CurrentCellAddress.Y == rowIndex)
            {
                ControlPaint.DrawFocusRectangle(graphics, new Rectangle(valBounds.X, valBounds.Y, valBounds.Width - 1, valBounds.Height - 1), Color.Empty, backColor);
            }

            if ((paintParts & DataGridViewPaintParts.ErrorIcon) != 0 && DataGridView != null && DataGridView.ShowCellErrors && !string.IsNullOrEmpty(errorText))
            {
                PaintErrorIcon(graphics, clipBounds, valBounds, errorText);
            }
        }

        private static void DrawRuns(Graphics graphics, Rectangle bounds, List<TextRun> runs, Font defaultFont, Color defaultColor)
        {
            const TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
                                          TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.PreserveGraphicsClipping;
            Region oldClip = graphics.Clip;
            graphics.SetClip(bounds, System.Drawing.Drawing2D.CombineMode.Intersect);
            int x = bounds.X;
            foreach (TextRun run in runs)
            {
                if (x >= bounds.Right)
                {
                    break;
                }
                Font font = run.Font ?? defaultFont;
                Color color = run.Color.IsEmpty ? defaultColor : run.Color;
                Size size = TextRenderer.MeasureText(graphics, run.Text, font, new Size(int.MaxValue, bounds.Height), flags);
                TextRenderer.DrawText(graphics, run.Text, font, new Rectangle(x, bounds.Y, size.Width + 1, bounds.Height), color, flags);
                x += size.Width;
            }
            graphics.Clip = oldClip;
        }

        /// <summary>
        /// Splits the cell content into runs of equal colour and font. An empty colour means
        /// "the cell's fore colour".
        /// </summary>
        private static List<TextRun> GetRuns(string content)
        {
            List<TextRun> runs;
            if (runCache.TryGetValue(content, out runs))
            {
                return runs;
            }

            runs = new List<TextRun>();
            if (!IsRtf(content))
            {
                runs.Add(new TextRun { Text = content.Replace("\r", "").Replace('\n', ' '), Color = Color.Empty, Font = null });
            }
            else
            {
                if (parser == null)
                {
                    parser = new RichTextBox();
                }
                try
                {
                    parser.Rtf = content;
                }
                catch (ArgumentException)
                {
                    parser.Text = content;
                }

                string text = parser.Text;
                int defaultArgb = parser.ForeColor.ToArgb();
                int blackArgb = Color.Black.ToArgb();
                int start = 0;
                while (start < text.Length)
                {
                    parser.Select(start, 1);
                    Color color = parser.SelectionColor;
                    Font font = parser.SelectionFont;
                    int end = start + 1;
                    while (end < text.Length)
                    {
                        parser.Select(end, 1);
                        if (parser.SelectionColor.ToArgb() != color.ToArgb() || !Equals(parser.SelectionFont, font))
                        {
                            break;
                        }
                        end++;
                    }
                    if (color.ToArgb() == defaultArgb || color.ToArgb() == blackArgb || color.A == 0)
                    {
                        color = Color.Empty;
                    }
                    runs.Add(new TextRun { Text = text.Substring(start, end - start).Replace("\r", "").Replace('\n', ' '), Color = color, Font = font });
                    start = end;
                }
            }

            if (runCache.Count >= MaxCachedEntries)
            {
                runCache.Clear();
            }
            runCache[content] = runs;
            return runs;
        }
    }

    /// <summary>
    /// RichTextBox used as the editing control of a DataGridViewRichTextBoxCell; its formatted
    /// value is the RTF of the box.
    /// </summary>
    public class DataGridViewRichTextBoxEditingControl : RichTextBox, IDataGridViewEditingControl
    {
        private DataGridView dataGridView;
        private int rowIndex;
        private bool valueChanged;
        private bool settingContent;
        private string lastText = string.Empty;

        public DataGridViewRichTextBoxEditingControl()
        {
            Multiline = false;
            BorderStyle = BorderStyle.None;
        }

        internal void SetContent(string content)
        {
            settingContent = true;
            if (DataGridViewRichTextBoxCell.IsRtf(content))
            {
                Rtf = content;
                // As the rich edit control, the closing \par ends the text; Mono's reader gives it a line of its own.
                if (Text.EndsWith("\n"))
                {
                    Select(TextLength - 1, 1);
                    SelectedText = "";
                }
            }
            else
            {
                Text = content ?? string.Empty;
            }
            lastText = Text;
            settingContent = false;
            valueChanged = false;
        }

        public DataGridView EditingControlDataGridView
        {
            get { return dataGridView; }
            set { dataGridView = value; }
        }

        public object EditingControlFormattedValue
        {
            get { return Rtf; }
            set { SetContent(value as string); }
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return Cursors.IBeam; }
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            Color back = dataGridViewCellStyle.BackColor;
            BackColor = back.A < 255 ? Color.FromArgb(255, back) : back;
            ForeColor = dataGridViewCellStyle.ForeColor;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Caret movement inside the text stays with the box; at the ends it goes to the grid.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Right:
                    return SelectionLength > 0 || SelectionStart < TextLength;
                case Keys.Left:
                    return SelectionLength > 0 || SelectionStart > 0;
                case Keys.Home:
                case Keys.End:
                    return SelectionLength != TextLength;
                case Keys.Delete:
                    return SelectionLength > 0 || SelectionStart < TextLength;
                case Keys.Back:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll)
            {
                SelectAll();
            }
            else
            {
                SelectionStart = TextLength;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Only a change of the text is an edit; recolouring (brace matching) is not.
            if (!settingContent && Text != lastText)
            {
                lastText = Text;
                valueChanged = true;
                if (dataGridView != null)
                {
                    dataGridView.NotifyCurrentCellDirty(true);
                }
            }
        }
    }
}
