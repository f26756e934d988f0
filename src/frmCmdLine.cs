using System;
using System.Drawing;
using System.Windows.Forms;
using TallyConsoleApplication.CommandProcessor;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Command window for the grids: the operator types a name spec such as "CAM1-12",
    /// "A-D[2]", "MC1,MC4" or a quoted literal, and on OK the expanded names are left in
    /// commandResult for the grid to paste down the current column. A spec that does not parse
    /// keeps the window open and shows the parser's message.
    /// </summary>
    public class frmCmdLine : ShadedForm
    {
        /// <summary>
        /// The expanded names after an OK; null until a command has parsed.
        /// </summary>
        public string[] commandResult = null;

        private System.ComponentModel.IContainer components = null;
        private Label commentLabel;
        private TextBox commandTextBox;
        private Label errorLabel;
        private Glass.GlassButton OKButton;
        private Glass.GlassButton cancelButton;

        public frmCmdLine()
        {
            InitializeComponent();

            this.ShowMaximizeBox = false;
            this.ShowMinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
        }

        /// <summary>
        /// Starts the command line with the current cell's text.
        /// </summary>
        public void SetCurrentCommand(string command)
        {
            commandTextBox.Text = command;
            commandTextBox.SelectAll();
        }

        private void RunCommand()
        {
            string[] result = null;
            string errorMsg = null;

            CmdProc cmdProc = new CmdProc();
            if (cmdProc.ParseCommand(commandTextBox.Text, ref result, ref errorMsg))
            {
                commandResult = result;
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                errorLabel.Text = String.IsNullOrEmpty(errorMsg) ? "Invalid command." : errorMsg;
                commandTextBox.Focus();
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            RunCommand();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            commandResult = null;
            this.DialogResult = DialogResult.Cancel;
        }

        private void commandTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return runs the command exactly as the OK button does.
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
                RunCommand();
            }
        }

        private void commandTextBox_TextChanged(object sender, EventArgs e)
        {
            errorLabel.Text = String.Empty;
        }

        private void frmCmdLine_Shown(object sender, EventArgs e)
        {
            commandTextBox.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.commentLabel = new System.Windows.Forms.Label();
            this.commandTextBox = new System.Windows.Forms.TextBox();
            this.errorLabel = new System.Windows.Forms.Label();
            this.OKButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // commentLabel
            // 
            this.commentLabel.BackColor = System.Drawing.Color.Transparent;
            this.commentLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.commentLabel.ForeColor = System.Drawing.Color.White;
            this.commentLabel.Location = new System.Drawing.Point(12, 42);
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.Size = new System.Drawing.Size(470, 34);
            this.commentLabel.TabIndex = 5;
            this.commentLabel.Text = "Enter names to insert down the column, e.g. CAM1-12, A-D[2], MC1,MC4 or \"literal\":";
            // 
            // commandTextBox
            // 
            this.commandTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.commandTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.commandTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.commandTextBox.Font = new System.Drawing.Font("Consolas", 10F);
            this.commandTextBox.ForeColor = System.Drawing.Color.White;
            this.commandTextBox.Location = new System.Drawing.Point(15, 80);
            this.commandTextBox.Name = "commandTextBox";
            this.commandTextBox.Size = new System.Drawing.Size(464, 23);
            this.commandTextBox.TabIndex = 0;
            this.commandTextBox.TextChanged += new System.EventHandler(this.commandTextBox_TextChanged);
            this.commandTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.commandTextBox_KeyDown);
            // 
            // errorLabel
            // 
            this.errorLabel.BackColor = System.Drawing.Color.Transparent;
            this.errorLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Italic);
            this.errorLabel.ForeColor = System.Drawing.Color.Orange;
            this.errorLabel.Location = new System.Drawing.Point(12, 110);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Size = new System.Drawing.Size(470, 30);
            this.errorLabel.TabIndex = 6;
            // 
            // OKButton
            // 
            this.OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(159, 148);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(250, 148);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // frmCmdLine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(494, 190);
            this.Controls.Add(this.commentLabel);
            this.Controls.Add(this.commandTextBox);
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "frmCmdLine";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            // The caller centres the window on the main form itself.
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Command Window";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Shown += new System.EventHandler(this.frmCmdLine_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
