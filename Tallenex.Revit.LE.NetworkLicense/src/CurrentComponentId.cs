/*
 * Gives the fixed component id used to find this add-in's component and to name it in load error
 * messages.
 */
namespace Tallenex.Revit.LE.NetworkLicense
{
    class CurrentComponentId
    {
        public static string Id = "14LE";
    }
}
