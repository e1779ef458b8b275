#region Using directives

using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace Tallenex.Revit.LE.Extentions.InsertElements
{
    /// <summary>
    /// Description of Form1.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// The only control is a splitter docked at the left; the rest of the form is empty.
        /// </summary>
        private System.Windows.Forms.Splitter splitter1;
        private System.ComponentModel.IContainer components;
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer container only on an explicit Dispose, not during
            // finalization.
            if ( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        
        #region Windows Forms Designer generated code	
        /// <summary>
        /// This method is required for Windows Forms designer support. Do not 
        /// modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.SuspendLayout();
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(0, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(457, 421);
            this.splitter1.TabIndex = 0;
            this.splitter1.TabStop = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(804, 421);
            this.Controls.Add(this.splitter1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);
        }
        #endregion
        
        /// <summary>
        /// InitializeComponent must run before any control is used.
        /// </summary>
        public Form1()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
        }
    }
}
