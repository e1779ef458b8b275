/*
 * Empty Windows Forms dialog whose setup creates only a component container, font auto-scaling and
 * a caption; Dispose releases that container.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Controls.SwingDirection.Forms
{
	public class FormSDConfig1 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		public FormSDConfig1()
		{
			InitializeComponent();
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
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "FormSDConfig1";
		}
	}
}
