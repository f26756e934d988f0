/*
 * Hosts a dialog for editing a function expression, where a list of known functions, a usage panel
 * and a description panel follow the caret in the rich text box. Each text change, caret key,
 * click or list double-click runs the brace-match helper on the box, which returns a result
 * describing the function at the caret. SelectFunction then picks the matching list row, and that
 * row's selection change binds its description and rebuilds the usage text. The brace button then
 * turns blue or red from the same result. SetFuncList must be called before any row can be
 * matched, and the caller reads the text back with GetFunctionExpression and can keep FrmSize and
 * FontSize to reopen the dialog at the same size and font.
 */
namespace TallyConsoleApplication
{
    using FunctionEvaluator;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    public class frmFuncAssist : ShadedForm
    {
        /// <summary>
        /// Signalled whenever the form is activated, so a waiting thread can go on; nothing in this
        /// class resets it, so after the first activation it stays set.
        /// </summary>
        public System.Threading.ManualResetEvent manualResetEvent = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// True while the description box is shown; flipped on each formExpandButton_Click.
        /// </summary>
        private bool formExpanded = true;
        /// <summary>
        /// Same list object the list box uses as its data source, so list box indices index
        /// straight into it.
        /// </summary>
        private List<FunctionDefEntry> _expressionList;
        /// <summary>
        /// Entry whose usage text is shown; set only when the list selection moves to a valid row
        /// and kept when the selection is cleared, so UpdateUsageTextBox keeps rendering the last
        /// chosen function.
        /// </summary>
        private FunctionDefEntry _currentEntry;
        /// <summary>
        /// Description height saved just before collapsing; the box is anchored top and bottom, so
        /// after a collapse its own height has already shrunk and could not be used to restore it.
        /// </summary>
        private int originalTextBoxHeight;
        /// <summary>
        /// Last known form size, kept current by the Resize handler and exposed through FrmSize.
        /// </summary>
        private System.Drawing.Size frmSize;
        /// <summary>
        /// Point size of the expression box; the parameterless constructor leaves it at 0.
        /// </summary>
        private float fontSize;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox funcListBox;
        private System.Windows.Forms.RichTextBox funcUsageTextBox;
        private System.Windows.Forms.TextBox funcDescriptionTextBox;
        private System.Windows.Forms.Panel funcPanel;
        private System.Windows.Forms.RichTextBox expressionBox;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button cancelButton;
        private Glass.GlassButton braceValidateButton;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button btnFontSize;
        private System.Windows.Forms.ContextMenuStrip contextMSFontSize;
        private System.Windows.Forms.ToolStripMenuItem smallToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem normalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem largeToolStripMenuItem;
        

        /// <summary>
        /// Data Binding source for function description.
        /// </summary>
        private BindingSource bs = new BindingSource();

        /// <summary>
        /// EXACT_MATCH means the text ends with the whole name of the chosen entry, PARTIAL_MATCH
        /// that it ends with only a beginning of that name.
        /// </summary>
        public enum MatchResult
        {
            NO_MATCH = 0,
            PARTIAL_MATCH = 1,
            EXACT_MATCH = 2
        };

        /// <summary>
        /// Constructor.
        /// </summary>
        public frmFuncAssist()
        {
            InitializeComponent();
            this.frmSize = this.Size;
        }

        public frmFuncAssist(Size frmFuncSize, float frmfontSize)
        {
            InitializeComponent();
            // An empty size (0 by 0) keeps the size set in InitializeComponent.
            if (!frmFuncSize.IsEmpty)
            {
                Size = frmFuncSize;
            }
            // A size above 8 points replaces the expression font, for example 12 gives Tahoma 12;
            // 8 or below, including a stored 0, keeps the designer's Tahoma 11.25.
            if (!(frmfontSize <= 8F) || (frmfontSize > 18F))
            {
                this.expressionBox.Font = new Font("Tahoma", frmfontSize);
            }
            this.frmSize = this.Size;
            // Read back from the box so FontSize reports the font actually in use, 11.25 when the
            // argument was not applied.
            this.fontSize = this.expressionBox.Font.Size;
        }

        /// <summary>
        /// Read Only property.
        /// </summary>
        public bool ReadOnly
        {
            set
            {
                // Only the expression box turns read-only; the function list and the font menu
                // still respond.
                this.expressionBox.ReadOnly = value;
            }
            get
            {
                return this.expressionBox.ReadOnly;
            }
        }

        public Size FrmSize 
        { 
            set
            {
                this.frmSize = value;
            }
            get
            {
                return this.frmSize;
            }
         }

        public float FontSize
        {
            set
            {
                // Only stores the value; the font menu handlers apply it to the box themselves.
                this.fontSize = value;
            }
            get
            {
                return this.fontSize;
            }
        }

        /// <summary>
        /// Set the list of functions to be displayed.
        /// </summary>
        public void SetFuncList(List<FunctionDefEntry> expressionList)
        {
            // Both members name FunctionName, so each row shows and yields the function name.
            this.funcListBox.DisplayMember = "FunctionName";
            this.funcListBox.ValueMember = "FunctionName";
            // The field is assigned inside the same expression before the DataSource setter runs,
            // so a SelectedIndexChanged raised by binding already indexes into the new list.
            this.funcListBox.DataSource = _expressionList = expressionList;
        }

        /// <summary>
        /// Find the possible match within the function list.
        /// </summary>
        /// Returns the match result of the function name to the list.
        public MatchResult FindFunction(string funcName, out int possibleSelectedIndex)
        {
            // Stays -1 unless some suffix of funcName is found at the start of a function name.
            possibleSelectedIndex = -1;
            if (!string.IsNullOrEmpty(funcName))
            {
                if (this.funcListBox.DataSource != null)
                {
                    bool match = false;
                    int maxTokenLen = funcName.Length - 1;
                    int tokenLen = 1;

                    // Walks suffixes of funcName from the last character outward; i is the start
                    // and tokenLen the length, so i + tokenLen always equals funcName.Length. Each
                    // suffix that begins some list name overwrites the index, and longer suffixes
                    // that match nothing leave it in place. Example with list SUM, SUBSTR and text
                    // "a SUM": "M" and "UM" match nothing, "SUM" finds SUM at 0, and " SUM" starts
                    // with a space and ends the walk.
                    for (int i = maxTokenLen; (i >= 0) && !match; i--, tokenLen++)
                    {
                        string testToken = funcName.Substring(i, tokenLen);
                        // A space ends the token being typed, so no suffix reaching past it is
                        // tried.
                        if (testToken[0] == ' ')
                        {
                            break;
                        }
                        for (int j = 0; (j < this._expressionList.Count) && !match; j++)
                        {
                            // Case-insensitive prefix test in list order; with SUM before SUBSTR
                            // the token "SU" picks SUM.
                            if (_expressionList[j].FunctionName.StartsWith(testToken, StringComparison.OrdinalIgnoreCase))
                            {
                                possibleSelectedIndex = j;
                                break;
                            }
                        }
                    }

                    if (possibleSelectedIndex > -1)
                    {
                        // Exact only when the text ends with the whole name: "a SUM" against SUM
                        // is exact, "x+SU" against SUM is partial.
                        if (funcName.EndsWith(_expressionList[possibleSelectedIndex].FunctionName, StringComparison.OrdinalIgnoreCase))
                        {
                            return (MatchResult.EXACT_MATCH);
                        }
                        else
                        { 
                            return (MatchResult.PARTIAL_MATCH);
                        }
                    }
                }
            }

            return (MatchResult.NO_MATCH);
        }


        /// <summary>
        /// Highlight the possible match within the function list.
        /// </summary>
        /// Returns the match result of the function name to the list.
        public MatchResult SelectFunction(string funcName)
        {
            int possibleSelectedIndex = -1;

            // Same suffix search as FindFunction, but the found row is also selected in the list
            // and a miss clears the selection.
            if (!string.IsNullOrEmpty(funcName))
            {
                if (this.funcListBox.DataSource != null)
                {
                    bool match = false;
                    int maxTokenLen = funcName.Length - 1;
                    int tokenLen = 1;

                    for (int i = maxTokenLen; (i >= 0) && !match; i--, tokenLen++)
                    {
                        string testToken = funcName.Substring(i, tokenLen);
                        if (testToken[0] == ' ')
                        {
                            break;
                        }
                        for (int j = 0; (j < this._expressionList.Count) && !match; j++)
                        {
                            if (_expressionList[j].FunctionName.StartsWith(testToken, StringComparison.OrdinalIgnoreCase))
                            {
                                possibleSelectedIndex = j;
                                break;
                            }
                        }
                    }

                    if (possibleSelectedIndex > -1)
                    {
                        // Changing the selection raises SelectedIndexChanged, which binds the
                        // description and redraws the usage text for the new row.
                        this.funcListBox.SelectedIndex = possibleSelectedIndex;
                        this.funcListBox.SelectedItem = _expressionList[possibleSelectedIndex];
                        this.funcListBox.Invalidate();
                        if (funcName.EndsWith(this._expressionList[possibleSelectedIndex].FunctionName, StringComparison.OrdinalIgnoreCase))
                        {
                            return (MatchResult.EXACT_MATCH);
                        }
                        else
                        {
                            return (MatchResult.PARTIAL_MATCH);
                        }
                    }
                }
            }

            // Reached only after a miss, including empty text or no list; the change handler
            // ignores index -1, so _currentEntry and both panels keep their content.
            if(possibleSelectedIndex == -1)
            {
                this.funcListBox.SelectedIndex = -1;
            }

            return (MatchResult.NO_MATCH);
        }

        public void SelectFunction(FunctionEvaluator.FuncExprEvaluator.FuncExprResult result)
        {
            MatchResult match = MatchResult.NO_MATCH;

            if (this.funcListBox.DataSource != null)
            {
                int possibleSelectedIndex;

                // Tries the name being typed at the caret first, then the enclosing call at the
                // caret, then the enclosing call, stopping at the first that matches at all.
                match = FindFunction(result.FunctionNameAtCursorPrefix, out possibleSelectedIndex);
                if (match == MatchResult.NO_MATCH && !string.IsNullOrEmpty(result.ParentFunctionNameAtCursor))
                {
                    match = FindFunction(result.ParentFunctionNameAtCursor, out possibleSelectedIndex);
                }

                if (match == MatchResult.NO_MATCH && !string.IsNullOrEmpty(result.ParentFunctionName))
                {
                    match = FindFunction(result.ParentFunctionName, out possibleSelectedIndex);
                }

                if ((match != MatchResult.NO_MATCH) && (possibleSelectedIndex >= 0))
                {
                    // Selecting the row fires SelectedIndexChanged, which resets the usage text
                    // with no highlight; the update below runs after it and adds the parameter
                    // highlight.
                    this.funcListBox.SelectedIndex = possibleSelectedIndex;
                    this.funcListBox.SelectedItem = _expressionList[possibleSelectedIndex];
                    this.funcListBox.Invalidate();
                }
            }

            if (match == MatchResult.EXACT_MATCH)
            {
                // A parameter is highlighted only on an exact match with the call still open at
                // the caret; a closed call, a partial name or no match all pass -1.
                if (result.FunctionClosedAtCursor)
                {
                    UpdateUsageTextBox(-1);
                }
                else
                {
                    UpdateUsageTextBox(result.CurrentParameterIdx);
                }
            }
            else if (match == MatchResult.PARTIAL_MATCH)
            {
                UpdateUsageTextBox(-1);
            }
            else
            {
                // With no match and the call closed at the caret the list selection is dropped,
                // while the usage text is still redrawn for the last chosen entry.
                if (result.FunctionClosedAtCursor)
                {
                    this.funcListBox.SelectedIndex = -1;
                }

                UpdateUsageTextBox(-1);
            }
        }

        /// <summary>
        /// Function list box index changed event.
        /// </summary>
        private void funcListBox_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            if (this.funcListBox.SelectedIndex >= 0)
            {
                // The list box index is used directly on _expressionList, relying on the list box
                // being bound to that same list.
                FunctionDefEntry funcEntry = _expressionList[this.funcListBox.SelectedIndex];

                this._currentEntry = funcEntry;
                bs.DataSource = funcEntry;
                // Cleared first because WinForms rejects a second binding to the same Text
                // property.
                this.funcDescriptionTextBox.DataBindings.Clear();
                this.funcDescriptionTextBox.DataBindings.Add(new Binding("Text", bs, "FunctionLongDescription", true, DataSourceUpdateMode.OnPropertyChanged));
                UpdateUsageTextBox(-1);
            } 
        }

