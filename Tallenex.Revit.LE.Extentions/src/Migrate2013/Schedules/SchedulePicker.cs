/*
 * An internal class with no fields, properties or methods of its own.
 */
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.Schedules
{
      class SchedulePicker
    {
        
    }
}
