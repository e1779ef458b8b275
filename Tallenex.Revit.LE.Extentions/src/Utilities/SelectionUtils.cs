using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Asks the user to pick in the model.
    /// </summary>
    public partial class SelectionUtils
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
   
        /// <summary>
        /// The element the user picks, of what the filter allows; null when the user cancels.
        /// </summary>
        public static Element PromptUserToSelectInModel(UIDocument uiDocument, ObjectType objectType, ISelectionFilter filter, string prompt)
        {
            bool cancel = false;
            Reference reference = PromptUserToSelectInModelReference(uiDocument.Document, objectType, filter, prompt, ref cancel);
            return reference == null ? null : uiDocument.Document.GetElement(reference);
        }

        /// <summary>
        /// The same in the active document; the selection is cleared first when asked.
        /// </summary>
        public static Element PromptUserToSelectInModel(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter filter, string prompt, bool clearSelection)
        {
            return PromptUserToSelectInModel(commandData, objectType, filter, prompt, out XYZ point, clearSelection);
        }

        /// <summary>
        /// The same, also giving the point the user clicked (null when cancelled).
        /// </summary>
        public static Element PromptUserToSelectInModel(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter filter, string prompt, out XYZ pickedPoint, bool clearSelection)
        {
            UIDocument uiDocument = commandData.Application.ActiveUIDocument;
            if (clearSelection)
                uiDocument.Selection.SetElementIds(new List<ElementId>());
            bool cancel = false;
            Reference reference = PromptUserToSelectInModelReference(uiDocument.Document, objectType, filter, prompt, ref cancel);
            pickedPoint = reference?.GlobalPoint;
            return reference == null ? null : uiDocument.Document.GetElement(reference);
        }

        /// <summary>
        /// The same in the active document, telling whether the user cancelled.
        /// </summary>
        public static Reference PromptUserToSelectInModelReference(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter filter, string prompt, ref bool cancel)
        {
            return PromptUserToSelectInModelReference(commandData.Application.ActiveUIDocument.Document, objectType, filter, prompt, ref cancel);
        }

        /// <summary>
        /// The picked reference in the active document; null when the user cancels.
        /// </summary>
        public static Reference PromptUserToSelectInModelReference(ExternalCommandData commandData, ObjectType objectType, ISelectionFilter filter, string prompt)
        {
            bool cancel = false;
            return PromptUserToSelectInModelReference(commandData.Application.ActiveUIDocument.Document, objectType, filter, prompt, ref cancel);
        }

        /// <summary>
        /// The elements the user picks until finishing; empty when the user cancels.
        /// </summary>
        public static List<Element> PromptUserToSelectInModelMultiEscape(UIDocument uiDocument, ObjectType objectType, ISelectionFilter filter, string prompt)
        {
            try
            {
                return uiDocument.Selection.PickObjects(objectType, filter, prompt).Select(r => uiDocument.Document.GetElement(r)).Where(e => e != null).ToList();
            }
            catch (OperationCanceledException)
            {
                return new List<Element>();
            }
        }

        /// <summary>
        /// The point the user picks; null when the user cancels.
        /// </summary>
        public static XYZ PromptUserToPickPoint(UIDocument uiDocument, string prompt)
        {
            try
            {
                return uiDocument.Selection.PickPoint(prompt);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
        }

        /// <summary>
        /// Lets the user pick once (to look around the model); what is picked is not used.
        /// </summary>
        public static void PickOne(UIDocument uiDocument)
        {
            bool cancel = false;
            PromptUserToSelectInModelReference(uiDocument.Document, ObjectType.Element, null, "", ref cancel);
        }

        /// <summary>
        /// The first selected element, else the element the user picks (to find the room or
        /// space it is in); null when the user cancels.
        /// </summary>
        public static Element GetElementInSpace(UIDocument uiDocument)
        {
            ElementId selected = uiDocument.Selection.GetElementIds().FirstOrDefault();
            return selected != null ? uiDocument.Document.GetElement(selected) : PromptUserToSelectInModel(uiDocument, ObjectType.Element, null, "");
        }

        /// <summary>
        /// Makes the elements the selection (added to it when not asked to replace it).
        /// </summary>
        public static void SelectElements<T>(UIDocument uiDocument, IEnumerable<T> elements, bool replaceSelection) where T : Element
        {
            List<ElementId> ids = replaceSelection ? new List<ElementId>() : uiDocument.Selection.GetElementIds().ToList();
            ids.AddRange(elements.Where(e => e != null && !ids.Contains(e.Id)).Select(e => e.Id));
            uiDocument.Selection.SetElementIds(ids);
        }

        public static void SelectElementsInDocument(UIDocument uiDocument, List<Element> elements, bool replaceSelection)
        {
            SelectElements(uiDocument, elements, replaceSelection);
        }

        /// <summary>Makes the elements the selection.</summary>
        public static void SelectElementsInDocument(UIDocument uiDocument, List<Element> elements)
        {
            SelectElements(uiDocument, elements, true);
        }

        /// <summary>
        /// Makes the grid's elements of the document the selection.
        /// </summary>
        public static void SelectElements(UIDocument uiDocument, List<Common.ElementInfoCS> elements)
        {
            SelectElements(uiDocument, elements.Select(e => e.Element).Where(e => e != null && e.Document.Equals(uiDocument.Document)), true);
        }

        /// <summary>
        /// Selects the elements of the categories in the document.
        /// </summary>
        public static void SelectElementsInDocument(UIDocument uiDocument, List<Category> categories, bool replaceSelection)
        {
            HashSet<int> ids = new HashSet<int>(categories.Select(c => c.Id.IntegerValue));
            SelectElements(uiDocument, new FilteredElementCollector(uiDocument.Document).WhereElementIsNotElementType().Where(e => e.Category != null && ids.Contains(e.Category.Id.IntegerValue)), replaceSelection);
        }

        /// <summary>
        /// The types among those given whose family's hosting is one of the kinds (by default any
        /// but wall-hosted).
        /// </summary>
        public static List<FamilySymbol> FilterOutByFamilyHostingBehaviour(HashSet<ElementId> symbolIds, Document document, List<FamilyHostingBehavior> keep = null)
        {
            return symbolIds.Select(id => document.GetElement(id) as FamilySymbol).Where(s => s != null
                && (keep == null ? Common.ElementInfoCS.GetFamilyHostingBehavior(s) != FamilyHostingBehavior.Wall : keep.Contains(Common.ElementInfoCS.GetFamilyHostingBehavior(s)))).ToList();
        }

        /// <summary>
        /// The type of the category the user chooses in a list; null when cancelled.
        /// </summary>
        public static FamilySymbol PromptUserToSelectFamilySymbol(ExternalCommandData commandData, BuiltInCategory category, string caption)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            return PromptToSelectFamilySymbol(commandData, caption, new FilteredElementCollector(document).OfClass(typeof(FamilySymbol))
                .OfCategory(category).Cast<FamilySymbol>().ToList());
        }

        /// <summary>
        /// The type the user chooses in a list of the given ones ("family: type"); null when
        /// cancelled or when there are none.
        /// </summary>
        public static FamilySymbol PromptToSelectFamilySymbol(ExternalCommandData commandData, string caption, List<FamilySymbol> symbols)
        {
            if (symbols.Count == 0)
                return null;
            using (Form form = new Form { Text = caption, Width = 400, Height = 300 })
            {
                ListBox list = new ListBox { Dock = DockStyle.Fill };
                list.Items.AddRange(symbols.Select(s => (object)(s.Family.Name + ": " + s.Name)).ToArray());
                list.SelectedIndex = 0;
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                return form.ShowDialog() == DialogResult.OK && list.SelectedIndex >= 0 ? symbols[list.SelectedIndex] : null;
            }
        }
    }
}