        public void UpdateUsageTextBox(int highlightIdx)
        {
            if (this._currentEntry != null)
            {
                // Replaces the whole usage RTF on each call; -1 is passed wherever no parameter is
                // current, and with no entry chosen yet the box is left as it was.
                this.funcUsageTextBox.Rtf = FunctionAssist.BuildRTFForFunction(this._currentEntry, highlightIdx);
            }
        }

        private void funcListBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // Shrunk by one pixel because DrawRectangle strokes one pixel past the given size, so
            // the frame stays inside the row.
            Rectangle rec = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height - 1);
            // With the 15 pixel item height halfWay is 7, giving a 7 pixel top band and an 8 pixel
            // bottom band.
            int halfWay = e.Bounds.Height / 2;
            SolidBrush highTxt = new SolidBrush(Color.FromArgb(210, 210, 230));
            SolidBrush highBg = new SolidBrush(Color.FromArgb(240, 240, 250));
            e.DrawBackground();

            // Selected rows get the darker top band, the lighter bottom band and a gray frame;
            // other rows are painted white over the default background, covering the system
            // highlight.
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                Rectangle topHalf = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, halfWay);
                Rectangle bottomHalf = new Rectangle(e.Bounds.X, e.Bounds.Y + (halfWay), e.Bounds.Width, e.Bounds.Height - halfWay);

                e.Graphics.FillRectangle(highTxt, topHalf);
                e.Graphics.FillRectangle(highBg, bottomHalf);
                e.Graphics.DrawRectangle(Pens.Gray, rec);
            }
            else
            {
                e.Graphics.FillRectangle(Brushes.White, e.Bounds);
                e.Graphics.DrawRectangle(Pens.White, rec);
            }

            // Both brushes are created and disposed for every row drawn.
            highBg.Dispose();
            highTxt.Dispose();
            // Check that its not an empty line before drawing.
            if (e.Index >= 0)
            {
                e.Graphics.DrawString(((System.Windows.Forms.ListBox)sender).Items[e.Index].ToString(),
                                             e.Font, Brushes.Black, e.Bounds, StringFormat.GenericDefault);
            }
        }

        private void frmFuncAssist_Activated(object sender, System.EventArgs e)
        {
            manualResetEvent.Set();
        }

        private void frmFuncAssist_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Bring the main form to foreground.
            frmTallySystem.mainFormControl.Activate();
        }


        private void funcUsageTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            // Bring the main form to foreground.
            frmTallySystem.mainFormControl.Activate();
        }

        private void funcDescriptionTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            // Bring the main form to foreground.
            frmTallySystem.mainFormControl.Activate();
        }

        private void funcPanel_MouseClick(object sender, MouseEventArgs e)
        {
            // Bring the main form to foreground.
            frmTallySystem.mainFormControl.Activate();
        }

        private void formExpandButton_Click(object sender, EventArgs e)
        {
            if (this.formExpanded)
            {
                // Collapse subtracts the description height plus a 5 pixel gap and expand adds the
                // saved height plus the same gap: a 101 pixel box shrinks the form by 106 and the
                // next click grows it by 106.
                this.originalTextBoxHeight = this.funcDescriptionTextBox.Height;
                this.Height -= this.funcDescriptionTextBox.Height + 5;
            }
            else
            {
                this.Height += this.originalTextBoxHeight + 5;
            }
            this.formExpanded = !this.formExpanded;
            this.Invalidate();

            // Bring the main form to foreground.
            frmTallySystem.mainFormControl.Activate();
        }

        private void expressionBox_TextChanged(object sender, EventArgs e)
        {
            // Detached while the brace helper runs so any text change it makes on the box does not
            // re-enter this handler, then attached again.
            this.expressionBox.TextChanged -= new EventHandler(this.expressionBox_TextChanged);
            FunctionEvaluator.FuncExprEvaluator.FuncExprResult result = FunctionAssist.UpdateRTFExpressionBraceMatch(this.expressionBox, FunctionAssist.CursorPreprocess.NONE);
            this.expressionBox.TextChanged += new EventHandler(this.expressionBox_TextChanged);

            // Invalidate(true) includes child controls and Update paints at once, so the new
            // colouring shows before the list and panels change.
            this.expressionBox.Invalidate(true);
            this.expressionBox.Update();

            // A null result leaves the list, panels and brace button as they were.
            if (result != null)
            {
                SelectFunction(result);
                SetBraceValidationStatus(result.FunctionClosed);
            }
        }

        private void frmFuncAssist_Shown(object sender, EventArgs e)
        {
            this.expressionBox.Focus();
            // Caret goes to the end of any preset text before the first brace pass, so matching
            // starts from there.
            this.expressionBox.SelectionStart = this.expressionBox.TextLength;
            this.DrawBraceMatchesInEditBox();
        }

        /// <summary>
        /// Set the function expression.
        /// </summary>
        public void SetExpression(string s)
        {
            // Assigning different text raises TextChanged, which runs the brace pass and the list
            // matching.
            this.expressionBox.Text = s;
            this.expressionBox.Focus();
        }

        private void expressionBox_KeyDown(object sender, KeyEventArgs e)
        {

            // KeyDown fires before the caret moves, so each navigation key passes the move it is
            // about to make along to the helper.
            if (e.KeyData == Keys.Left)
            {
                DrawBraceMatchesInEditBox(FunctionAssist.CursorPreprocess.LEFT);
            }
            else if (e.KeyData == Keys.Right)
            {
                DrawBraceMatchesInEditBox(FunctionAssist.CursorPreprocess.RIGHT);
            }
            else if (e.KeyData == Keys.Home)
            {
                DrawBraceMatchesInEditBox(FunctionAssist.CursorPreprocess.HOME);
            }
            else if (e.KeyData == Keys.End)
            {
                DrawBraceMatchesInEditBox(FunctionAssist.CursorPreprocess.END);
            }
            else if (e.KeyData == (Keys.OemCloseBrackets | Keys.Control))  // Ctrl + '}' allows to jump between brace matches.
            {
                 // KeyData must equal exactly Ctrl plus the close-bracket key; the brace pass
                 // reruns only when the helper returns true.
                 e.Handled = true;
                 if (FunctionAssist.MoveCursorToMatchingBracePair(this.expressionBox))
                {
                     DrawBraceMatchesInEditBox(FunctionAssist.CursorPreprocess.NONE);
                }
            }
            else if (e.KeyData == Keys.Return)
            {
                 // Handled keeps Enter from reaching the box as a new line before the dialog
                 // closes with OK.
                 e.Handled = true;
                 this.DialogResult = DialogResult.OK;
                 this.Close();
            }
            else if (e.KeyData == Keys.Escape)
            {
                 e.Handled = true;
                 this.DialogResult = DialogResult.Cancel;
                 this.Close();
            }
        }

        private void expressionBox_MouseClick(object sender, MouseEventArgs e)
        {
            DrawBraceMatchesInEditBox();
        }

        private void DrawBraceMatchesInEditBox(FunctionAssist.CursorPreprocess cursorOffset = FunctionAssist.CursorPreprocess.NONE)
        {
            // Shared by clicks, navigation keys, Shown and list insertion; same steps as the
            // TextChanged handler but with a caret adjustment passed through.
            this.expressionBox.TextChanged -= new EventHandler(this.expressionBox_TextChanged);
            FunctionEvaluator.FuncExprEvaluator.FuncExprResult result = FunctionAssist.UpdateRTFExpressionBraceMatch(this.expressionBox, cursorOffset);
            this.expressionBox.TextChanged += new EventHandler(this.expressionBox_TextChanged);

            this.expressionBox.Invalidate(true);
            this.expressionBox.Update();

            if (result != null)
            {
                SelectFunction(result);
                SetBraceValidationStatus(result.FunctionClosed);
            }
        }

        private void funcListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.funcListBox.SelectedIndex >= 0)
            {
                // Saved first because assigning Text moves the caret.
                int start = this.expressionBox.SelectionStart;
                string function = this.funcListBox.Items[this.funcListBox.SelectedIndex].ToString();
                this.expressionBox.Text = this.expressionBox.Text.Insert(this.expressionBox.SelectionStart, this.funcListBox.Items[this.funcListBox.SelectedIndex].ToString() + "()");
                // Puts the caret between the inserted parentheses: with the caret at 4 and SUM
                // chosen, "SUM()" goes in at 4 and the caret lands at 4 + 3 + 1 = 8. Selected text
                // is not replaced; the name goes in front of it.
                this.expressionBox.SelectionStart = start + function.Length + 1;
                this.expressionBox.Focus();
                // Assigning Text already ran a brace pass with the caret elsewhere; this pass
                // repeats it at the final caret position.
                DrawBraceMatchesInEditBox();
            }
        }

        public string GetFunctionExpression()
        {
            return (this.expressionBox.Text);
        }

        private void frmFuncAssist_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Escape is caught at form level as well as in the box's KeyDown handler; either one
            // closes with Cancel.
            if (e.KeyData == Keys.Escape)
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        private void SetBraceValidationStatus(bool state)
        {
            // Blue with a light glow when the result reports the function closed, red with a red
            // glow otherwise; the tooltip text follows the same choice.
            if (state == true)
            {
                this.braceValidateButton.BackColor = Color.SteelBlue;
                this.braceValidateButton.GlowColor = Color.FromArgb(141, 189, 255);
                this.toolTip.SetToolTip(this.braceValidateButton, "Expression formatted properly");
            }
            else
            {
                this.braceValidateButton.BackColor = Color.Firebrick;
                this.braceValidateButton.GlowColor = Color.FromArgb(255, 40, 65);
                this.toolTip.SetToolTip(this.braceValidateButton, "Expression has brace mismatch(es)");
            }

            return;
        }

        private void frmFuncAssist_Resize(object sender, EventArgs e)
        {
            // Keeps FrmSize current so a caller can reopen the form through the constructor taking
            // a size.
            this.frmSize = this.Size;
        }

        private void smallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Stored before it is applied so FontSize reports it; all three menu sizes are above
            // 8, so passing FontSize back to the constructor applies them again.
            this.FontSize = 9;
            this.expressionBox.Font = new Font("Tahoma", this.FontSize);
        }

        private void normalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.FontSize = 11.25F;
            this.expressionBox.Font = new Font("Tahoma", this.FontSize);
        }

        private void largeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.FontSize = 15.75F;
            this.expressionBox.Font = new Font("Tahoma", this.FontSize);
        }

        private void btnFontSize_MouseClick(object sender, MouseEventArgs e)
        {
            // Opens the font menu at the pointer rather than at the button.
            this.contextMSFontSize.Show(Cursor.Position);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip and the font menu, both created with this container in
            // InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFuncAssist));
            this.funcListBox = new System.Windows.Forms.ListBox();
            this.funcUsageTextBox = new System.Windows.Forms.RichTextBox();
            this.funcDescriptionTextBox = new System.Windows.Forms.TextBox();
            this.funcPanel = new System.Windows.Forms.Panel();
            this.expressionBox = new System.Windows.Forms.RichTextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.braceValidateButton = new Glass.GlassButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnFontSize = new System.Windows.Forms.Button();
            this.contextMSFontSize = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.smallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.normalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.largeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.funcPanel.SuspendLayout();
            this.contextMSFontSize.SuspendLayout();
            this.SuspendLayout();
            // 
            // funcListBox
            // 
            this.funcListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.funcListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.funcListBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.funcListBox.FormattingEnabled = true;
            this.funcListBox.ItemHeight = 15;
            this.funcListBox.Location = new System.Drawing.Point(13, 79);
            this.funcListBox.Name = "funcListBox";
            this.funcListBox.ScrollAlwaysVisible = true;
            this.funcListBox.Size = new System.Drawing.Size(101, 154);
            this.funcListBox.TabIndex = 0;
            this.funcListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.funcListBox_DrawItem);
            this.funcListBox.SelectedIndexChanged += new System.EventHandler(this.funcListBox_SelectedIndexChanged);
            this.funcListBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.funcListBox_MouseDoubleClick);
            // 
            // funcUsageTextBox
            // 
            this.funcUsageTextBox.BackColor = System.Drawing.Color.White;
            this.funcUsageTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.funcUsageTextBox.DetectUrls = false;
            this.funcUsageTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.funcUsageTextBox.ForeColor = System.Drawing.Color.Black;
            this.funcUsageTextBox.Location = new System.Drawing.Point(0, 0);
            this.funcUsageTextBox.Name = "funcUsageTextBox";
            this.funcUsageTextBox.ReadOnly = true;
            this.funcUsageTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.funcUsageTextBox.Size = new System.Drawing.Size(447, 47);
            this.funcUsageTextBox.TabIndex = 1;
            this.funcUsageTextBox.Text = "";
            this.funcUsageTextBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.funcUsageTextBox_MouseClick);
            // 
            // funcDescriptionTextBox
            // 
            this.funcDescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.funcDescriptionTextBox.BackColor = System.Drawing.Color.Ivory;
            this.funcDescriptionTextBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.funcDescriptionTextBox.ForeColor = System.Drawing.Color.Black;
            this.funcDescriptionTextBox.Location = new System.Drawing.Point(119, 132);
            this.funcDescriptionTextBox.Multiline = true;
            this.funcDescriptionTextBox.Name = "funcDescriptionTextBox";
            this.funcDescriptionTextBox.ReadOnly = true;
            this.funcDescriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.funcDescriptionTextBox.Size = new System.Drawing.Size(449, 101);
            this.funcDescriptionTextBox.TabIndex = 2;
            this.funcDescriptionTextBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.funcDescriptionTextBox_MouseClick);
            // 
            // funcPanel
            // 
            this.funcPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.funcPanel.BackColor = System.Drawing.Color.Transparent;
            this.funcPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.funcPanel.Controls.Add(this.funcUsageTextBox);
            this.funcPanel.Location = new System.Drawing.Point(119, 78);
            this.funcPanel.Name = "funcPanel";
            this.funcPanel.Size = new System.Drawing.Size(449, 49);
            this.funcPanel.TabIndex = 3;
            this.funcPanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.funcPanel_MouseClick);
            // 
            // expressionBox
            // 
            this.expressionBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.expressionBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.expressionBox.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.expressionBox.Location = new System.Drawing.Point(12, 45);
            this.expressionBox.Name = "expressionBox";
            this.expressionBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.expressionBox.Size = new System.Drawing.Size(520, 27);
            this.expressionBox.TabIndex = 25;
            this.expressionBox.Text = "";
            this.expressionBox.WordWrap = false;
            this.expressionBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.expressionBox_MouseClick);
            this.expressionBox.TextChanged += new System.EventHandler(this.expressionBox_TextChanged);
            this.expressionBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.expressionBox_KeyDown);
            // 
            // OKButton
            // 
            this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(215, 247);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 26;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(296, 247);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 27;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // braceValidateButton
            // 
            this.braceValidateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.braceValidateButton.BackColor = System.Drawing.Color.SteelBlue;
            this.braceValidateButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.braceValidateButton.Location = new System.Drawing.Point(538, 43);
            this.braceValidateButton.Name = "braceValidateButton";
            this.braceValidateButton.Size = new System.Drawing.Size(32, 29);
            this.braceValidateButton.TabIndex = 28;
            this.braceValidateButton.Text = "( )";
            this.braceValidateButton.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnFontSize
            // 
            this.btnFontSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFontSize.ContextMenuStrip = this.contextMSFontSize;
            this.btnFontSize.Image = ((System.Drawing.Image)(resources.GetObject("btnFontSize.Image")));
            this.btnFontSize.Location = new System.Drawing.Point(530, 247);
            this.btnFontSize.Name = "btnFontSize";
            this.btnFontSize.Size = new System.Drawing.Size(37, 23);
            this.btnFontSize.TabIndex = 29;
            this.btnFontSize.UseVisualStyleBackColor = true;
            this.btnFontSize.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnFontSize_MouseClick);
            // 
            // contextMSFontSize
            // 
            this.contextMSFontSize.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.smallToolStripMenuItem,
            this.normalToolStripMenuItem,
            this.largeToolStripMenuItem});
            this.contextMSFontSize.Name = "contextMSFontSize";
            this.contextMSFontSize.Size = new System.Drawing.Size(132, 94);
            // 
            // smallToolStripMenuItem
            // 
            this.smallToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smallToolStripMenuItem.Name = "smallToolStripMenuItem";
            this.smallToolStripMenuItem.Size = new System.Drawing.Size(131, 30);
            this.smallToolStripMenuItem.Text = "Small";
            this.smallToolStripMenuItem.Click += new System.EventHandler(this.smallToolStripMenuItem_Click);
            // 
            // normalToolStripMenuItem
            // 
            this.normalToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.normalToolStripMenuItem.Name = "normalToolStripMenuItem";
            this.normalToolStripMenuItem.Size = new System.Drawing.Size(131, 30);
            this.normalToolStripMenuItem.Text = "Normal";
            this.normalToolStripMenuItem.Click += new System.EventHandler(this.normalToolStripMenuItem_Click);
            // 
            // largeToolStripMenuItem
            // 
            this.largeToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.largeToolStripMenuItem.Name = "largeToolStripMenuItem";
            this.largeToolStripMenuItem.Size = new System.Drawing.Size(131, 30);
            this.largeToolStripMenuItem.Text = "Large";
            this.largeToolStripMenuItem.Click += new System.EventHandler(this.largeToolStripMenuItem_Click);
            // 
            // frmFuncAssist
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(580, 282);
            this.Controls.Add(this.braceValidateButton);
            this.Controls.Add(this.btnFontSize);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.expressionBox);
            this.Controls.Add(this.funcPanel);
            this.Controls.Add(this.funcDescriptionTextBox);
            this.Controls.Add(this.funcListBox);
            this.Location = new System.Drawing.Point(500, 500);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFuncAssist";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Function Assistant";
            this.Activated += new System.EventHandler(this.frmFuncAssist_Activated);
            this.Shown += new System.EventHandler(this.frmFuncAssist_Shown);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.frmFuncAssist_MouseClick);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.frmFuncAssist_PreviewKeyDown);
            this.Resize += new System.EventHandler(this.frmFuncAssist_Resize);
            this.Controls.SetChildIndex(this.funcListBox, 0);
            this.Controls.SetChildIndex(this.funcDescriptionTextBox, 0);
            this.Controls.SetChildIndex(this.funcPanel, 0);
            this.Controls.SetChildIndex(this.expressionBox, 0);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.Controls.SetChildIndex(this.btnFontSize, 0);
            this.Controls.SetChildIndex(this.braceValidateButton, 0);
            this.funcPanel.ResumeLayout(false);
            this.contextMSFontSize.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
