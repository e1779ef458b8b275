/*
 * Declares AttachKeynote as a public class with no fields, constructors or methods, so it holds no
 * state or behavior.
 */
using System.Windows.Controls;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.Revit.LorroZo.Ribbon;
using Tallenex.Revit.LorroZo.Commands;
using Tallenex.Revit.LorroZo.Selections;
using RevitUtilities = Tallenex.Revit.Utilities.Utilities;

namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2MenuCommands
{
    public class AttachKeynote
    {
    }
}
