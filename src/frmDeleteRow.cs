using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Confirmation asked before a table row is deleted. One instance is kept per grid and shown
    /// again for every row, so "Yes to All" and "No to All" stay set for the rest of a multi-row
    /// delete until ResetAllFlags is called. Yes and Yes to All end the dialog with
    /// DialogResult.Yes; No, No to All and the close box end it with DialogResult.No.
    /// </summary>
    public class frmDeleteRow : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label messageLabel;
        private PictureBox iconBox;
        private Glass.GlassButton yesButton;
        private Glass.GlassButton yesToAllButton;
        private Glass.GlassButton noButton;
        private Glass.GlassButton noToAllButton;

        private DeleteRowResultTypes _result = DeleteRowResultTypes.NO;
        private bool _yesToAll;
        private bool _noToAll;

        public frmDeleteRow()
        {
            InitializeComponent();

            this.ShowMaximizeBox = false;
            this.ShowMinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
        }

        /// <summary>
        /// The button that ended the last ShowDialog.
        /// </summary>
        public DeleteRowResultTypes DeleteRowResult
        {
            get { return _result; }
        }

        /// <summary>
        /// Set once "Yes to All" was pressed; stays set until ResetAllFlags.
        /// </summary>
        public bool YesToAll
        {
            get { return _yesToAll; }
        }

        /// <summary>
        /// Set once "No to All" was pressed; stays set until ResetAllFlags.
        /// </summary>
        public bool NoToAll
        {
            get { return _noToAll; }
        }

        public void ResetAllFlags()
        {
            _yesToAll = false;
            _noToAll = false;
            _result = DeleteRowResultTypes.NO;
        }

        /// <summary>
        /// An empty name leaves the plain title.
        /// </summary>
        public void SetRowNameInTitle(string rowName)
        {
            if (String.IsNullOrEmpty(rowName))
                this.Text = "Delete Row";
            else
                this.Text = "Delete Row - " + rowName;
        }

        private void SetResult(DeleteRowResultTypes result)
        {
            _result = result;
            _yesToAll = (result == DeleteRowResultTypes.YES_ALL);
            _noToAll = (result == DeleteRowResultTypes.NO_ALL);

            if (result == DeleteRowResultTypes.YES || result == DeleteRowResultTypes.YES_ALL)
                this.DialogResult = DialogResult.Yes;
            else
                this.DialogResult = DialogResult.No;
        }

        private void yesButton_Click(object sender, EventArgs e)
        {
            SetResult(DeleteRowResultTypes.YES);
        }

        private void yesToAllButton_Click(object sender, EventArgs e)
        {
            SetResult(DeleteRowResultTypes.YES_ALL);
        }

        private void noButton_Click(object sender, EventArgs e)
        {
            SetResult(DeleteRowResultTypes.NO);
        }

        private void noToAllButton_Click(object sender, EventArgs e)
        {
            SetResult(DeleteRowResultTypes.NO_ALL);
        }

        /// <summary>
        /// Closing with the close box or Esc counts as No.
        /// </summary>
        private void frmDeleteRow_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.Yes && this.DialogResult != DialogResult.No)
            {
                SetResult(DeleteRowResultTypes.NO);
            }
        }

        private void frmDeleteRow_Shown(object sender, EventArgs e)
        {
            noButton.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private static void SetButtonStyle(Glass.GlassButton button, string name, string text, int x, int tabIndex)
        {
            button.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            button.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            button.Font = new System.Drawing.Font("Arial", 9F);
            button.Location = new System.Drawing.Point(x, 121);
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
            this.messageLabel = new System.Windows.Forms.Label();
            this.iconBox = new System.Windows.Forms.PictureBox();
            this.yesButton = new Glass.GlassButton();
            this.yesToAllButton = new Glass.GlassButton();
            this.noButton = new Glass.GlassButton();
            this.noToAllButton = new Glass.GlassButton();
            ((System.ComponentModel.ISupportInitialize)(this.iconBox)).BeginInit();
            this.SuspendLayout();
            // 
            // iconBox
            // 
            this.iconBox.BackColor = System.Drawing.Color.Transparent;
            this.iconBox.Image = System.Drawing.SystemIcons.Question.ToBitmap();
            this.iconBox.Location = new System.Drawing.Point(18, 52);
            this.iconBox.Name = "iconBox";
            this.iconBox.Size = new System.Drawing.Size(32, 32);
            this.iconBox.TabIndex = 10;
            this.iconBox.TabStop = false;
            // 
            // messageLabel
            // 
            this.messageLabel.AutoSize = true;
            this.messageLabel.BackColor = System.Drawing.Color.Transparent;
            this.messageLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.messageLabel.ForeColor = System.Drawing.Color.White;
            this.messageLabel.Location = new System.Drawing.Point(64, 60);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(260, 15);
            this.messageLabel.TabIndex = 11;
            this.messageLabel.Text = "Are you sure you want to delete this row?";
            // 
            // buttons
            // 
            SetButtonStyle(this.yesButton, "yesButton", "Yes", 12, 0);
            this.yesButton.Click += new System.EventHandler(this.yesButton_Click);
            SetButtonStyle(this.yesToAllButton, "yesToAllButton", "Yes to All", 103, 1);
            this.yesToAllButton.Click += new System.EventHandler(this.yesToAllButton_Click);
            SetButtonStyle(this.noButton, "noButton", "No", 194, 2);
            this.noButton.Click += new System.EventHandler(this.noButton_Click);
            SetButtonStyle(this.noToAllButton, "noToAllButton", "No to All", 285, 3);
            this.noToAllButton.Click += new System.EventHandler(this.noToAllButton_Click);
            // 
            // frmDeleteRow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.ClientSize = new System.Drawing.Size(382, 163);
            this.Controls.Add(this.iconBox);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.yesButton);
            this.Controls.Add(this.yesToAllButton);
            this.Controls.Add(this.noButton);
            this.Controls.Add(this.noToAllButton);
            this.KeyPreview = true;
            this.Name = "frmDeleteRow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Delete Row";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDeleteRow_FormClosing);
            this.Shown += new System.EventHandler(this.frmDeleteRow_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmDeleteRow_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.iconBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void frmDeleteRow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                SetResult(DeleteRowResultTypes.NO);
            }
        }
    }
}
