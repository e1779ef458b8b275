using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun
{
    /// <summary>
    /// Collects the elements that intersect a given element. Results come back through the ref
    /// list, which an implementation may also replace. The sprinkler variant also takes a default
    /// radius. Both variants use int-keyed maps from element to space and from space to element
    /// ids.
    /// </summary>
    public interface I_InterferenceRun
    {
        /// <summary>
        /// Method run intereference check
        /// </summary>
        /// <param name="element"></param>
        /// <param name="intersectingElements"></param>
        /// <param name="defaultRadius"></param>
        /// <param name="elementSpaceDictionary"></param>
        /// <param name="spaceElementsDictionary"></param>
        void RunInterferenceCheckForSelectedSprinkler(Element element,
            ref List<Element> intersectingElements,
            double defaultRadius,
            Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary);

        /// <summary>
        /// Interference check for regular element
        /// </summary>
        /// <param name="element"></param>
        /// <param name="intersectingElements"></param>
        /// <param name="elementSpaceDictionary"></param>
        /// <param name="spaceElementsDictionary"></param>
        void RunInterferenceCheckForElement(Element element,
           ref List<Element> intersectingElements,
           Dictionary<int, int> elementSpaceDictionary,
           Dictionary<int, List<ElementId>> spaceElementsDictionary);    
    }
}
