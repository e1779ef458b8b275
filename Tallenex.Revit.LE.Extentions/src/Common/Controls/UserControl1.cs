/*
 * Defines an empty user control whose constructor only runs the designer setup.
 */
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class UserControl1 : UserControl
    {
        public UserControl1()
        {
            InitializeComponent();
        }
    }
}
