/*
 * Declares an empty internal placeholder class with only a parameterless constructor.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.Schedules
{
    class ScheduleRowRawInfo
    {
        public ScheduleRowRawInfo()
        {
        }
    }
}
