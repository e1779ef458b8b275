/*
 * Final wizard step that only shows a success message; it blocks going back and marks itself as
 * the last step.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Gui.Wizard;
using Tallenex.Mui;
using Tallenex.Gui.Forms.Utils;

namespace Tallenex.Products.Licence.WizardPanels
  {
  internal class PanelManualActivationFinished : WizardPanel
    {
    private System.Windows.Forms.Label LabelProductActivated;
    private System.Windows.Forms.GroupBox groupBoxActivationFinished;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

    private RegistrationController _controller = null;

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Calls the parameterless base constructor and leaves _controller null.
    /// </summary>
    public PanelManualActivationFinished()
      {
      InitializeComponent();

      if (!DesignMode)
        Localization.SetControlsText(this);

      TextRendering.Set(this);
      }

    public PanelManualActivationFinished(RegistrationController controller)
      : base(controller)
      {
      InitializeComponent();

      Localization.SetControlsText(this);
      TextRendering.Set(this);

      _controller = controller;

      // With both flags set the wizard treats this panel as an end point from which the user
      // cannot step back.
      AllowToGoBack = false;
      IsFinalStep = true;
      }

    protected override void Dispose(bool disposing)
      {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
      }

    /// <summary>
    /// Centres the label vertically: the two 50 percent rows above and below the auto-sized middle
    /// row split the spare height.
    /// </summary>
    private void InitializeComponent()
      {
      this.LabelProductActivated = new System.Windows.Forms.Label();
      this.groupBoxActivationFinished = new System.Windows.Forms.GroupBox();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.groupBoxActivationFinished.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // LabelProductActivated
      // 
      this.LabelProductActivated.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.LabelProductActivated.AutoSize = true;
      this.LabelProductActivated.Location = new System.Drawing.Point(3, 93);
      this.LabelProductActivated.Name = "LabelProductActivated";
      this.LabelProductActivated.Size = new System.Drawing.Size(384, 13);
      this.LabelProductActivated.TabIndex = 2;
      this.LabelProductActivated.Text = "Product has been successfully activated.";
      this.LabelProductActivated.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // groupBoxActivationFinished
      // 
      this.groupBoxActivationFinished.Controls.Add(this.tableLayoutPanel1);
      this.groupBoxActivationFinished.Dock = System.Windows.Forms.DockStyle.Fill;
      this.groupBoxActivationFinished.Location = new System.Drawing.Point(0, 0);
      this.groupBoxActivationFinished.Name = "groupBoxActivationFinished";
      this.groupBoxActivationFinished.Padding = new System.Windows.Forms.Padding(5, 3, 5, 5);
      this.groupBoxActivationFinished.Size = new System.Drawing.Size(400, 220);
      this.groupBoxActivationFinished.TabIndex = 5;
      this.groupBoxActivationFinished.TabStop = false;
      this.groupBoxActivationFinished.Text = "Activation finished";
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 1;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Controls.Add(this.LabelProductActivated, 0, 1);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 16);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 3;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(390, 199);
      this.tableLayoutPanel1.TabIndex = 3;
      // 
      // PanelManualActivationFinished
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBoxActivationFinished);
      this.Name = "PanelManualActivationFinished";
      this.Size = new System.Drawing.Size(400, 220);
      this.groupBoxActivationFinished.ResumeLayout(false);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
      }
    }
}
