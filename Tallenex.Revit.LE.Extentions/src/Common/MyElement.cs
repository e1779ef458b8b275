/*
 * An empty class that holds no state and has only a parameterless constructor.
 */
namespace Tallenex.Revit.LE.Extentions.Common
{
    public class MyElement
    {
        public MyElement()
        {

        }

    


    }
}
