/*
 * A DataGridViewTextBoxCell subclass with no members, so it behaves exactly like its base.
 */
using System.Windows.Forms;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    public class CustomTextCellTemplate : DataGridViewTextBoxCell
    {
        
    }
}
