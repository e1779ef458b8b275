/*
 * Turns off UseCompatibleTextRendering on text-drawing controls of a Windows Forms form or user
 * control, so they draw text with GDI TextRenderer instead of GDI+. RunRecursive sets the flag
 * when the control's type matches a branch, then visits every child depth first.
 */
using System.Windows.Forms;

namespace PelreLia.Gui
{
    public class GuiDisableCompatibleTextRendering
    {
		public static void Run(Form form)
		{
			RunRecursive(form);
		}

		public static void Run(UserControl userControl)
		{
			RunRecursive(userControl);
		}

		private static void RunRecursive(Control ctrl)
		{
			// CheckBox and RadioButton derive from ButtonBase, so this branch covers them too.
			if (ctrl is ButtonBase)
			{
				var ctrl2 = (ButtonBase)ctrl;
				ctrl2.UseCompatibleTextRendering = false;
			}
			else if (ctrl is Label)
			{
				var ctrl2 = (Label)ctrl;
				ctrl2.UseCompatibleTextRendering = false;
			}
			else if (ctrl is GroupBox)
			{
				var ctrl2 = (GroupBox)ctrl;
				ctrl2.UseCompatibleTextRendering = false;
			}
			else if (ctrl is CheckedListBox)
			{
				var ctrl2 = (CheckedListBox)ctrl;
				ctrl2.UseCompatibleTextRendering = false;
			}
			else if (ctrl is LinkLabel)
			{
				var ctrl2 = (CheckedListBox)(Control)ctrl;
				ctrl2.UseCompatibleTextRendering = false;
			}
			else if (ctrl is PropertyGrid)
			{
				var ctrl2 = (PropertyGrid)ctrl;
				ctrl2.UseCompatibleTextRendering = false;
			}

			foreach (Control childCtrl in ctrl.Controls)
			{
				RunRecursive(childCtrl);
			}
		}
    }
}
