/*
 * Finds the elements hosted by a given element in the same document. Candidates are limited to
 * non-type elements whose bounding boxes intersect an outline built from the host's bounding box.
 * Each candidate is then matched against the host's id by a rule that depends on its kind.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public static class StructuralUtilities
    {
        public static List<Element> GetHostedElements(Element hostElement)
        {
            List<Element> hostedElementsList = new List<Element>();

            try
            {
                Outline outline = FilteredElementCollectorUtilities.GetOutline(hostElement.get_BoundingBox(null));
                // When no outline can be built the method returns null rather than an empty list,
                // so callers must handle both results.
                if (outline == null) return null;
                
                BoundingBoxIntersectsFilter bbIntersectsFilter = new BoundingBoxIntersectsFilter(outline);

                FilteredElementCollector fec = new FilteredElementCollector(hostElement.Document).WhereElementIsNotElementType();
                fec.WherePasses(bbIntersectsFilter);

                // Rebar reports its host through GetHostId, family instances through Host, and any
                // other element through ElementInfoCS.GetHostElement; the first type test that
                // matches decides which rule applies.
                foreach (Element element in fec)
                {
                    if (element is Autodesk.Revit.DB.Structure.Rebar)
                    {
                        Autodesk.Revit.DB.Structure.Rebar element_ = element as Autodesk.Revit.DB.Structure.Rebar;
                        if (element_.GetHostId() == hostElement.Id)
                        {
                            hostedElementsList.Add(element_);
                        }
                    }
                    else if (element is Autodesk.Revit.DB.FamilyInstance)
                    {
                        Autodesk.Revit.DB.FamilyInstance element_ = element as Autodesk.Revit.DB.FamilyInstance;
                        if (element_.Host != null && element_.Host.Id == hostElement.Id)
                        {
                            hostedElementsList.Add(element_);
                        }
                    }
                    else if (element != null)
                    {
                        Element element_ = ElementInfoCS.GetHostElement(element);

                        if (element_ != null && element_.Id == hostElement.Id)
                        {
                            hostedElementsList.Add(element);
                        }
                    }
                }

            }
            catch { }
            // Any exception stops the scan silently, and the elements collected up to that point
            // are returned.
            return hostedElementsList;
        }
    }
}
