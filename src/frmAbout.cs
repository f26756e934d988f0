using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// About box: product name, version and copyright, all read from the program's assembly.
    /// getVersionLabel also prefixes every error log line.
    /// </summary>
    public class frmAbout : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label productLabel;
        private Label versionLabel;
        private Label copyrightLabel;
        private Glass.GlassButton OKButton;

        public frmAbout()
        {
            InitializeComponent();

            this.ShowMaximizeBox = false;
            this.ShowMinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            string product = GetProductName();
            this.Text = "About " + product;
            productLabel.Text = product;
            versionLabel.Text = getVersionLabel();
            copyrightLabel.Text = GetCopyright();
        }

        /// <summary>
        /// "Version " followed by the assembly version, e.g. "Version 3.8.0.0".
        /// </summary>
        public static string getVersionLabel()
        {
            Version version = typeof(frmAbout).Assembly.GetName().Version;
            return "Version " + (version != null ? version.ToString() : "0.0.0.0");
        }

        /// <summary>
        /// The assembly's product attribute, else its title attribute, else the assembly name.
        /// </summary>
        private static string GetProductName()
        {
            Assembly assembly = typeof(frmAbout).Assembly;

            AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            if (product != null && !String.IsNullOrEmpty(product.Product))
                return product.Product;

            AssemblyTitleAttribute title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
            if (title != null && !String.IsNullOrEmpty(title.Title))
                return title.Title;

            return assembly.GetName().Name;
        }

        private static string GetCopyright()
        {
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(typeof(frmAbout).Assembly, typeof(AssemblyCopyrightAttribute));
            return copyright != null ? copyright.Copyright : String.Empty;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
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
            this.productLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.copyrightLabel = new System.Windows.Forms.Label();
            this.OKButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // productLabel
            // 
            this.productLabel.BackColor = System.Drawing.Color.Transparent;
            this.productLabel.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.productLabel.ForeColor = System.Drawing.Color.White;
            this.productLabel.Location = new System.Drawing.Point(12, 50);
            this.productLabel.Name = "productLabel";
            this.productLabel.Size = new System.Drawing.Size(370, 26);
            this.productLabel.TabIndex = 1;
            this.productLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // versionLabel
            // 
            this.versionLabel.BackColor = System.Drawing.Color.Transparent;
            this.versionLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.versionLabel.ForeColor = System.Drawing.Color.White;
            this.versionLabel.Location = new System.Drawing.Point(12, 86);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(370, 18);
            this.versionLabel.TabIndex = 2;
            this.versionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // copyrightLabel
            // 
            this.copyrightLabel.BackColor = System.Drawing.Color.Transparent;
            this.copyrightLabel.Font = new System.Drawing.Font("Arial", 8.25F);
            this.copyrightLabel.ForeColor = System.Drawing.Color.Silver;
            this.copyrightLabel.Location = new System.Drawing.Point(12, 110);
            this.copyrightLabel.Name = "copyrightLabel";
            this.copyrightLabel.Size = new System.Drawing.Size(370, 18);
            this.copyrightLabel.TabIndex = 3;
            this.copyrightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // OKButton
            // 
            this.OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.OKButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Font = new System.Drawing.Font("Arial", 9F);
            this.OKButton.Location = new System.Drawing.Point(155, 142);
            this.OKButton.Name = "OKButton";
            this.OKButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKButton.ShowInnerBorder = false;
            this.OKButton.Size = new System.Drawing.Size(85, 30);
            this.OKButton.TabIndex = 0;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // frmAbout
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.CancelButton = this.OKButton;
            this.ClientSize = new System.Drawing.Size(394, 184);
            this.Controls.Add(this.productLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.copyrightLabel);
            this.Controls.Add(this.OKButton);
            this.Name = "frmAbout";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
