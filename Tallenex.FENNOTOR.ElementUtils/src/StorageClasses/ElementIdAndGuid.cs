/*
 * Records an element as its numeric id plus its UniqueId string, written as XML attributes, so the
 * element can be found again later. Create and ConvertList build these records from elements.
 * DeleteElementsByOwnerView resolves records back to elements, trying the UniqueId first and then
 * the id, and deletes those owned by one view. Each method catches its exceptions and answers with
 * null, an empty list or false.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class ElementIdAndGuid
    {
        /// <summary>
        /// Holds -1 until an ID is assigned or read from XML.
        /// </summary>
        private long _id = -1;

        [XmlAttribute]
        public long ID
        {
            get { return _id; }
            set { _id = value; }
        }

        [XmlAttribute]
        public string GUID
        {
            get;
            set;
        }

        public ElementIdAndGuid()
        {
        }

        /// <summary>
        /// Returns null for a null element, for one whose id is the invalid element id, or for any
        /// failure while reading the id or UniqueId.
        /// </summary>
        public static ElementIdAndGuid Create(Element e)
        {
            try
            {
                if (e != null && e.Id != ElementId.InvalidElementId)
                {
                    var objElementIdAndGuid = new ElementIdAndGuid();
                    objElementIdAndGuid.ID = e.Id.IntOrLong();
                    objElementIdAndGuid.GUID = e.UniqueId;

                    if (objElementIdAndGuid.ID != ElementId.InvalidElementId.IntOrLong()
                        || !string.IsNullOrWhiteSpace(objElementIdAndGuid.GUID))
                    {
                        return objElementIdAndGuid;
                    }
                }
            }
            catch
            { }

            return null;
        }

        /// <summary>
        /// Skips any element for which Create returns null, so the result can be shorter than the
        /// input, and a null or empty input gives an empty list.
        /// </summary>
        public static List<ElementIdAndGuid> ConvertList(List<Element> elements)
        {
            var lResult = new List<ElementIdAndGuid>();

            if (!CollectionUtils.IsNullOrEmptyIList(elements))
            {
                foreach (var element in elements)
                {
                    var oElementIdAndGuid = ElementIdAndGuid.Create(element);
                    if (oElementIdAndGuid != null)
                    {
                        lResult.Add(oElementIdAndGuid);
                    }
                }
            }

            return lResult;
        }

        /// <summary>
        /// Returns true only when a matching element was collected and the delete call returned a
        /// non-empty id collection. A null document, empty input, no matches or any failure give
        /// false.
        /// </summary>
        public static bool DeleteElementsByOwnerView(Document document, ElementId viewId, List<ElementIdAndGuid> elementsIds)
        {
            try
            {
                if (document != null && !CollectionUtils.IsNullOrEmptyIList(elementsIds))
                {
                    var deleteElementIds = new List<ElementId>();

                    foreach (var elementId in elementsIds)
                    {
                        // Each entry has its own try, so a failed lookup drops only that entry and
                        // the loop goes on.
                        try
                        {
                            Element element = null;
                            // The UniqueId lookup comes first, and the numeric id is used only
                            // when there is no UniqueId or the UniqueId finds nothing.
                            if (!string.IsNullOrWhiteSpace(elementId.GUID))
                            {
                                element = CollectorUtils.GetElement(document, elementId.GUID);
                            }

                            if (element == null && elementId.ID != ElementId.InvalidElementId.IntOrLong())
                            {
                                element = CollectorUtils.GetElement(document, elementId.ID);
                            }

                            // Only elements whose owner view id equals viewId are collected, and
                            // every other element is left in place.
                            if (element != null && element.OwnerViewId == viewId)
                            {
                                deleteElementIds.Add(element.Id);
                            }
                        }
                        catch
                        { }
                    }

                    if (!CollectionUtils.IsNullOrEmptyIList(deleteElementIds))
                    {
                        var deletedElementsIds = document.DeleteElement(deleteElementIds);

                        if (!CollectionUtils.IsNullOrEmpty(deletedElementsIds))
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            { }

            return false;
        }
    }
}
