/*
 * Copies Revit elements with LinearArray without keeping an array association, and returns the new
 * elements as an ElementSet. Both methods take the document from the given view, call LinearArray,
 * then resolve each returned id through ElementInfoCS.GetElement. An exception from the whole
 * operation is logged and turns the result into null. So null means failure, while an empty set
 * means no copy could be resolved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.ElementInfo;
using Tallenex.Revit.LE.Extentions.Utilities;
namespace Tallenex.Revit.LE.Extentions.Migrate2013
{
    public class MigrationUtilities
    {




        /// <summary>
        /// translationToAnchorMember is passed straight through, with ArrayAnchorMember.Second as
        /// the anchor. Because this changes the document, it must run inside an open transaction.
        /// </summary>
        public static ElementSet ArrayElementsWithoutAssociation(View view, ElementSet selElementSet, int count, Autodesk.Revit.DB.XYZ translationToAnchorMember)
        {
            try
            {
                // Create the set of elements to be returned
                ElementSet setLinearArrayIds = new ElementSet();
                Document doc = view.Document;

                List<ElementId> lstElementIds = new List<ElementId>();
                // Null entries are skipped, and a failure reading one element's id is swallowed,
                // so the array is built from whatever ids could be collected.
                foreach (Element oElement in selElementSet)
                {
                    try
                    {
                        if(oElement!= null)
                            lstElementIds.Add(oElement.Id);
                    }
                    catch
                    {
                    }
                }

                // Set up the linear array that duplicates the selected element
                ICollection<ElementId> setIds = LinearArray.ArrayElementsWithoutAssociation(
                    doc,
                    view,
                    lstElementIds,
                    count,
                    translationToAnchorMember,
                    ArrayAnchorMember.Second);

                // Ids that resolve to null or throw are dropped silently, so the returned set can
                // hold fewer elements than LinearArray created.
                foreach (ElementId id in setIds)
                {
                    try
                    {
                        Element oElement1 = ElementInfoCS.GetElement(doc, id);
                        if (oElement1 != null)
                            setLinearArrayIds.Insert(oElement1);
                    }
                    catch
                    {
                    }
                }

                return setLinearArrayIds;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Arrays a single element given by id and returns the created elements the same way as the
        /// set-based method.
        /// </summary>
        public static ElementSet ArrayElementWithoutAssociation(View view, ElementId id,  int count, Autodesk.Revit.DB.XYZ translationToAnchorMember, ArrayAnchorMember arrayAnchorMember)
        {
            try
            {
                // Create the set of elements to be returned
                ElementSet setLinearArrayIds = new ElementSet();

                Document doc = view.Document;

                // Set up the linear array that duplicates the selected element
                ICollection<ElementId> setIds = LinearArray.ArrayElementWithoutAssociation(
                    doc,
                    view,
                    id,
                    2,
                    translationToAnchorMember,
                    ArrayAnchorMember.Second);

                // Unresolvable ids are left out of the result here as well.
                foreach (ElementId ids in setIds)
                {
                    try
                    {
                        Element oElement1 = ElementInfoCS.GetElement(doc, ids);
                        if (oElement1 != null)
                            setLinearArrayIds.Insert(oElement1);
                    }
                    catch
                    {
                    }
                }

                return setLinearArrayIds;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }





    }
}
