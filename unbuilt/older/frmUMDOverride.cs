/*
 * Edits a UMD device's text override and raw control string in a small dialog. The constructor
 * picks a mode from DisplayObjectOverrideTypes, fills the boxes from the device, shows only the
 * fields that mode needs and resizes the form to fit. OK copies both box texts into public fields
 * and hides the form with DialogResult.OK, so the caller can read them. Apply passes the values to
 * the main form right away and leaves the dialog open. Close returns Cancel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TallyConsoleApplication
{
    public class frmUMDOverride : ShadedForm
    {
        /// <summary>
        /// These match the designer positions of the two label and box pairs, so a field shown on
        /// its own is moved up into the first slot.
        /// </summary>
        const int FIRST_LABEL_POSY = 77;
        const int FIRST_EDITBOX_POSY = 96;
        const int SECOND_LABEL_POSY = 136;
        const int SECOND_EDITBOX_POSY = 155;

        /// <summary>
        /// Both stay null until OK or Apply copies the box texts here; the caller reads them after
        /// the dialog returns.
        /// </summary>
        public string UserTextOverride = null;
        public string UserRawControl = null;

        /// <summary>
        /// Set in the constructor. It decides which fields show, which box gets focus on Shown and
        /// which main-form calls Apply makes.
        /// </summary>
        DisplayObjectOverrideTypes editType;

        UMDDevice umdDevice = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label textOverrideLabel;
        private System.Windows.Forms.TextBox textOverrideBox;
        private Label displayNameLabel;
        private Label rawControlLabel;
        private TextBox rawControlBox;
        private Button closeButton;
        private Button applyButton;
        private Button OKButton;

        public frmUMDOverride()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With a null device the designer layout stays as it is and editType keeps its default
        /// value.
        /// </summary>
        public frmUMDOverride(DisplayObjectOverrideTypes e, UMDDevice umd)
            : this()
        {
            boundary = new Pen(Color.Black);
            titleBoundary = new Pen(Color.Black);
            titleBrush = new SolidBrush(Color.Khaki);

            backGradientLeft = backGradientRight = Color.Beige;

            MaximizeBox = true;
            MinimizeBox = false;

            if (umd != null)
            {
                this.editType = e;
                this.umdDevice = umd;

                if (this.editType == DisplayObjectOverrideTypes.TEXT)
                {
                    this.textOverrideBox.Text = umd.ControlOverride;
                    this.textOverrideLabel.Visible = true;
                    this.textOverrideBox.Visible = true;
                    this.rawControlBox.Visible = false;
                    this.rawControlLabel.Visible = false;

                    this.textOverrideLabel.Top = FIRST_LABEL_POSY;
                    this.textOverrideBox.Top = FIRST_EDITBOX_POSY;
                    // The height comes from the last visible box: 96 + 23 + 60 = 179. The
                    // bottom-anchored buttons move up with the form's bottom edge.
                    this.Height = this.textOverrideBox.Top + this.textOverrideBox.Height + 60;
                }
                else if (this.editType == DisplayObjectOverrideTypes.RAW_CONTROL)
                {
                    this.rawControlBox.Text = umd.UserDefinedRawControl;
                    this.textOverrideLabel.Visible = false;
                    this.textOverrideBox.Visible = false;
                    this.rawControlBox.Visible = true;
                    this.rawControlLabel.Visible = true;

                    this.rawControlLabel.Top = FIRST_LABEL_POSY;
                    this.rawControlBox.Top = FIRST_EDITBOX_POSY;
                    this.Height = this.rawControlBox.Top + this.rawControlBox.Height + 60;
                }
                else
                {
                    // Any other type shows both pairs stacked, and the height becomes 155 + 23 +
                    // 60 = 238.
                    this.textOverrideBox.Text = umd.ControlOverride;
                    this.rawControlBox.Text = umd.UserDefinedRawControl;
                    this.textOverrideLabel.Visible = true;
                    this.textOverrideBox.Visible = true;
                    this.rawControlBox.Visible = true;
                    this.rawControlLabel.Visible = true;

                    this.textOverrideLabel.Top = FIRST_LABEL_POSY;
                    this.textOverrideBox.Top = FIRST_EDITBOX_POSY;
                    this.rawControlLabel.Top = SECOND_LABEL_POSY;
                    this.rawControlBox.Top = SECOND_EDITBOX_POSY;
                    this.Height = this.rawControlBox.Top + this.rawControlBox.Height + 60;
                }

                // For example, this shows "Cam 1" on the first line and "(Serial ID:5, Section
                // #2)" on the second.
                this.displayNameLabel.Text = umd.Name + "\n(Serial ID:" + umd.SerialID + ", Section #" + umd.Section + ")";
            }
        }

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so Escape reaches this handler even while a
        /// text box has focus.
        /// </summary>
        private void frmUMDOverride_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Returns Cancel without touching the public fields, so they keep whatever an earlier
        /// Apply stored.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e)
        {
            frmTallySystem.mainFormControl.BringIntoFocus();

            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Both boxes are copied whatever the mode, including a hidden box that still holds its
        /// device or designer text. Hide does not close the form, so its fields stay readable.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            this.UserTextOverride = textOverrideBox.Text;
            this.UserRawControl = rawControlBox.Text;
            frmTallySystem.mainFormControl.BringIntoFocus();
            this.DialogResult = DialogResult.OK;
            this.Hide();
        }

        /// <summary>
        /// Passes only the values that match editType to the main form's apply methods. The dialog
        /// stays open for further edits.
        /// </summary>
        private void applyButton_Click(object sender, EventArgs e)
        {
            this.UserTextOverride = textOverrideBox.Text;
            this.UserRawControl = rawControlBox.Text;

            if (this.editType == DisplayObjectOverrideTypes.TEXT)
            {
                frmTallySystem.mainFormControl.ApplyTextOverrideAndUpdateTSI(umdDevice, UserTextOverride);
            }
            else if (this.editType == DisplayObjectOverrideTypes.RAW_CONTROL)
            {
                frmTallySystem.mainFormControl.ApplyRawControlAndUpdateTSI(umdDevice, UserRawControl);
            }
            else if (this.editType == DisplayObjectOverrideTypes.TEXT_AND_RAW_CONTROL)
            {
                frmTallySystem.mainFormControl.ApplyTextOverrideAndUpdateTSI(umdDevice, UserTextOverride);
                frmTallySystem.mainFormControl.ApplyRawControlAndUpdateTSI(umdDevice, UserRawControl);
            }
        }

        /// <summary>
        /// Pressing Enter in either box acts the same as OK.
        /// </summary>
        private void rawControlBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                OKButton_Click(sender, e);
            }
        }

        private void textOverrideBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                OKButton_Click(sender, e);
            }
        }

        private void frmUMDOverride_Shown(object sender, EventArgs e)
        {
            // Only RAW_CONTROL mode starts with the caret in the raw control box; every other mode
            // starts in the text box.
            if (this.editType == DisplayObjectOverrideTypes.RAW_CONTROL)
            {
                rawControlBox.Focus();
            }
            else
            {
                textOverrideBox.Focus();

            }
        }



        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            this.textOverrideBox = new System.Windows.Forms.TextBox();
            this.textOverrideLabel = new System.Windows.Forms.Label();
            this.displayNameLabel = new System.Windows.Forms.Label();
            this.rawControlLabel = new System.Windows.Forms.Label();
            this.rawControlBox = new System.Windows.Forms.TextBox();
            this.closeButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textOverrideBox
            // 
            this.textOverrideBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textOverrideBox.BackColor = System.Drawing.Color.LightGray;
            this.textOverrideBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textOverrideBox.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textOverrideBox.ForeColor = System.Drawing.Color.Black;
            this.textOverrideBox.Location = new System.Drawing.Point(5, 96);
            this.textOverrideBox.Name = "textOverrideBox";
            this.textOverrideBox.Size = new System.Drawing.Size(261, 23);
            this.textOverrideBox.TabIndex = 1;
            this.textOverrideBox.Text = "ac(255)";
            this.textOverrideBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textOverrideBox_KeyDown);
            // 
            // textOverrideLabel
            // 
            this.textOverrideLabel.AutoSize = true;
            this.textOverrideLabel.BackColor = System.Drawing.Color.Transparent;
            this.textOverrideLabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textOverrideLabel.ForeColor = System.Drawing.Color.DarkBlue;
            this.textOverrideLabel.Location = new System.Drawing.Point(2, 77);
            this.textOverrideLabel.Name = "textOverrideLabel";
            this.textOverrideLabel.Size = new System.Drawing.Size(98, 16);
            this.textOverrideLabel.TabIndex = 0;
            this.textOverrideLabel.Text = "Text Override";
            // 
            // displayNameLabel
            // 
            this.displayNameLabel.AutoSize = true;
            this.displayNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.displayNameLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayNameLabel.ForeColor = System.Drawing.Color.Black;
            this.displayNameLabel.Location = new System.Drawing.Point(2, 34);
            this.displayNameLabel.Name = "displayNameLabel";
            this.displayNameLabel.Size = new System.Drawing.Size(94, 14);
            this.displayNameLabel.TabIndex = 2;
            this.displayNameLabel.Text = "DisplayName";
            // 
            // rawControlLabel
            // 
            this.rawControlLabel.AutoSize = true;
            this.rawControlLabel.BackColor = System.Drawing.Color.Transparent;
            this.rawControlLabel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rawControlLabel.ForeColor = System.Drawing.Color.DarkBlue;
            this.rawControlLabel.Location = new System.Drawing.Point(2, 136);
            this.rawControlLabel.Name = "rawControlLabel";
            this.rawControlLabel.Size = new System.Drawing.Size(87, 16);
            this.rawControlLabel.TabIndex = 3;
            this.rawControlLabel.Text = "Raw Control";
            // 
            // rawControlBox
            // 
            this.rawControlBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.rawControlBox.BackColor = System.Drawing.Color.LightGray;
            this.rawControlBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rawControlBox.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rawControlBox.ForeColor = System.Drawing.Color.Black;
            this.rawControlBox.Location = new System.Drawing.Point(5, 155);
            this.rawControlBox.Name = "rawControlBox";
            this.rawControlBox.Size = new System.Drawing.Size(261, 23);
            this.rawControlBox.TabIndex = 2;
            this.rawControlBox.Text = "ac(255)";
            this.rawControlBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.rawControlBox_KeyDown);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.closeButton.Location = new System.Drawing.Point(181, 214);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(73, 23);
            this.closeButton.TabIndex = 6;
            this.closeButton.Text = "&Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // applyButton
            // 
            this.applyButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.applyButton.Location = new System.Drawing.Point(102, 214);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(73, 23);
            this.applyButton.TabIndex = 7;
            this.applyButton.Text = "&Apply";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // OKButton
            // 
            this.OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.OKButton.Location = new System.Drawing.Point(23, 214);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(73, 23);
            this.OKButton.TabIndex = 8;
            this.OKButton.Text = "&OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // frmUMDOverride
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gray;
            this.ClientSize = new System.Drawing.Size(275, 249);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.rawControlBox);
            this.Controls.Add(this.rawControlLabel);
            this.Controls.Add(this.textOverrideBox);
            this.Controls.Add(this.textOverrideLabel);
            this.Controls.Add(this.displayNameLabel);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "frmUMDOverride";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Display Properties";
            this.Shown += new System.EventHandler(this.frmUMDOverride_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmUMDOverride_KeyDown);
            this.Controls.SetChildIndex(this.displayNameLabel, 0);
            this.Controls.SetChildIndex(this.textOverrideLabel, 0);
            this.Controls.SetChildIndex(this.textOverrideBox, 0);
            this.Controls.SetChildIndex(this.rawControlLabel, 0);
            this.Controls.SetChildIndex(this.rawControlBox, 0);
            this.Controls.SetChildIndex(this.closeButton, 0);
            this.Controls.SetChildIndex(this.applyButton, 0);
            this.Controls.SetChildIndex(this.OKButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
