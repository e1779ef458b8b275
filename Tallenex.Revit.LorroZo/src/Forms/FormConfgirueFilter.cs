#region Namespaces

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;

#endregion

namespace Tallenex.Revit.LorroZo.Forms
{
  public class FormConfgirueFilter : Form
  {
    #region Fields

    private IContainer components;
    private ElementFilterControl elementFilter;
    /// <summary>
    /// Shared by every instance of this form, so the size a user leaves on closing is reused the
    /// next time any instance opens.
    /// </summary>
    private static int formHeight;
    private static int formWidth;

    #endregion

    #region Methods

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.elementFilter = new ElementFilterControl();
      this.SuspendLayout();
      // 
      // elementFilter
      // 
      this.elementFilter.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
      | AnchorStyles.Left)
      | AnchorStyles.Right)));
      this.elementFilter.Location = new Point(2, 12);
      this.elementFilter.Margin = new Padding(3, 3, 0, 0);
      this.elementFilter.Name = "elementFilter";
      this.elementFilter.Size = new Size(168, 384);
      this.elementFilter.TabIndex = 0;
      // 
      // FormConfgirueFilter
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(169, 409);
      this.Controls.Add(this.elementFilter);
      this.MaximizeBox = false;
      this.MinimumSize = new Size(170, 290);
      this.Name = "FormConfgirueFilter";
      this.ShowIcon = false;
      this.SizeGripStyle = SizeGripStyle.Show;
      this.Text = "FormConfgirueFilter";
      this.FormClosing += new FormClosingEventHandler(this.FormConfgirueFilter_FormClosing);
      this.Load += new EventHandler(this.FormConfgirueFilter_Load);
      this.ResumeLayout(false);

    }

    public FormConfgirueFilter()
    {
      InitializeComponent();
    }

    public FormConfgirueFilter(ElementFilter filter, ElementFilterSelected filterSelected) :
      this()
    {
      // Runs after this() has called InitializeComponent, which is where elementFilter is created.
      this.elementFilter.Init(filter, filterSelected);
    }

    public FormConfgirueFilter(ElementFilter filter, ElementFilterSelected filterSelected, string caption) :
      this(filter, filterSelected)
    {
      // Replaces the designer's default title.
      this.Text = caption;
    }

    private void FormConfgirueFilter_Load(object sender, EventArgs e)
    {
      MyGUI.SetFormLocationByMouse(this);
      SetSize();
    }

    private void SetSize()
    {
      // A width of zero means no instance has closed yet, so the designer size stays. After a
      // close at 300 by 500, the next load opens at 300 by 500.
      if (formWidth != 0)
      {
        this.Size = new Size(formWidth, formHeight);
      }
    }

    /// <summary>
    /// Saves the outer size, including the border, which is what SetSize restores through Size.
    /// </summary>
    private void FormConfgirueFilter_FormClosing(object sender, FormClosingEventArgs e)
    {
      formHeight = this.Height;
      formWidth = this.Width;
    }

    #endregion
  }
}
