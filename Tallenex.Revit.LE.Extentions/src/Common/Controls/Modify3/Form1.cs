using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3
{
    /// <summary>
    /// Test host form: it holds a single ElementBrowser3 created in code outside the designer
    /// method.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.ElementBrowser3 elementBrowser;

        public Form1()
        {
            // The browser is created after InitializeComponent, so designer changes to the form do
            // not recreate or remove it.
            InitializeComponent();

            // 
            // elementBrowser
            // 
            this.elementBrowser = new Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.ElementBrowser3();
            // Anchored on all four sides so the browser resizes with the form.
            this.elementBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.elementBrowser.Location = new System.Drawing.Point(9, 9);
            this.elementBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.elementBrowser.Name = "elementBrowser";
            // The fixed size is wider than the 262-pixel client height allows, so the bottom part
            // is clipped until the form is enlarged.
            this.elementBrowser.Size = new System.Drawing.Size(898, 349);
            this.elementBrowser.TabIndex = 0;
            this.Controls.Add(this.elementBrowser);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1115, 262);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);
        }
    }
}
