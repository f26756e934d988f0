using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Properties of one tally map: the default control style given to each kind of output
    /// (UMD, GPI, LED, output control) when it is linked on the map without a style of its own,
    /// and the font of the input and output axes. OK writes them into the map and marks the
    /// session modified; Cancel leaves the map as it was.
    /// </summary>
    public class frmTallyMapProperties : ShadedForm
    {
        private const string NO_STYLE = "(none)";

        private System.ComponentModel.IContainer components = null;
        private TallyMap _tallyMap;

        private GroupBox stylesGroupBox;
        private Label umdStyleLabel;
        private Label gpiStyleLabel;
        private Label ledStyleLabel;
        private Label outputCtlStyleLabel;
        private ComboBox umdStyleComboBox;
        private ComboBox gpiStyleComboBox;
        private ComboBox ledStyleComboBox;
        private ComboBox outputCtlStyleComboBox;
        private GroupBox fontsGroupBox;
        private Label inputAxisLabel;
        private Label outputAxisLabel;
        private ComboBox inputAxisFontComboBox;
        private ComboBox outputAxisFontComboBox;
        private NumericUpDown inputAxisSizeBox;
        private NumericUpDown outputAxisSizeBox;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;

        public frmTallyMapProperties(TallyMap tallyMap)
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;

            _tallyMap = tallyMap;

            using (InstalledFontCollection fonts = new InstalledFontCollection())
            {
                foreach (FontFamily family in fonts.Families)
                {
                    inputAxisFontComboBox.Items.Add(family.Name);
                    outputAxisFontComboBox.Items.Add(family.Name);
                }
            }

            FillStyleList(umdStyleComboBox, Tables.umdControlExpList);
            FillStyleList(gpiStyleComboBox, Tables.gpiControlExpList);
            FillStyleList(ledStyleComboBox, Tables.LEDControlExpList);
            FillStyleList(outputCtlStyleComboBox, Tables.outputControlExpList);

            if (_tallyMap == null)
            {
                // Nothing to edit: the fields stay empty and OK only closes.
                stylesGroupBox.Enabled = false;
                fontsGroupBox.Enabled = false;
                return;
            }

            this.Text = "Tally Map Properties - " + _tallyMap.Name;

            SelectStyle(umdStyleComboBox, _tallyMap.DefaultUMDTallyMapStyle);
            SelectStyle(gpiStyleComboBox, _tallyMap.DefaultGPITallyMapStyle);
            SelectStyle(ledStyleComboBox, _tallyMap.DefaultLEDTallyMapStyle);
            SelectStyle(outputCtlStyleComboBox, _tallyMap.DefaultOpCtlTallyMapStyle);

            inputAxisFontComboBox.SelectedItem = _tallyMap.InputAxisFontName;
            outputAxisFontComboBox.SelectedItem = _tallyMap.OutputAxisFontName;
            inputAxisSizeBox.Value = _tallyMap.InputAxisFontSize;
            outputAxisSizeBox.Value = _tallyMap.OutputAxisFontSize;
        }

        /// <summary>
        /// The lists hold style names; the chosen name is looked up again in the same filtered
        /// table on OK.
        /// </summary>
        private static void FillStyleList(ComboBox comboBox, IEnumerable styles)
        {
            comboBox.Items.Add(NO_STYLE);
            if (styles != null)
            {
                foreach (ControlExpression style in styles)
                {
                    if (style != null && !String.IsNullOrEmpty(style.Name) && !comboBox.Items.Contains(style.Name))
                        comboBox.Items.Add(style.Name);
                }
            }
            comboBox.SelectedIndex = 0;
        }

        private static void SelectStyle(ComboBox comboBox, ControlExpression style)
        {
            if (style != null && comboBox.Items.Contains(style.Name))
                comboBox.SelectedItem = style.Name;
            else
                comboBox.SelectedIndex = 0;
        }

        private static string SelectedStyleName(ComboBox comboBox)
        {
            string name = comboBox.SelectedItem as string;
            return (name == null || name == NO_STYLE) ? null : name;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            if (_tallyMap != null)
            {
                string name;
                ControlExpression umdStyle = ((name = SelectedStyleName(umdStyleComboBox)) != null) ? Tables.GetUMDControlExpressionFromFilteredTable(name) : null;
                ControlExpression gpiStyle = ((name = SelectedStyleName(gpiStyleComboBox)) != null) ? Tables.GetGPIControlExpressionFromFilteredTable(name) : null;
                ControlExpression ledStyle = ((name = SelectedStyleName(ledStyleComboBox)) != null) ? Tables.GetLEDControlExpressionFromFilteredTable(name) : null;
                ControlExpression opCtlStyle = ((name = SelectedStyleName(outputCtlStyleComboBox)) != null) ? Tables.GetOutputControlExpressionFromFilteredTable(name) : null;

                string inputFont = (inputAxisFontComboBox.SelectedItem as string) ?? _tallyMap.InputAxisFontName;
                string outputFont = (outputAxisFontComboBox.SelectedItem as string) ?? _tallyMap.OutputAxisFontName;
                int inputSize = (int)inputAxisSizeBox.Value;
                int outputSize = (int)outputAxisSizeBox.Value;

                bool changed = _tallyMap.DefaultUMDTallyMapStyle != umdStyle
                            || _tallyMap.DefaultGPITallyMapStyle != gpiStyle
                            || _tallyMap.DefaultLEDTallyMapStyle != ledStyle
                            || _tallyMap.DefaultOpCtlTallyMapStyle != opCtlStyle
                            || _tallyMap.InputAxisFontName != inputFont
                            || _tallyMap.OutputAxisFontName != outputFont
                            || _tallyMap.InputAxisFontSize != inputSize
                            || _tallyMap.OutputAxisFontSize != outputSize;

                if (changed)
                {
                    _tallyMap.DefaultUMDTallyMapStyle = umdStyle;
                    _tallyMap.DefaultGPITallyMapStyle = gpiStyle;
                    _tallyMap.DefaultLEDTallyMapStyle = ledStyle;
                    _tallyMap.DefaultOpCtlTallyMapStyle = opCtlStyle;
                    _tallyMap.InputAxisFontName = inputFont;
                    _tallyMap.OutputAxisFontName = outputFont;
                    _tallyMap.InputAxisFontSize = inputSize;
                    _tallyMap.OutputAxisFontSize = outputSize;

                    frmTallySystem.SetModifiedSession(true);

                    // The axes are drawn with these fonts, so an open map is repainted.
                    object mapControl = _tallyMap.GetTallyMapControl();
                    Control control = mapControl as Control;
                    if (control != null)
                        control.Invalidate(true);
                }
            }

            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private static void SetupLabel(Label label, string name, string text, Point location)
        {
            label.AutoSize = true;
            label.BackColor = System.Drawing.Color.Transparent;
            label.Font = new System.Drawing.Font("Arial", 9F);
            label.ForeColor = System.Drawing.Color.White;
            label.Location = location;
            label.Name = name;
            label.Text = text;
        }

        private static void SetupComboBox(ComboBox comboBox, string name, Point location, int width, int tabIndex)
        {
            comboBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            comboBox.Font = new System.Drawing.Font("Arial", 9F);
            comboBox.ForeColor = System.Drawing.Color.White;
            comboBox.Location = location;
            comboBox.Name = name;
            comboBox.Size = new System.Drawing.Size(width, 23);
            comboBox.TabIndex = tabIndex;
        }

        private static void SetupSizeBox(NumericUpDown sizeBox, string name, Point location, int tabIndex)
        {
            sizeBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            sizeBox.Font = new System.Drawing.Font("Arial", 9F);
            sizeBox.ForeColor = System.Drawing.Color.White;
            sizeBox.Location = location;
            // The map accepts sizes 8 to 16 only.
            sizeBox.Minimum = new decimal(new int[] { 8, 0, 0, 0 });
            sizeBox.Maximum = new decimal(new int[] { 16, 0, 0, 0 });
            sizeBox.Value = new decimal(new int[] { 9, 0, 0, 0 });
            sizeBox.Name = name;
            sizeBox.Size = new System.Drawing.Size(50, 21);
            sizeBox.TabIndex = tabIndex;
        }

        private void InitializeComponent()
        {
            this.stylesGroupBox = new System.Windows.Forms.GroupBox();
            this.umdStyleLabel = new System.Windows.Forms.Label();
            this.gpiStyleLabel = new System.Windows.Forms.Label();
            this.ledStyleLabel = new System.Windows.Forms.Label();
            this.outputCtlStyleLabel = new System.Windows.Forms.Label();
            this.umdStyleComboBox = new System.Windows.Forms.ComboBox();
            this.gpiStyleComboBox = new System.Windows.Forms.ComboBox();
            this.ledStyleComboBox = new System.Windows.Forms.ComboBox();
            this.outputCtlStyleComboBox = new System.Windows.Forms.ComboBox();
            this.fontsGroupBox = new System.Windows.Forms.GroupBox();
            this.inputAxisLabel = new System.Windows.Forms.Label();
            this.outputAxisLabel = new System.Windows.Forms.Label();
            this.inputAxisFontComboBox = new System.Windows.Forms.ComboBox();
            this.outputAxisFontComboBox = new System.Windows.Forms.ComboBox();
            this.inputAxisSizeBox = new System.Windows.Forms.NumericUpDown();
            this.outputAxisSizeBox = new System.Windows.Forms.NumericUpDown();
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            ((System.ComponentModel.ISupportInitialize)(this.inputAxisSizeBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.outputAxisSizeBox)).BeginInit();
            this.stylesGroupBox.SuspendLayout();
            this.fontsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // style labels and lists
            // 
            SetupLabel(this.umdStyleLabel, "umdStyleLabel", "UMD outputs:", new System.Drawing.Point(12, 27));
            SetupLabel(this.gpiStyleLabel, "gpiStyleLabel", "GPI outputs:", new System.Drawing.Point(12, 57));
            SetupLabel(this.ledStyleLabel, "ledStyleLabel", "LED outputs:", new System.Drawing.Point(12, 87));
            SetupLabel(this.outputCtlStyleLabel, "outputCtlStyleLabel", "Output controls:", new System.Drawing.Point(12, 117));
            SetupComboBox(this.umdStyleComboBox, "umdStyleComboBox", new System.Drawing.Point(120, 23), 250, 0);
            SetupComboBox(this.gpiStyleComboBox, "gpiStyleComboBox", new System.Drawing.Point(120, 53), 250, 1);
            SetupComboBox(this.ledStyleComboBox, "ledStyleComboBox", new System.Drawing.Point(120, 83), 250, 2);
            SetupComboBox(this.outputCtlStyleComboBox, "outputCtlStyleComboBox", new System.Drawing.Point(120, 113), 250, 3);
            // 
            // stylesGroupBox
            // 
            this.stylesGroupBox.BackColor = System.Drawing.Color.Transparent;
            this.stylesGroupBox.Controls.Add(this.umdStyleLabel);
            this.stylesGroupBox.Controls.Add(this.gpiStyleLabel);
            this.stylesGroupBox.Controls.Add(this.ledStyleLabel);
            this.stylesGroupBox.Controls.Add(this.outputCtlStyleLabel);
            this.stylesGroupBox.Controls.Add(this.umdStyleComboBox);
            this.stylesGroupBox.Controls.Add(this.gpiStyleComboBox);
            this.stylesGroupBox.Controls.Add(this.ledStyleComboBox);
            this.stylesGroupBox.Controls.Add(this.outputCtlStyleComboBox);
            this.stylesGroupBox.Font = new System.Drawing.Font("Arial", 9F);
            this.stylesGroupBox.ForeColor = System.Drawing.Color.White;
            this.stylesGroupBox.Location = new System.Drawing.Point(15, 42);
            this.stylesGroupBox.Name = "stylesGroupBox";
            this.stylesGroupBox.Size = new System.Drawing.Size(385, 150);
            this.stylesGroupBox.TabIndex = 0;
            this.stylesGroupBox.TabStop = false;
            this.stylesGroupBox.Text = "Default Output Styles";
            // 
            // font labels, lists and sizes
            // 
            SetupLabel(this.inputAxisLabel, "inputAxisLabel", "Input axis:", new System.Drawing.Point(12, 27));
            SetupLabel(this.outputAxisLabel, "outputAxisLabel", "Output axis:", new System.Drawing.Point(12, 57));
            SetupComboBox(this.inputAxisFontComboBox, "inputAxisFontComboBox", new System.Drawing.Point(120, 23), 190, 0);
            SetupComboBox(this.outputAxisFontComboBox, "outputAxisFontComboBox", new System.Drawing.Point(120, 53), 190, 2);
            SetupSizeBox(this.inputAxisSizeBox, "inputAxisSizeBox", new System.Drawing.Point(320, 24), 1);
            SetupSizeBox(this.outputAxisSizeBox, "outputAxisSizeBox", new System.Drawing.Point(320, 54), 3);
            // 
            // fontsGroupBox
            // 
            this.fontsGroupBox.BackColor = System.Drawing.Color.Transparent;
            this.fontsGroupBox.Controls.Add(this.inputAxisLabel);
            this.fontsGroupBox.Controls.Add(this.outputAxisLabel);
            this.fontsGroupBox.Controls.Add(this.inputAxisFontComboBox);
            this.fontsGroupBox.Controls.Add(this.outputAxisFontComboBox);
            this.fontsGroupBox.Controls.Add(this.inputAxisSizeBox);
            this.fontsGroupBox.Controls.Add(this.outputAxisSizeBox);
            this.fontsGroupBox.Font = new System.Drawing.Font("Arial", 9F);
            this.fontsGroupBox.ForeColor = System.Drawing.Color.White;
            this.fontsGroupBox.Location = new System.Drawing.Point(15, 200);
            this.fontsGroupBox.Name = "fontsGroupBox";
            this.fontsGroupBox.Size = new System.Drawing.Size(385, 90);
            this.fontsGroupBox.TabIndex = 1;
            this.fontsGroupBox.TabStop = false;
            this.fontsGroupBox.Text = "Axis Fonts";
            // 
            // OKButton
            // 
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(224, 302);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 2;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(315, 302);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // frmTallyMapProperties
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(415, 344);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.fontsGroupBox);
            this.Controls.Add(this.stylesGroupBox);
            this.Name = "frmTallyMapProperties";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Tally Map Properties";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Controls.SetChildIndex(this.stylesGroupBox, 0);
            this.Controls.SetChildIndex(this.fontsGroupBox, 0);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            ((System.ComponentModel.ISupportInitialize)(this.inputAxisSizeBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.outputAxisSizeBox)).EndInit();
            this.stylesGroupBox.ResumeLayout(false);
            this.stylesGroupBox.PerformLayout();
            this.fontsGroupBox.ResumeLayout(false);
            this.fontsGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
