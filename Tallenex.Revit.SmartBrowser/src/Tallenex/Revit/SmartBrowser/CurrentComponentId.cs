/*
 * Exposes a static, writable id string that starts as "LC".
 */
namespace Tallenex.Revit.SmartBrowser
{
    class CurrentComponentId
    {
        public static string Id = "LC";

        public CurrentComponentId()
        {
        }
    }
}
