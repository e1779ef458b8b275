/*
 * Declares the internal SchedulePicker class, which has no members.
 */
namespace Tallenex.Revit.LorroZo.Migrate2013.Schedules
{
    class SchedulePicker
    {
    }
}
