/*
 * Collects the elements behind a dimension's references, looking each one up through
 * ElementInfoCS.GetElement in the dimension's own document.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
	public class DimensionUtilities
    {
        //Получение элементов, на которые ссылается размер
        public static List<Element> GetElements(Dimension dimension)
        {
            try
            {
                var doc = dimension.Document;
                var subEls = new List<Element>();
                foreach (Reference reference in dimension.References)
                {
                    // A reference whose lookup throws is skipped, so the list can be shorter than
                    // dimension.References.
                    try
                    {
                        var el = ElementInfoCS.GetElement(doc, reference.ElementId);
                        subEls.Add(el);
                    }
                    catch
                    {
                    }
                }

                return subEls;
            }
            catch (Exception ex)
            {
                // Failures outside the per-reference loop, such as a null dimension, are logged
                // and give null instead of a list.
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }
    }
}
