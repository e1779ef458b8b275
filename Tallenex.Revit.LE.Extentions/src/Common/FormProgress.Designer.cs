namespace Tallenex.Revit.LE.Extentions.Common
{
    partial class FormProgress
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        internal System.Windows.Forms.Label LabelStatus;
        internal System.Windows.Forms.ProgressBar ProgressBarProgress;
        internal System.Windows.Forms.Label LabelComment;
        internal System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.LabelStatus = new System.Windows.Forms.Label();
            this.ProgressBarProgress = new System.Windows.Forms.ProgressBar();
            this.LabelComment = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // LabelStatus
            //
            this.LabelStatus.AutoSize = true;
            this.LabelStatus.Location = new System.Drawing.Point(12, 43);
            this.LabelStatus.Name = "LabelStatus";
            this.LabelStatus.Size = new System.Drawing.Size(63, 13);
            this.LabelStatus.TabIndex = 0;
            this.LabelStatus.Text = "LabelStatus";
            //
            // ProgressBarProgress
            //
            this.ProgressBarProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ProgressBarProgress.Location = new System.Drawing.Point(12, 61);
            this.ProgressBarProgress.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.ProgressBarProgress.Name = "ProgressBarProgress";
            this.ProgressBarProgress.Size = new System.Drawing.Size(368, 23);
            this.ProgressBarProgress.Step = 1;
            this.ProgressBarProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.ProgressBarProgress.TabIndex = 2;
            //
            // LabelComment
            //
            this.LabelComment.AutoSize = true;
            this.LabelComment.ForeColor = System.Drawing.Color.DimGray;
            this.LabelComment.Location = new System.Drawing.Point(12, 89);
            this.LabelComment.Name = "LabelComment";
            this.LabelComment.Size = new System.Drawing.Size(77, 13);
            this.LabelComment.TabIndex = 7;
            this.LabelComment.Text = "LabelComment";
            //
            // buttonCancel
            //
            this.buttonCancel.Location = new System.Drawing.Point(305, 92);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Visible = false;
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            //
            // FormProgress
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 135);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.LabelComment);
            this.Controls.Add(this.LabelStatus);
            this.Controls.Add(this.ProgressBarProgress);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Location = new System.Drawing.Point(300, 200);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProgress";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Working...";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
