using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Tally map profile: the default output style (a tally logic expression) that a crosspoint
    /// gives to each kind of output device that has no style yet: UMDs, GPI outputs, RCP LED
    /// outputs and output controls. OK writes the choices back to the tally map and marks the
    /// session modified when something changed.
    /// </summary>
    public class frmTallyMapProfile : ShadedForm
    {
        private const string NO_STYLE = "(none)";

        private System.ComponentModel.IContainer components = null;
        private Label umdLabel;
        private Label gpiLabel;
        private Label ledLabel;
        private Label opCtlLabel;
        private ComboBox umdStyleBox;
        private ComboBox gpiStyleBox;
        private ComboBox ledStyleBox;
        private ComboBox opCtlStyleBox;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;

        private TallyMap _tallyMap;

        public frmTallyMapProfile()
        {
            InitializeComponent();

            this.ShowMaximizeBox = false;
            this.ShowMinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
        }

        /// <summary>
        /// Loads the style lists from the tally logic tables and selects the map's current
        /// defaults. A read-only map is shown without OK.
        /// </summary>
        public void ShowProfileForTallyMap(TallyMap tallyMap)
        {
            _tallyMap = tallyMap;
            if (tallyMap == null)
                return;

            this.Text = "Tally Map Profile - " + tallyMap.Name;

            FillStyleBox(umdStyleBox, Tables.umdControlExpList, tallyMap.DefaultUMDTallyMapStyle);
            FillStyleBox(gpiStyleBox, Tables.gpiControlExpList, tallyMap.DefaultGPITallyMapStyle);
            FillStyleBox(ledStyleBox, Tables.LEDControlExpList, tallyMap.DefaultLEDTallyMapStyle);
            FillStyleBox(opCtlStyleBox, Tables.outputControlExpList, tallyMap.DefaultOpCtlTallyMapStyle);

            OKButton.Enabled = !tallyMap.ReadOnly;
        }

        private static void FillStyleBox(ComboBox box, IEnumerable styles, ControlExpression current)
        {
            box.Items.Clear();
            box.Items.Add(NO_STYLE);
            box.SelectedIndex = 0;

            if (styles == null)
                return;

            foreach (ControlExpression ce in styles)
            {
                if (String.IsNullOrEmpty(ce.Name))
                    continue;
                int index = box.Items.Add(new StyleItem(ce));
                if (ce == current)
                    box.SelectedIndex = index;
            }
        }

        private static ControlExpression SelectedStyle(ComboBox box)
        {
            StyleItem item = box.SelectedItem as StyleItem;
            return item != null ? item.Expression : null;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            if (_tallyMap != null)
            {
                ControlExpression umd = SelectedStyle(umdStyleBox);
                ControlExpression gpi = SelectedStyle(gpiStyleBox);
                ControlExpression led = SelectedStyle(ledStyleBox);
                ControlExpression opCtl = SelectedStyle(opCtlStyleBox);

                bool changed = umd != _tallyMap.DefaultUMDTallyMapStyle ||
                               gpi != _tallyMap.DefaultGPITallyMapStyle ||
                               led != _tallyMap.DefaultLEDTallyMapStyle ||
                               opCtl != _tallyMap.DefaultOpCtlTallyMapStyle;

                _tallyMap.DefaultUMDTallyMapStyle = umd;
                _tallyMap.DefaultGPITallyMapStyle = gpi;
                _tallyMap.DefaultLEDTallyMapStyle = led;
                _tallyMap.DefaultOpCtlTallyMapStyle = opCtl;

                if (changed)
                    frmTallySystem.SetModifiedSession(true);
            }
            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Combo box entry showing an expression by its name.
        /// </summary>
        private class StyleItem
        {
            public readonly ControlExpression Expression;

            public StyleItem(ControlExpression expression)
            {
                Expression = expression;
            }

            public override string ToString()
            {
                return Expression.Name;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private static void SetLabelStyle(Label label, string name, string text, int y, int tabIndex)
        {
            label.AutoSize = true;
            label.BackColor = System.Drawing.Color.Transparent;
            label.Font = new System.Drawing.Font("Arial", 9F);
            label.ForeColor = System.Drawing.Color.White;
            label.Location = new System.Drawing.Point(12, y + 3);
            label.Name = name;
            label.Size = new System.Drawing.Size(120, 15);
            label.TabIndex = tabIndex;
            label.Text = text;
        }

        private static void SetComboStyle(ComboBox box, string name, int y, int tabIndex)
        {
            box.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            box.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            box.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            box.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            box.Font = new System.Drawing.Font("Arial", 9F);
            box.ForeColor = System.Drawing.Color.White;
            box.Location = new System.Drawing.Point(160, y);
            box.Name = name;
            box.Size = new System.Drawing.Size(240, 23);
            box.Sorted = false;
            box.TabIndex = tabIndex;
        }

        private static void SetButtonStyle(Glass.GlassButton button, string name, string text, int x, int tabIndex)
        {
            button.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            button.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            button.Font = new System.Drawing.Font("Arial", 9F);
            button.Location = new System.Drawing.Point(x, 200);
            button.Name = name;
            button.OuterBorderColor = System.Drawing.Color.Gray;
            button.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            button.ShowInnerBorder = false;
            button.Size = new System.Drawing.Size(85, 30);
            button.TabIndex = tabIndex;
            button.Text = text;
        }

        private void InitializeComponent()
        {
            this.umdLabel = new System.Windows.Forms.Label();
            this.gpiLabel = new System.Windows.Forms.Label();
            this.ledLabel = new System.Windows.Forms.Label();
            this.opCtlLabel = new System.Windows.Forms.Label();
            this.umdStyleBox = new System.Windows.Forms.ComboBox();
            this.gpiStyleBox = new System.Windows.Forms.ComboBox();
            this.ledStyleBox = new System.Windows.Forms.ComboBox();
            this.opCtlStyleBox = new System.Windows.Forms.ComboBox();
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // labels
            // 
            SetLabelStyle(this.umdLabel, "umdLabel", "UMDs:", 50, 10);
            SetLabelStyle(this.gpiLabel, "gpiLabel", "GPI Outputs:", 85, 11);
            SetLabelStyle(this.ledLabel, "ledLabel", "RCP LED Outputs:", 120, 12);
            SetLabelStyle(this.opCtlLabel, "opCtlLabel", "Output Controls:", 155, 13);
            // 
            // style boxes
            // 
            SetComboStyle(this.umdStyleBox, "umdStyleBox", 50, 0);
            SetComboStyle(this.gpiStyleBox, "gpiStyleBox", 85, 1);
            SetComboStyle(this.ledStyleBox, "ledStyleBox", 120, 2);
            SetComboStyle(this.opCtlStyleBox, "opCtlStyleBox", 155, 3);
            // 
            // OKButton
            // 
            SetButtonStyle(this.OKButton, "OKButton", "OK", 112, 4);
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            SetButtonStyle(this.cancelButton, "cancelButton", "Cancel", 203, 5);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // frmTallyMapProfile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(412, 242);
            this.Controls.Add(this.umdLabel);
            this.Controls.Add(this.gpiLabel);
            this.Controls.Add(this.ledLabel);
            this.Controls.Add(this.opCtlLabel);
            this.Controls.Add(this.umdStyleBox);
            this.Controls.Add(this.gpiStyleBox);
            this.Controls.Add(this.ledStyleBox);
            this.Controls.Add(this.opCtlStyleBox);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "frmTallyMapProfile";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Tally Map Profile";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
