/*
 * Declares a public class with no fields or methods.
 */
namespace Tallenex.Revit.LE.Extentions.Utilities {
    public class LocalApplicationData {

    }
}
