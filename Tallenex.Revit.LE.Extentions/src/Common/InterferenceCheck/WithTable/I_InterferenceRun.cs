using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable
{
    /// <summary>
    /// The clash search of the table-based check (the grid of element relations): what meets a
    /// sprinkler's cylinder or an element.
    /// </summary>
    public interface I_InterferenceRun
    {
        void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius,
            Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary);

        void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements,
            Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary);
    }
}
