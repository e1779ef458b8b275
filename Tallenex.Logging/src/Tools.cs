/*
 * Turns any object into text for output, giving the literal "null" when the reference is null.
 */
namespace Tallenex.Logging
{
    internal class Tools
    {
        public static string GetObjectToString(object obj)
        {
            if (obj != null)
            {
                return obj.ToString();
            }
            else
            {
                return "null";
            }
        }
    }
}
