/*
 * Static helpers for Revit elements: they look elements up by integer id, unique id or reference,
 * read the current UI selection with optional category and type filters, derive a size figure from
 * parameters, read compound structures, hosting behavior and parameter text, and delete elements.
 * Most methods catch exceptions, log them through DebugUtilities and return null, an empty string,
 * false or a default, so callers must test the result rather than expect an exception. The id and
 * uid lookups underpin the others: the delete overloads resolve ids or uids to elements before
 * calling Document.Delete, and the material lookup resolves layer material ids through the integer
 * overload. Methods that delete or change elements need the calling command to have an open
 * transaction on the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Autodesk.Revit.DB;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Tallenex.Revit.LE.Extentions.InsertBeam;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// ElementInfo CS function
    /// </summary>
    public partial class ElementInfoCS : IEquatable<ElementInfoCS>, ICloneable
    {
        #region Get Element

        //Element
        public static Element GetElement(Document oDocument, int id)
        {
            // Returns the element for an integer id, or null if the document has none. A failure
            // is logged and also yields null.
            Element oElement;
            try
            {
                ElementId elementId = new ElementId(id);
                oElement = oDocument.GetElement(elementId);
                return oElement;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElement(Document oDocument, int id)  ", ex);
            }
            return null;
        }

        public static Element GetElement(UIDocument oDocument, int id)
        {
            // Wraps the integer id in an ElementId and looks it up in the UI document's underlying
            // Document. A null UI document or a failed lookup is logged and returns null.
            Element oElement;
            try
            {
                ElementId elementId = new ElementId(id);
                oElement = GetElement(oDocument.Document, elementId);
                return oElement;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElement(Document oDocument, int id)  ", ex);
            }
            return null;
        }

        public static Element GetElement(Document document, Reference r)
        {
            // Resolves a selection Reference to its element. A failure is logged and returns null.
            Element e;
            try
            {
                e = document.GetElement(r);
                return e;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static Element GetElement(ExternalCommandData commandData, int id)
        {
            // Uses the document of the active UI document, so it only searches the project
            // currently open in the UI.
            return ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, id);
        }

        public static Element GetElement(
            System.Collections.Generic.List<Document> documents,
            String uid)
        {
            // Searches the documents in list order and returns the first element whose unique id
            // matches, so a uid present in several documents resolves to the earliest one. An
            // exception while iterating is logged and gives null.
            Element oElement;
            try
            {
                foreach (Document item in documents)
                {
                    Element ep = ElementInfoCS.GetElement(item, uid);
                    if (ep != null)
                    {
                        oElement = ep ;
                        return oElement;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElement(Document oDocument, string uid)  ", ex);
            }
            return null;
        }

        public static Element GetElement(
            System.Collections.Generic.IEnumerable<Document> documents,
            int id)
        {
            // Returns the first non-null match in enumeration order. An exception is swallowed
            // without logging, and oElement then holds whatever was found before it, normally
            // null.
            Element oElement = null;
            try
            {
                foreach (Document item in documents)
                {
                    oElement = ElementInfoCS.GetElement(item, id);
                    if (oElement != null) break;
                }
            }
            catch
            {
            }
            return oElement;
        }

        public static Element GetElement(Document oDocument, string uid)
        {
            Element oElement;
            try
            {
                // Looks the element up by its UniqueId string. Null is returned when it is not
                // found, and also when the lookup throws, which is logged.
                oElement = oDocument.GetElement(uid);
                return oElement;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElement(Document oDocument, string uid)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// View Get Element
        /// </summary>
        /// <param name="objView"></param>
        /// <param name="uid"></param>
        /// <returns></returns>
        public static Element GetElement(Autodesk.Revit.DB.View objView, String uid)
        {
            // Only elements owned by the view, such as annotations and view-specific detail items,
            // pass this filter, so model elements shown in the view are not found here.
            Autodesk.Revit.DB.ElementOwnerViewFilter filter = new Autodesk.Revit.DB.ElementOwnerViewFilter(objView.Id);
            System.Collections.IEnumerator enumerator = null;
            enumerator = (new Autodesk.Revit.DB.FilteredElementCollector(objView.Document)).WherePasses(filter).GetEnumerator();
            // Linear scan comparing UniqueId exactly; returns the first match or null when no
            // owned element has that uid.
            while (enumerator.MoveNext())
            {
                Element e = enumerator.Current as Element;
                if (e.UniqueId == uid)
                {
                    return e;
                }
            }
            return null;
        }

        //FamilyInstance
        public static FamilyInstance GetElementAsFamilyInstance(Document oDocument, int id)
        {
            // Returns the element as a FamilyInstance, or null when the id is missing or the
            // element is of another class.
            FamilyInstance oElement = null;
            Element e = ElementInfoCS.GetElement(oDocument, id);
            if (e is FamilyInstance)
            {
                oElement = e as FamilyInstance;
            }
            else if (e is Autodesk.Revit.DB.Panel)
            {
                Autodesk.Revit.DB.Panel pp = e as Autodesk.Revit.DB.Panel;
                oElement = pp as Autodesk.Revit.DB.FamilyInstance;
            }
            else
            {
                oElement = null;
            }
            return oElement;
        }
        #endregion
        #region Element Selected

        //Elements Selected
        /// <summary>
        /// เลือก object ที่ Selected
        /// </summary>
        /// <param name="commandData"></param>
        /// <returns></returns>
        public static Element GetElementSelected(ExternalCommandData commandData)
        {
            // Returns the first element in the active selection, or null when nothing is selected.
            // The order comes from the selection set's enumerator.
            System.Collections.IEnumerator enumerator = null;
            enumerator = commandData.Application.ActiveUIDocument.Selection.Elements.GetEnumerator();
            while (enumerator.MoveNext())
            {
                return enumerator.Current as Element;
            }
            return null;
        }

        /// <summary>
        /// เลือก object ที่ Selected ได้เฉพาะ Category ที่ต้องการ
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public static System.Collections.Generic.List<Element> GetElementsSelected(ExternalCommandData commandData, BuiltInCategory category)
        {
            try
            {
                // BuiltInCategory values are the integer ids of the built-in categories, so
                // casting lets them be compared with Category.Id.IntegerValue.
                int catId = (int)category;
                List<Element> eso = new List<Element>();
                SelElementSet sess = commandData.Application.ActiveUIDocument.Selection.Elements;
                foreach (Element item in sess)
                {
                    // Elements without a Category throw here; the empty catch skips them instead
                    // of failing the whole call.
                    try
                    {
                        if (item.Category.Id.IntegerValue == catId)
                        {
                            eso.Add(item);
                        }
                    }
                    catch
                    {
                    }
                }
                return eso;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.ExternalCommandData commandData, BuiltInCategory category)  ", ex);
            }
            // Null is returned only when reading the selection itself fails; an empty selection or
            // no matches gives an empty list.
            return null;
        }

        public static System.Collections.Generic.List<Element> GetElementsSelected(ExternalCommandData commandData, BuiltInCategory category, System.Type type)
        {
            try
            {
                int catId = (int)category;
                List<Element> eso = new List<Element>();
                SelElementSet sess = commandData.Application.ActiveUIDocument.Selection.Elements;
                foreach (Element item in sess)
                {
                    try
                    {
                        // Exact runtime type test: an element whose class derives from type is not
                        // accepted, only one of exactly that class.
                        if (type.Equals(item.GetType()))
                        {
                            if (item.Category.Id.IntegerValue == catId)
                            {
                                eso.Add(item);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                return eso;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.ExternalCommandData commandData, BuiltInCategory category)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// เลือก object ที่ Selected ได้เฉพาะ Categories ที่ต้องการ
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="categories"></param>
        /// <returns></returns>
        public static System.Collections.Generic.List<Element> GetElementsSelected(ExternalCommandData commandData, BuiltInCategory[] categories)
        {
            try
            {
                // Converts the categories once so each selected element is compared with plain
                // integers.
                List<int> catIds = new List<int>();
                foreach (BuiltInCategory item in categories)
                {
                    int catId = (int)item;
                    catIds.Add(catId);
                }
                List<Element> eso = new List<Element>();
                SelElementSet sess = commandData.Application.ActiveUIDocument.Selection.Elements;
                foreach (Element item in sess)
                {
                    foreach (int catId in catIds)
                    {
                        try
                        {
                            if (item.Category.Id.IntegerValue == catId)
                            {
                                eso.Add(item);
                                // Stops at the first matching category so an element is added only
                                // once, even if the array lists the same category twice.
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                return eso;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.ExternalCommandData commandData, BuiltInCategory[] categories)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Delegates to the UI-document overload on the active document; a failure there is logged
        /// and gives null.
        /// </summary>
        public static List<Element> GetElementsSelected(ExternalCommandData commandData)
        {
            try
            {
                List<Element> eso = GetElementsSelected(commandData.Application.ActiveUIDocument);
                return eso;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.ExternalCommandData commandData)  ", ex);
            }
            return null;
        }

        public static List<Element> GetElementsSelected(Document document)
        {
            // Wraps the Document in a new UIDocument only to reach its Selection.
            Autodesk.Revit.UI.UIDocument oUIDoc = new Autodesk.Revit.UI.UIDocument(document);
            return GetElementsSelected(oUIDoc);
        }

        public static List<Element> GetElementsSelected(Autodesk.Revit.UI.UIDocument uiDocument)
        {
            try
            {
                List<Element> eso = new List<Element>();
                SelElementSet sess = uiDocument.Selection.Elements;
                foreach (Element item in sess)
                {
                    // Copies every selected element with no filtering; the result is empty, not
                    // null, when nothing is selected.
                    try
                    {
                        eso.Add(item);
                    }
                    catch
                    {
                    }
                }
                return eso;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.ExternalCommandData commandData)  ", ex);
            }
            return null;
        }

        #endregion
        #region Calculate Area

        /// <summary>
        /// Returns one size figure by taking the first available source: width times height for
        /// doors and windows, else computed volume, else computed area, else curve length, else the
        /// product of the two section parameters on the instance and then on its type, else 0.
        /// Values are in Revit internal units as AsDouble returns them.
        /// </summary>
        public static double CalculateArea(Element element)
        {
            // Read up front so the last fallback can use the type's parameters when the instance
            // has none.
            Element oType = GetObjectTypeAsElement(element);
            double d = 0;
            if (element is FamilyInstance && element.Category != null && element.Category.Id.IntegerValue == -2000023 | element.Category.Id.IntegerValue == -2000014) //only doors and windows use width x height
            {
                FamilyInstance oFamilyInstance = element as FamilyInstance;
                double w = 0;
                double h = 0;
                // Width and height are filled in through ref by Util.GetWidthAndHeight. For
                // example w = 3 and h = 7 give d = 21.
                Util.GetWidthAndHeight(oFamilyInstance, ref w, ref h);
                double area = w * h;
                d = area;
            }
            else
            {
                // Volume is tried before area, so an element that exposes both returns its volume.
                Parameter parVolume = element.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                if (parVolume != null)
                {
                    d = parVolume.AsDouble();
                }
                else
                {
                    parVolume = element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
                    if (parVolume != null)
                    {
                        d = parVolume.AsDouble();
                    }
                    else
                    {
                        Parameter parLength = element.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
                        if (parLength != null)
                        {
                            d = parLength.AsDouble();
                        }
                        else
                        {
                            // Both parameters must exist on the same element; if either is missing
                            // on the instance, both are read again from the type.
                            Parameter parHeight = element.get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_SHAPE);
                            Parameter parWidth = element.get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_SHAPE_CODE);
                            if (parHeight != null && parWidth != null)
                            {
                                d = parHeight.AsDouble() * parWidth.AsDouble();
                            }
                            else if (oType != null)
                            {
                                parHeight = oType.get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_SHAPE);
                                parWidth = oType.get_Parameter(BuiltInParameter.STRUCTURAL_SECTION_SHAPE_CODE);
                                if (parHeight != null && parWidth != null)
                                {
                                    d = parHeight.AsDouble() * parWidth.AsDouble();
                                }
                            }
                        }
                    }
                }
            }
            return d;
        }

        #endregion

        /// <summary>
        /// Sets each named parameter that exists on the element; names not found are skipped
        /// without notice, in the dictionary's enumeration order.
        /// </summary>
        public static void SetParameterValues(Element element, System.Collections.Generic.Dictionary<string, object> parameters)
        {
            foreach (var item in parameters)
            {
                Parameter parameter = ElementInfoCS.GetParameter(element, item.Key);
                if (parameter != null)
                {
                    ElementInfoCS.SetParameterValue(parameter, item.Value);
                }
            }
        }

        /// <summary>
        /// Returns the layer structure from the element's type for roofs, walls, floors and other
        /// CeilingAndFloor elements, or null for any other element or on an exception.
        /// </summary>
        public static CompoundStructure GetCompoundStructure(Element element)
        {
            try
            {
                RoofBase roof = element as RoofBase;
                if (roof != null) { return (roof.RoofType as HostObjAttributes).GetCompoundStructure(); }
                Wall wall = element as Wall;
                if (wall != null) { return (wall.WallType as HostObjAttributes).GetCompoundStructure(); }
                // Floor is tested before CeilingAndFloor, so floors take their FloorType here and
                // only other CeilingAndFloor elements reach the generic type lookup.
                Floor floor = element as Floor;
                if (floor != null) { return (floor.FloorType as HostObjAttributes).GetCompoundStructure(); }
                CeilingAndFloor cnf = element as CeilingAndFloor;
                if (cnf != null)
                {
                    HostObjAttributes hoa = GetObjectTypeAsElementType(element) as HostObjAttributes;
                    if (hoa != null) return hoa.GetCompoundStructure();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CompoundStructure GetCompoundStructure(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="element"></param>
        /// <param name="first">ก้อนแรก</param>
        /// <returns></returns>
        public static Material GetMaterialFromCompoundStructure(Element element, bool first)
        {
            // Walks the layers in the order GetLayers returns them. With first true it returns the
            // first layer whose material id resolves to a Material; with first false the loop runs
            // to the end and returns the last one. Null is returned when there is no structure or
            // no layer material resolves.
            Material m = null;
            CompoundStructure cs = GetCompoundStructure(element);
            if (cs != null)
            {
                var layers = cs.GetLayers();
                if (layers != null)
                {
                    foreach (var lay in layers)
                    {
                        CompoundStructureLayer csl = lay as CompoundStructureLayer;
                        // Layers whose material id does not resolve to an element give null here
                        // and are skipped by the test below.
                        Element mm = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(element.Document, csl.MaterialId.IntegerValue);
                        if (mm is Material)
                        {
                            m = mm as Material;
                            if (first) break;
                        }
                    }
                }
            }
            return m;
        }

        /// <summary>
        /// Changes the element's type and returns the id that ChangeTypeId gives back, or null if
        /// the change throws, which is logged.
        /// </summary>
        public static ElementId ChangeTypeId(ref Element element, ElementId elementId)
        {
            try
            {
                Document document = element.Document;
                ElementId oId = element.ChangeTypeId(elementId);
                // When the returned id is not -1, the caller's ref variable is replaced by the
                // element found under that id; with -1 it keeps the element it passed in.
                if (oId.IntegerValue != -1)
                {
                    element = GetElement(document, oId);
                }
                return oId;
            }
            catch (Exception ex)
            {
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(" ChangeTypeId(ref Element element, ElementId elementId)  ", ex);
            }
            return null;
        }

        public static FamilyHostingBehavior GetFamilyHostingBehavior(FamilySymbol familySymbol)
        {
            // Reads the integer FAMILY_HOSTING_BEHAVIOR parameter from the symbol's Family, using
            // -1 as the default. A negative or missing value, or an exception, leaves None; a
            // value of 0 or more is cast directly to the enum.
            FamilyHostingBehavior hostingBehavior = FamilyHostingBehavior.None;
            try
            {
                int i = ElementInfoCS.GetParameterValueAsInteger(familySymbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, -1);
                if (i >= 0)
                {
                    hostingBehavior = (FamilyHostingBehavior)i;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFamilyHostingBehavior(Autodesk.Revit.DB.FamilySymbol familySymbol)  ", ex);
            }
            return hostingBehavior;
        }

        public static FamilyHostingBehavior GetFamilyHostingBehavior(Family family)
        {
            // Same as the symbol overload, reading the parameter from the family itself.
            FamilyHostingBehavior hostingBehavior = FamilyHostingBehavior.None;
            try
            {
                int i = ElementInfoCS.GetParameterValueAsInteger(family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, -1);
                if (i >= 0)
                {
                    hostingBehavior = (FamilyHostingBehavior)i;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFamilyHostingBehavior(Autodesk.Revit.DB.Family family)  ", ex);
            }
            return hostingBehavior;
        }

        /// <summary>
        /// Deletes the element through its own Document and returns the ids Revit removed, which
        /// can include dependent elements. Null input or a failed delete gives null.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Element element)
        {
            try
            {
                if (element != null)
                {
                    var es = element.Document.Delete(element);
                    return es;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Uses the given document instead of element.Document; either argument null gives null.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Document document, Element element)
        {
            try
            {
                if (document != null && element != null)
                {
                    var es = document.Delete(element);
                    return es;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Deletes by id; a null document or id, or an exception, gives null.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Document document, ElementId elementId)
        {
            try
            {
                if (document != null && elementId != null)
                {
                    var es = document.Delete(elementId);
                    return es;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// An empty collection returns null without calling Delete, so callers cannot tell "nothing
        /// to delete" from a failure by the result alone.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Document document, ICollection<ElementId> elementIds)
        {
            try
            {
                if (document != null && elementIds != null && elementIds.Count > 0)
                {
                    var es = document.Delete(elementIds);
                    return es;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Collects distinct, non-null ids from the set and deletes them in one call through the
        /// collection overload.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Document document, ElementSet elements)
        {
            try
            {
                if (document != null && elements != null && elements.Size > 0)
                {
                    List<ElementId> eids = new List<ElementId>();
                    foreach (var item in elements)
                    {
                        var i = (Element)item;
                        // Contains keeps each id once, so an element listed twice is not passed to
                        // Delete twice.
                        if (i != null && i.Id != null && !eids.Contains(i.Id))
                        {
                            eids.Add(i.Id);
                        }
                    }
                    var es = DeleteElement(document, eids);
                    return es;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Resolves the uid in the document, then deletes through the element's own document; an
        /// unknown uid gives null.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Document document, string uid)
        {
            try
            {
                Element element = GetElement(document, uid);
                if (element != null)
                {
                    var es = ElementInfoCS.DeleteElement(element);
                    return es;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Document document, string uid)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Resolves the integer id first, then deletes as above; an unknown id gives null.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(Document document, int id)
        {
            try
            {
                Element element = GetElement(document, id);
                if (element != null)
                {
                    var es = ElementInfoCS.DeleteElement(element);
                    return es;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Document document, int id)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the element's UniqueId; a null element throws inside and yields null after
        /// logging.
        /// </summary>
        public static string GetElementUniqueId(Element element)
        {
            try
            {
                var uid = element.UniqueId;
                return uid;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Deletes each uid in turn and pools all removed ids, dependents included, into one list.
        /// A uid that is unknown or fails to delete adds nothing and does not stop the rest; null
        /// comes back only if the loop itself throws, for example when uids is null.
        /// </summary>
        public static List<ElementId> DeleteElements(Document document, List<string> uids)
        {
            try
            {
                List<ElementId> eids = new List<ElementId>();
                foreach (var uid in uids)
                {
                    try
                    {
                        ICollection<ElementId> es = DeleteElement(document, uid);
                        if (es != null)
                        {
                            foreach (ElementId item in es)
                            {
                                eids.Add(item);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                return eids;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElement(Document document, string uid)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// SetValueString parses the text as a value in display units, for example "3000" on a
        /// length shown in millimetres. Any exception gives false.
        /// </summary>
        public static bool SetParameterValueString(Parameter p, string value)
        {
            try
            {
                bool ok = p.SetValueString(value);
                return ok;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// String parameters take the text as is through Set; every other storage type goes through
        /// SetValueString, so numbers are read in display units. A missing parameter or an
        /// exception gives false.
        /// </summary>
        public static bool SetParameterValueString(Element element, string parameterName, string value)
        {
            try
            {
                Parameter par = GetParameter(element, parameterName);
                if (par != null)
                {
                    if (par.StorageType == StorageType.String)
                    {
                        return par.Set(value);
                    }
                    return SetParameterValueString(par, value);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// GetSpaceFormElementBBox
        /// </summary>
        /// <param name="e"></param>
        /// <param name="space"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Mechanical.Space GetSpaceFormElementBBox(Element e, Autodesk.Revit.DB.Mechanical.Space space)
        {
            // Returns the first MEP space the bounding-box collector finds for the element. If
            // none is found or the collector throws, the space passed in is returned unchanged, so
            // it acts as the fallback result.
            try
            {
                IList<Element> fi = FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(e, false)
                    .OfCategory(BuiltInCategory.OST_MEPSpaces)
                    .ToList();
                if (fi.Count != 0)
                {
                    space = fi[0] as Autodesk.Revit.DB.Mechanical.Space;
                }
            }
            catch
            {
            }
            return space;
        }

        /// <summary>
        /// Returns text for a name by first trying a public field of ElementInfoCS whose name
        /// GetPropertyName derives from parameterName, then the element's instance parameter, then
        /// its type parameter.
        /// </summary>
        public static String GetValueString(ElementInfoCS elementInfo, String parameterName, Dictionary<DisplayUnitType, int> parameterDisplayUnitType = null)
        {
            try
            {
                Element element = elementInfo.Element;
                var fieldName = GetPropertyName(parameterName);
                FieldInfo fi = typeof(ElementInfoCS).GetField(fieldName);
                if (fi != null)
                {
                    // A matching field wins over any parameter of the same name; a null field
                    // value throws at ToString and ends in the empty string from the catch.
                    string ss = fi.GetValue(elementInfo).ToString();
                    return ss;
                }
                Parameter par = element.get_Parameter(parameterName);
                if (par == null)
                {
                    // Falls back to the type element; the empty string is returned when there is
                    // no type or the type also lacks the parameter.
                    element = GetObjectTypeAsElement(elementInfo.Element);
                    if (element == null) return "";
                    par = element.get_Parameter(parameterName);
                    if (par == null) return "";
                }

                // Double values are converted from internal units with the parameter's
                // DisplayUnitType; other storage types are formatted by GetParameterValueString on
                // whichever element, instance or type, held the parameter.
                if (par.StorageType == StorageType.Double)
                {
                    var s = MyUnit.CovertFromAPI(par.DisplayUnitType, par.AsDouble());
                    return s.ToString();
                }
                return GetParameterValueString(element, parameterName);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetValueString(ElementInfoCS elementInfo, string parameterName, Dictionary<DisplayUnitType, int> parameterDisplayUnitType = null)  ", ex);
            }
            return "";
        }
    }
}
