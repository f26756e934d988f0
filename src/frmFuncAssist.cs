/*
 * A dialog for editing one function expression with live help. Each text change, caret key, mouse
 * click or list double-click in the expression box goes to
 * FunctionAssist.UpdateRTFExpressionBraceMatch, which recolours the box and returns a
 * FuncExprEvaluator result. SelectFunction uses that result to pick the matching entry in the
 * function list and to show a warning label when a brace is unclosed. Changing the list selection
 * rebinds the description pane and rebuilds the usage pane. Callers should pass the function list
 * to SetFuncList before showing the form, and read GetFunctionExpression, FrmSize and FontSize
 * afterwards.
 */
using FunctionEvaluator;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class frmFuncAssist : ShadedForm
    {
        /// <summary>
        /// The same list object that SetFuncList gives the list box as its DataSource, so list box
        /// indexes can be used directly as indexes into it.
        /// </summary>
        List<FunctionDefEntry> _expressionList;
        /// <summary>
        /// Entry whose usage text UpdateUsageTextBox renders; it stays null until the list first
        /// has a selection.
        /// </summary>
        private FunctionDefEntry _currentEntry;
        /// <summary>
        /// A single BindingSource is reused: only its DataSource is swapped to the selected entry.
        /// </summary>
        private BindingSource bs = new BindingSource();
        /// <summary>
        /// Description box height saved on collapse, so the same amount can be added back on
        /// expand.
        /// </summary>
        private int originalTextBoxHeight;
        private bool formExpanded = true;
        /// <summary>
        /// Updated on every resize and exposed through FrmSize, so a caller can pass it back to the
        /// sizing constructor next time.
        /// </summary>
        private Size frmSize;
        private float fontSize;

        private System.ComponentModel.IContainer components;
        private ListBox funcListBox;
        private RichTextBox funcUsageTextBox;
        private TextBox funcDescriptionTextBox;
        private Panel funcPanel;
        private RichTextBox expressionBox;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;
        private ToolTip toolTip;
        private Button btnFontSize;
        private ContextMenuStrip contextMSFontSize;
        private ToolStripMenuItem smallToolStripMenuItem;
        private ToolStripMenuItem normalToolStripMenuItem;
        private ToolStripMenuItem largeToolStripMenuItem;
        private Panel expressionEntryPanel;
        private Label label1;
        private Label exprStatusLabel;

        /// <summary>
        /// Result of matching the text before the cursor against the function names: a name that
        /// merely starts with that text is partial, and text ending with the whole name is exact.
        /// </summary>
        public enum MatchResult
        {
            NO_MATCH = 0,
            PARTIAL_MATCH = 1,
            EXACT_MATCH = 2,
        }

        public frmFuncAssist()
        {
            InitializeComponent();
            frmSize = this.Size;
        }

        /// <summary>
        /// An empty size keeps the designer size; a non-empty one replaces it.
        /// </summary>
        public frmFuncAssist(Size frmFuncSize, float frmfontSize)
        {
            InitializeComponent();

            if (!frmFuncSize.IsEmpty)
            {
                this.Size = frmFuncSize;
            } 
               
            if (frmfontSize > 8.0 || frmfontSize > 18.0)
            {
                expressionBox.Font = new System.Drawing.Font("Tahoma", frmfontSize);
            }

            // Both fields are read back after any constructor changes, so FrmSize and FontSize
            // start as the values actually in effect.
            frmSize = Size;
            fontSize = expressionBox.Font.Size;
        }

        public bool ReadOnly
        {
            get
            {
                return (expressionBox.ReadOnly);
            }
            set
            {
                expressionBox.ReadOnly = value;
            }
        }

        public Size FrmSize
        {
            get
            {
                return frmSize;
            }
            set
            {
                frmSize = value;
            }
        }

        public float FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                fontSize = value;
            }
        }

        /// <summary>
        /// _expressionList is assigned inside the DataSource assignment, before the binding
        /// happens, so selection-change handling caused by the binding already indexes the new
        /// list.
        /// </summary>
        public void SetFuncList(List<FunctionDefEntry> expressionList)
        {
            funcListBox.DisplayMember = nameof(FunctionDefEntry.FunctionName);
            funcListBox.ValueMember = nameof(FunctionDefEntry.FunctionName);
            funcListBox.DataSource = _expressionList = expressionList;
        }

        /// <summary>
        /// Walks backwards from the end of funcName, growing a suffix one character at a time and
        /// stopping at the start or at a space. Each suffix that is a prefix of some name records
        /// the first such entry, so the longest matching suffix wins. With a list of SUM and SQRT,
        /// "x+SU" tries "U" (no match), "SU" (SUM), "+SU" and "x+SU" (no match), giving index 0 and
        /// PARTIAL_MATCH. "x+SUM" gives EXACT_MATCH, because it ends with "SUM". Returns NO_MATCH
        /// and index -1 on null or empty input or when no list is set.
        /// </summary>
        public MatchResult FindFunction(string funcName, out int possibleSelectedIndex)
        {
            bool foundPartialMatch = false;
            int tmpIndex = -1;

            possibleSelectedIndex = -1;

            if (!string.IsNullOrEmpty(funcName))
            {
                if (funcListBox.DataSource != null)
                {
                    int k = funcName.Length - 1;     // Start from the cursor
                    int len = 1;

                    while (k >= 0 && !foundPartialMatch)
                    {
                        string funcToCheck = funcName.Substring(k, len);

                        // Found a blank space
                        if (funcToCheck[0] == ' ')
                            break;

                        // The break only leaves this name loop; the outer loop goes on with a
                        // longer suffix.
                        for (int i = 0; i < _expressionList.Count && !foundPartialMatch; i++)
                        {
                            if (_expressionList[i].FunctionName.StartsWith(funcToCheck, StringComparison.OrdinalIgnoreCase))
                            {
                                possibleSelectedIndex = tmpIndex = i;

                                break;
                            }
                        }

                        k--;
                        len++;
                    }

                    if (tmpIndex > -1)
                    {
                        if (funcName.EndsWith(_expressionList[tmpIndex].FunctionName, StringComparison.OrdinalIgnoreCase))
                            return MatchResult.EXACT_MATCH;

                        return MatchResult.PARTIAL_MATCH;
                    }
                }
            }

            return MatchResult.NO_MATCH;
        }

        /// <summary>
        /// Uses the same backward suffix scan as FindFunction, but moves the list selection to the
        /// match and clears it when nothing matches, including on null or empty input.
        /// </summary>
        public MatchResult SelectFunction(string funcName)
        {
            bool foundPartialMatch = false;
            int tmpIndex = -1;

            if (!string.IsNullOrEmpty(funcName))
            {
                if (funcListBox.DataSource != null)
                {
                    int k = funcName.Length - 1;     // Start from the cursor
                    int len = 1;

                    while (k >= 0 && !foundPartialMatch)
                    {
                        string funcToCheck = funcName.Substring(k, len);

                        // Found a blank space
                        if (funcToCheck[0] == ' ')
                            break;

                        for (int i = 0; i < _expressionList.Count && !foundPartialMatch; i++)
                        {
                            if (_expressionList[i].FunctionName.StartsWith(funcToCheck, StringComparison.OrdinalIgnoreCase))
                            {
                                tmpIndex = i;

                                break;
                            }
                        }

                        k--;
                        len++;
                    }

                    if (tmpIndex > -1)
                    {
                        funcListBox.SelectedIndex = tmpIndex;
                        funcListBox.SelectedItem = _expressionList[tmpIndex];
                        funcListBox.Invalidate();

                        if (funcName.EndsWith(_expressionList[tmpIndex].FunctionName, StringComparison.OrdinalIgnoreCase))
                            return MatchResult.EXACT_MATCH;

                        return MatchResult.PARTIAL_MATCH;
                    }
                }
            }

            if (tmpIndex == -1)
            {
                funcListBox.SelectedIndex = -1;
            }

            return MatchResult.NO_MATCH;
        }

        /// <summary>
        /// Tries three names in order until one matches: the name prefix at the cursor, then the
        /// enclosing function at the cursor, then the parent function.
        /// </summary>
        public void SelectFunction(FuncExprEvaluator.FuncExprResult result)
        {
            MatchResult retMatchStatus = MatchResult.NO_MATCH;

            if (funcListBox.DataSource != null)
            {
                retMatchStatus = FindFunction(result.FunctionNameAtCursorPrefix, out int possibleSelectedIndex);

                if (retMatchStatus == MatchResult.NO_MATCH && !string.IsNullOrEmpty(result.ParentFunctionNameAtCursor))
                {
                    retMatchStatus = FindFunction(result.ParentFunctionNameAtCursor, out possibleSelectedIndex);
                }

                if (retMatchStatus == MatchResult.NO_MATCH && !string.IsNullOrEmpty(result.ParentFunctionName))
                {
                    retMatchStatus = FindFunction(result.ParentFunctionName, out possibleSelectedIndex);
                }

                // Selecting here can raise SelectedIndexChanged, which resets the usage text with
                // no parameter highlighted. The highlighting calls below therefore have to come
                // after the selection so they are not overwritten.
                if (retMatchStatus != MatchResult.NO_MATCH && possibleSelectedIndex >= 0)
                {
                    funcListBox.SelectedIndex = possibleSelectedIndex;
                    funcListBox.SelectedItem = _expressionList[possibleSelectedIndex];
                    funcListBox.Invalidate();
                }
            }

            if (retMatchStatus == MatchResult.EXACT_MATCH)
            {
                // A parameter is highlighted only for an exact match whose call is still open at
                // the cursor; otherwise -1 is passed, meaning no parameter.
                if (result.FunctionClosedAtCursor)
                {
                    UpdateUsageTextBox(-1);
                }
                else
                {
                    UpdateUsageTextBox(result.CurrentParameterIdx);
                }
            }
            else if (retMatchStatus == MatchResult.PARTIAL_MATCH)
            {
                UpdateUsageTextBox(-1);
            }
            else
            {
                // With no match and the call closed at the cursor, the list is cleared so no stale
                // function stays selected.
                if (result.FunctionClosedAtCursor)
                {
                    funcListBox.SelectedIndex = -1;
                }

                UpdateUsageTextBox(-1);
            }
        }

        private void funcListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (funcListBox.SelectedIndex >= 0)
            {
                FunctionDefEntry entry = _expressionList[funcListBox.SelectedIndex];
                _currentEntry = entry;

                bs.DataSource = entry;

                // Existing bindings are cleared first, because a control cannot have two bindings
                // on its Text property.
                funcDescriptionTextBox.DataBindings.Clear();
                funcDescriptionTextBox.DataBindings.Add
                    ("Text", bs, nameof(FunctionDefEntry.FunctionLongDescription), true, DataSourceUpdateMode.OnPropertyChanged);

                UpdateUsageTextBox(-1);
            }
        }

        /// <summary>
        /// Does nothing until an entry has been selected. highlightIdx is passed through to
        /// FunctionAssist.BuildRTFForFunction, and callers use -1 when no parameter applies.
        /// </summary>
        public void UpdateUsageTextBox(int highlightIdx)
        {
            if (_currentEntry != null)
                funcUsageTextBox.Rtf = FunctionAssist.BuildRTFForFunction(_currentEntry, highlightIdx);
        }

        /// <summary>
        /// The list is owner-drawn: the selected row gets a fixed blue fill, the others get the
        /// list background. The text comes from each item's ToString().
        /// </summary>
        private void funcListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(65,162,225)), e.Bounds);
            }
            else
            {
                e.Graphics.FillRectangle(new SolidBrush(funcListBox.BackColor), e.Bounds);
            }

            // Index is negative when the list has no item to draw, so only the background is
            // painted.
            if (e.Index >= 0)
                e.Graphics.DrawString(((ListBox)sender).Items[e.Index].ToString(), e.Font, new SolidBrush(funcListBox.ForeColor), e.Bounds, StringFormat.GenericDefault);
        }

        /// <summary>
        /// Set on every activation and never reset in this class, so once the form has been
        /// activated, any wait on it returns at once.
        /// </summary>
        public System.Threading.ManualResetEvent manualResetEvent = new System.Threading.ManualResetEvent(false);
        private void frmFuncAssist_Activated(object sender, EventArgs e)
        {
            manualResetEvent.Set();
        }

        /// <summary>
        /// Clicks on the form or its read-only panes hand activation back to the main form instead
        /// of leaving it here.
        /// </summary>
        private void frmFuncAssist_MouseClick(object sender, MouseEventArgs e)
        {
            frmTallySystem.mainFormControl.Activate();
        }

        private void funcUsageTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            frmTallySystem.mainFormControl.Activate();
        }

        private void funcDescriptionTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            frmTallySystem.mainFormControl.Activate();
        }

        private void funcPanel_MouseClick(object sender, MouseEventArgs e)
        {
            frmTallySystem.mainFormControl.Activate();
        }

        /// <summary>
        /// Collapsing removes the description box height plus a 5 pixel gap, and expanding adds the
        /// saved height and gap back. formExpanded starts true, so the first click collapses.
        /// </summary>
        private void formExpandButton_Click(object sender, EventArgs e)
        {
            if (formExpanded)
            {
                originalTextBoxHeight = funcDescriptionTextBox.Height;
                this.Height -= (funcDescriptionTextBox.Height + 5);
            }
            else
            {
                this.Height += (originalTextBoxHeight + 5);
            }

            formExpanded = !formExpanded;

            this.Invalidate();
            frmTallySystem.mainFormControl.Activate();
        }

        private void expressionBox_TextChanged(object sender, System.EventArgs e)
        {
            // The handler is detached while the box is recoloured, so changes made by
            // UpdateRTFExpressionBraceMatch do not re-enter this handler; it is attached again
            // straight after.
            expressionBox.TextChanged -= new System.EventHandler(this.expressionBox_TextChanged);

            FuncExprEvaluator.FuncExprResult result = FunctionAssist.UpdateRTFExpressionBraceMatch(expressionBox, FunctionAssist.CursorPreprocess.NONE);

            expressionBox.TextChanged += new System.EventHandler(this.expressionBox_TextChanged);

            // The box is repainted and updated at once, so the new colouring shows before the list
            // and usage panes change.
            expressionBox.Invalidate(true);
            expressionBox.Update();

            if (result != null)
            {
                SelectFunction(result);
                SetBraceValidationStatus(result.FunctionClosed);
            }
        }

        private void frmFuncAssist_Shown(object sender, EventArgs e)
        {
            expressionBox.Focus();
            // Puts the caret at the end of any text set earlier through SetExpression.
            expressionBox.SelectionStart = expressionBox.TextLength;

            expressionBox.ForeColor = Color.White;

            expressionBox.Text = expressionBox.Text;
            funcUsageTextBox.Text = funcUsageTextBox.Text;

            DrawBraceMatchesInEditBox(FunctionAssist.CursorPreprocess.NONE);
        }

        public void SetExpression(string s)
        {
            expressionBox.Text = s;
            expressionBox.Focus();
        }

        /// <summary>
        /// KeyDown comes before the caret moves, so each caret key passes the movement it is about
        /// to cause and the highlighting matches the caret's new position.
        /// </summary>
        private void expressionBox_KeyDown(object sender, KeyEventArgs e)
        {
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
            else if (e.KeyData == (Keys.OemCloseBrackets | Keys.Control))
            {
                e.Handled = true;

                if (FunctionAssist.MoveCursorToMatchingBracePair(expressionBox))
                {
                    DrawBraceMatchesInEditBox(FunctionAssist.CursorPreprocess.NONE);
                }
            }
            else if (e.KeyData == (Keys.Return))
            {
                // Enter and Escape close the dialog with OK and Cancel, and the key never reaches
                // the box.
                e.Handled = true;
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            else if (e.KeyData == (Keys.Escape))
            {
                e.Handled = true;
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
        }

        private void expressionBox_MouseClick(object sender, MouseEventArgs e)
        {
            DrawBraceMatchesInEditBox(FunctionAssist.CursorPreprocess.NONE);
        }

        /// <summary>
        /// Does the same work as expressionBox_TextChanged but with a caret movement supplied. The
        /// TextChanged handler is detached during the recolour for the same reason.
        /// </summary>
        private void DrawBraceMatchesInEditBox(FunctionAssist.CursorPreprocess cursorOffset)
        {
            expressionBox.TextChanged -= new System.EventHandler(this.expressionBox_TextChanged);
            FuncExprEvaluator.FuncExprResult result = FunctionAssist.UpdateRTFExpressionBraceMatch(expressionBox, cursorOffset);
            expressionBox.TextChanged += new System.EventHandler(this.expressionBox_TextChanged);

            expressionBox.Invalidate(true);
            expressionBox.Update();

            if (result != null)
            {
                SelectFunction(result);
                SetBraceValidationStatus(result.FunctionClosed);
            }
        }

        /// <summary>
        /// Inserts the selected name plus "()" at the caret and puts the caret between the
        /// parentheses. With the caret at 2 in "1+", inserting SUM gives "1+SUM()" and a caret of
        /// 2+3+1=6, just after "(".
        /// </summary>
        private void funcListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (funcListBox.SelectedIndex >= 0)
            {
                // Saved first, because assigning Text resets the caret.
                int selectionStart = expressionBox.SelectionStart;
                string selectionString = funcListBox.Items[funcListBox.SelectedIndex].ToString();

                expressionBox.Text = expressionBox.Text.Insert(expressionBox.SelectionStart,
                        funcListBox.Items[funcListBox.SelectedIndex].ToString() + "()");

                expressionBox.SelectionStart = selectionStart + selectionString.Length + 1;
                expressionBox.Focus();

                DrawBraceMatchesInEditBox(FunctionAssist.CursorPreprocess.NONE);
            }
        }

        public string GetFunctionExpression()
        {
            return (expressionBox.Text);
        }

        /// <summary>
        /// Catches Escape at the form level so Cancel also works when the expression box does not
        /// have focus.
        /// </summary>
        private void frmFuncAssist_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyData == (Keys.Escape))
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// The mismatch label is shown exactly when the evaluator reports the function as not
        /// closed.
        /// </summary>
        private void SetBraceValidationStatus(bool state)
        {
            if (!state)
            {
                exprStatusLabel.Visible = true;
            }
            else
            {
                exprStatusLabel.Visible = false;
            }
        }

        private void frmFuncAssist_Resize(object sender, EventArgs e)
        {

            frmSize = Size;
        }

        /// <summary>
        /// The three sizes match the fonts of the three menu items. FontSize is stored too, so a
        /// caller can pass it back to the constructor.
        /// </summary>
        private void smallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FontSize = 9.0F;
            expressionBox.Font = new System.Drawing.Font("Tahoma", FontSize);
        }

        private void normalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FontSize = 11.25F;
            expressionBox.Font = new System.Drawing.Font("Tahoma", FontSize);
        }

        private void largeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FontSize = 15.75F;
            expressionBox.Font = new System.Drawing.Font("Tahoma", FontSize);
        }

        /// <summary>
        /// The font menu opens at the mouse pointer on a plain left click, not only through the
        /// button's context menu.
        /// </summary>
        private void btnFontSize_MouseClick(object sender, MouseEventArgs e)
        {
            contextMSFontSize.Show(Cursor.Position);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The OK and Cancel buttons set the dialog result, and OK is also the accept button. The
        /// list's owner-draw mode is what makes funcListBox_DrawItem run.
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
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnFontSize = new System.Windows.Forms.Button();
            this.contextMSFontSize = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.smallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.normalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.largeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expressionEntryPanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.exprStatusLabel = new System.Windows.Forms.Label();
            this.funcPanel.SuspendLayout();
            this.contextMSFontSize.SuspendLayout();
            this.expressionEntryPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // funcListBox
            // 
            this.funcListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.funcListBox.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.funcListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.funcListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.funcListBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.funcListBox.ForeColor = System.Drawing.Color.White;
            this.funcListBox.FormattingEnabled = true;
            this.funcListBox.ItemHeight = 15;
            this.funcListBox.Location = new System.Drawing.Point(38, 130);
            this.funcListBox.Name = "funcListBox";
            this.funcListBox.ScrollAlwaysVisible = true;
            this.funcListBox.Size = new System.Drawing.Size(101, 212);
            this.funcListBox.TabIndex = 0;
            this.funcListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.funcListBox_DrawItem);
            this.funcListBox.SelectedIndexChanged += new System.EventHandler(this.funcListBox_SelectedIndexChanged);
            this.funcListBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.funcListBox_MouseDoubleClick);
            // 
            // funcUsageTextBox
            // 
            this.funcUsageTextBox.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.funcUsageTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.funcUsageTextBox.DetectUrls = false;
            this.funcUsageTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.funcUsageTextBox.ForeColor = System.Drawing.Color.White;
            this.funcUsageTextBox.Location = new System.Drawing.Point(0, 0);
            this.funcUsageTextBox.Name = "funcUsageTextBox";
            this.funcUsageTextBox.ReadOnly = true;
            this.funcUsageTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.funcUsageTextBox.Size = new System.Drawing.Size(433, 47);
            this.funcUsageTextBox.TabIndex = 1;
            this.funcUsageTextBox.Text = "";
            this.funcUsageTextBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.funcUsageTextBox_MouseClick);
            // 
            // funcDescriptionTextBox
            // 
            this.funcDescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.funcDescriptionTextBox.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.funcDescriptionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.funcDescriptionTextBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.funcDescriptionTextBox.ForeColor = System.Drawing.Color.White;
            this.funcDescriptionTextBox.Location = new System.Drawing.Point(145, 184);
            this.funcDescriptionTextBox.Multiline = true;
            this.funcDescriptionTextBox.Name = "funcDescriptionTextBox";
            this.funcDescriptionTextBox.ReadOnly = true;
            this.funcDescriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.funcDescriptionTextBox.Size = new System.Drawing.Size(434, 158);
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
            this.funcPanel.Location = new System.Drawing.Point(145, 130);
            this.funcPanel.Name = "funcPanel";
            this.funcPanel.Size = new System.Drawing.Size(435, 49);
            this.funcPanel.TabIndex = 3;
            this.funcPanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.funcPanel_MouseClick);
            // 
            // expressionBox
            // 
            this.expressionBox.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.expressionBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.expressionBox.DetectUrls = false;
            this.expressionBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.expressionBox.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.expressionBox.ForeColor = System.Drawing.Color.White;
            this.expressionBox.Location = new System.Drawing.Point(0, 0);
            this.expressionBox.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            this.expressionBox.Name = "expressionBox";
            this.expressionBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.expressionBox.Size = new System.Drawing.Size(540, 22);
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
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OKButton.Location = new System.Drawing.Point(221, 368);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 26;
            this.OKButton.Text = "&OK";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.Location = new System.Drawing.Point(312, 368);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 27;
            this.cancelButton.Text = "&Cancel";
            // 
            // btnFontSize
            // 
            this.btnFontSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFontSize.ContextMenuStrip = this.contextMSFontSize;
            this.btnFontSize.Image = ((System.Drawing.Image)(resources.GetObject("btnFontSize.Image")));
            this.btnFontSize.Location = new System.Drawing.Point(542, 348);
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
            // expressionEntryPanel
            // 
            this.expressionEntryPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.expressionEntryPanel.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.expressionEntryPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.expressionEntryPanel.Controls.Add(this.expressionBox);
            this.expressionEntryPanel.Location = new System.Drawing.Point(38, 73);
            this.expressionEntryPanel.Name = "expressionEntryPanel";
            this.expressionEntryPanel.Size = new System.Drawing.Size(542, 24);
            this.expressionEntryPanel.TabIndex = 30;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.label1.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(35, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 18);
            this.label1.TabIndex = 31;
            this.label1.Text = "Expression";
            // 
            // exprStatusLabel
            // 
            this.exprStatusLabel.AutoSize = true;
            this.exprStatusLabel.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.exprStatusLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.exprStatusLabel.ForeColor = System.Drawing.Color.IndianRed;
            this.exprStatusLabel.Location = new System.Drawing.Point(36, 100);
            this.exprStatusLabel.Name = "exprStatusLabel";
            this.exprStatusLabel.Size = new System.Drawing.Size(270, 14);
            this.exprStatusLabel.TabIndex = 32;
            this.exprStatusLabel.Text = "Expression has one or more brace mismatches";
            this.exprStatusLabel.Visible = false;
            // 
            // frmFuncAssist
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.ClientSize = new System.Drawing.Size(619, 410);
            this.Controls.Add(this.exprStatusLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.expressionEntryPanel);
            this.Controls.Add(this.btnFontSize);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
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
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Activated += new System.EventHandler(this.frmFuncAssist_Activated);
            this.Shown += new System.EventHandler(this.frmFuncAssist_Shown);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.frmFuncAssist_MouseClick);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.frmFuncAssist_PreviewKeyDown);
            this.Resize += new System.EventHandler(this.frmFuncAssist_Resize);
            this.Controls.SetChildIndex(this.funcListBox, 0);
            this.Controls.SetChildIndex(this.funcDescriptionTextBox, 0);
            this.Controls.SetChildIndex(this.funcPanel, 0);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.Controls.SetChildIndex(this.btnFontSize, 0);
            this.Controls.SetChildIndex(this.expressionEntryPanel, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.exprStatusLabel, 0);
            this.funcPanel.ResumeLayout(false);
            this.contextMSFontSize.ResumeLayout(false);
            this.expressionEntryPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
