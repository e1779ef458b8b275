using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Asks the user to pick in the model.
    /// </summary>
    public class SelectionUtils
    {
        /// <summary>
        /// The picked reference, of what the filter allows; null, with cancel set, when the user
        /// cancels.
        /// </summary>
        public static Reference PromptUserToSelectInModelReference(Document document, ObjectType objectType, ISelectionFilter filter, string prompt, ref bool cancel)
        {
            try
            {
                cancel = false;
                return new UIDocument(document).Selection.PickObject(objectType, filter, prompt);
            }
            catch (OperationCanceledException)
            {
                cancel = true;
            }
            return null;
        }
    }
}
