using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Class for hiding and unhiding revit elements
    /// </summary>
    public static class VisibilityUtilities
    {
        /// <summary>
        /// Hide elements
        /// </summary>
        /// <param name="view">revit View</param>
        /// <param name="elementsForHide">set od revit element for hide</param>
        public static void HideElements(View view, ElementSet elementsForHide)
        {
            // A null view or set does nothing rather than throwing.
            if ((elementsForHide != null) && (view != null))
            {
                try
                {
                    var elementIds = elementsForHide.GetElementIds();
                    // An empty id list is not passed to the view, so hiding nothing is a no-op.
                    if (elementIds != null && elementIds.Count > 0)
                    {
                        view.HideElements(elementIds);
                    }
                }
                catch(Exception ex)
                {
                    // Failures from the view are logged and swallowed; the caller cannot tell
                    // whether hiding took place.
                    DebugUtilities.WriteLine(" HideElements(Autodesk.Revit.DB.ElementSet elementsForHide, View view)  ", ex);             
                }  
            }
        }

        /// <summary>
        /// UnHide elements
        /// </summary>
        /// <param name="view">revit View</param>
        /// <param name="elementsForUnHide">set od revit element for hide</param>
        public static void UnHideElements(View view, ElementSet elementsForUnHide)
        {
            // A null view or set does nothing rather than throwing.
            if ((elementsForUnHide != null) && (view != null))
            {
                try
                {
                    var elementIds = elementsForUnHide.GetElementIds();
                    if (elementIds != null && elementIds.Count > 0)
                    {
                        view.UnhideElements(elementIds);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, as with hiding.
                    DebugUtilities.WriteLine(" UnHideElements(ElementSet elementsForUnHide, View view)  ", ex);
                }
            }
        }

        /// <summary>
        /// Hide elements that putted on viewOnView
        /// </summary>
        /// <param name="view">revit View for hide</param>
        /// <param name="viewsOnView">List<Element> of views that putted on view</param>
        public static void HideElements(View view, List<View> viewsOnView)
        {
            try
            {
                if ((view != null) && (viewsOnView != null))
                {
                    ElementSet elementsForHide = new ElementSet();
                    foreach (var item in viewsOnView)
                    {
                        // Duplicates are filtered and only views that can be hidden in this view
                        // are added; already hidden ones are not checked here.
                        if (!elementsForHide.Contains(item)
                            && item.CanBeHidden(view))
                        { elementsForHide.Insert(item); }
                    }

                    HideElements(view, elementsForHide);
                }
            }
            catch { }
        }

        /// <summary>
        /// Hide elements that putted on viewOnView
        /// </summary>
        /// <param name="view">revit View for hide</param>
        /// <param name="viewsOnView">List<Element> of views that putted on view</param>
        public static void HideElements(View view, List<Element> viewsOnView)
        {
            try
            {
                if ((view != null) && (viewsOnView != null))
                {
                    ElementSet elementsForHide = new ElementSet();
                    foreach (var item in viewsOnView)
                    {
                        // Skipping elements that are already hidden keeps them out of the set
                        // passed to the view.
                        if (!elementsForHide.Contains(item)
                            && item.CanBeHidden(view)
                            && !item.IsHidden(view))
                        { elementsForHide.Insert(item); }
                    }

                    HideElements(view, elementsForHide);
                }
            }
            catch { }
        }
    }
}
