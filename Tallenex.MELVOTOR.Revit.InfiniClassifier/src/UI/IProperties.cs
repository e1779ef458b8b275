/*
 * Declares a contract with a settable error flag, a nullable selected ClassDto and a same-property
 * check.
 */
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;

namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.UI
{
    public interface IProperties
    {
        void CheckForSamePropertyEvent();
        bool AnyError { get; set; }
        ClassDto? SelectedClass { get; set; }
    }
}
