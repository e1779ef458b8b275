/*
 * Declares a one-method contract for a parameterless, void ViewLoaded callback.
 */
namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.UI
{
    public interface IViewLoaded
    {
        void ViewLoaded();
    }
}
