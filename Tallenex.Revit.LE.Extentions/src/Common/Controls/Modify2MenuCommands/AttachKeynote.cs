/*
 * Declares AttachKeynote as a class with no members, so it carries no state or behaviour.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Autodesk.Revit.ApplicationServices;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    public class AttachKeynote
    {

    }
}
