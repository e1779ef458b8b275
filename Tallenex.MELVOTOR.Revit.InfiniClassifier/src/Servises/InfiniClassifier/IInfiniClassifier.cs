/*
 * Declares a contract whose only member shows a dialog.
 */
namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.Servises.InfiniClassifier
{
    public interface IInfiniClassifier
    {
        void ShowDialog();
    }
}
