/*
 * Static helpers on ElementInfoCS that read Revit element data and relations (unique id,
 * parameters of one type, host, phase, group, rebar host and shape, pipe type material, copings)
 * and convert between Revit collections and plain lists. Most of them wrap the API call in
 * try/catch and give back an empty string or null on failure, so callers check the result instead
 * of catching exceptions. Lookups by id resolve through GetElement with the element's own Document
 * and then cast with `as`, so a wrong element kind also yields null. Several collection helpers
 * create their result lazily, so empty input gives null rather than an empty collection.
 */
namespace Tallenex.Revit.LE.Extentions.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Mechanical;
    using Tallenex.Revit.LE.Extentions.Utilities;

    public partial class ElementInfoCS : IEquatable<ElementInfoCS>, ICloneable
    {
        /// <summary>
        /// Values are distinct powers of two so groups combine with bitwise OR and are tested with
        /// AND, e.g. Common | Host = 1 | 8 = 9, and 9 &amp; Mechanical = 0; None = 0 means no group
        /// selected.
        /// </summary>
        [Flags]
        public enum ElementFieldGroups
        {
            None = 0,
            Common = 1,
            Architectural = 2,
            Mechanical = 4,
            Host = 8,
            Cost = 16,
            Assembly = 32
        }

        private enum RevitProduct
        {
            Architecture, Structure, MEP
        }

        /// <summary>
        /// UniqueId элемента *.
        /// </summary>
        public static string GetUniqueId(Element element)
        {
            // Any exception while reading UniqueId, including one from a null element, is logged
            // and becomes an empty string, so an empty result cannot be told apart from a failure.
            try
            {
                return element.UniqueId;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" GetUniqueId(Element element)  ", exc);
            };

            return "";
        }

        /// <summary>
        /// Возвращает параметры объекта по их типу *.
        /// </summary>
        public static List<Parameter> GetElementParameters(Element element, ParameterType parameterType)
        {
            try
            {
                var parameters = new List<Parameter>();

                // Only parameters whose definition type equals the requested type are kept; an
                // element with none gives an empty list, while an exception gives null.
                foreach (Parameter parameter in element.Parameters)
                {
                    if (parameter.Definition.ParameterType == parameterType)
                    {
                        parameters.Add(parameter);
                    }
                }

                return parameters;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine("  GetElementParameters(Element element, ParameterType parameterType)  ", exc);
            };

            return null;
        }


        public static Element CheckElementDestruction(Element element)
        {
            try
            {
                // The UniqueId read is only a probe: if it throws, the element is treated as
                // unusable and null is returned; otherwise the same instance is returned
                // unchanged.
                var uniqueId = element.UniqueId;
                return element;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" CheckElementDestruction(Element element)  ", exc);
            };

            return null;
        }


        /// <summary>
        /// Получить хост *.
        /// </summary>
        public static Element GetHost(FamilyInstance familyInstance)
        {
            try
            {
                // A null argument or any exception is logged and gives null, the same result as an
                // instance without a host.
                return familyInstance.Host;
            }
            catch (Exception exc)
            {
                DebugUtilities.WriteLine(" GetHost(FamilyInstance familyInstance)  ", exc);
            };

            return null;
        }

        /// <summary>
        /// Список идентификаторов из ElementSet *.
        /// </summary>
        public static List<ElementId> GetElementIds(ElementSet elementSet)
        {
            // The list is created only when the first valid id is found, so a null set, an empty
            // set, a set of null elements or an exception all give null, never an empty list.
            List<ElementId> elementIds = null;

            try
            {
                if (elementSet != null && elementSet.Size > 0)
                {
                    foreach (Element e in elementSet)
                    {
                        if (e != null && e.Id != null)
                        {
                            if (elementIds == null)
                            {
                                elementIds = new List<ElementId>();
                            }

                            elementIds.Add(e.Id);
                        }
                    }
                }
            }
            catch { }

            return elementIds;
        }

        /// <summary>
        /// Преобразовать List<Element> в ElementSet *.
        /// </summary>
        public static ElementSet ConvertToElementSet(List<Element> elements)
        {
            try
            {
                // Null entries are skipped; a null input list throws inside the try, and null is
                // returned instead of a set.
                var elementSet = new ElementSet();

                foreach (var element in elements)
                {
                    if (element != null)
                    {
                        elementSet.Insert(element);
                    }
                }

                return elementSet;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Преобразовать CurveArray в List<Curve> *.
        /// </summary>
        public static List<Curve> ConvertToList(CurveArray curveArray)
        {
            List<Curve> curves = null;

            try
            {
                // Unlike GetElementIds, the list is created before the loop, so a non-empty array
                // holding only null curves gives an empty list, while a null or empty array gives
                // null.
                if (curveArray != null && curveArray.Size > 0)
                {
                    curves = new List<Curve>();

                    foreach (Curve curve in curveArray)
                    {
                        if (curve != null)
                        {
                            curves.Add(curve);
                        }
                    }
                }
            }
            catch { }

            return curves;
        }

        /// <summary>
        /// Получить фазу элемента *.
        /// </summary>
        public static Phase GetPhase(Element element)
        {
            Phase phase = null;

            try
            {
                // The created-phase id is resolved in the element's own document; if it resolves
                // to something other than a Phase, the cast yields null.
                if (element != null && element.CreatedPhaseId != null)
                {
                    phase = GetElement(element.Document, element.CreatedPhaseId) as Phase;
                }
            }
            catch { }

            return phase;
        }

        /// <summary>
        /// Получить фазу семейства элемента *.
        /// </summary>
        public static Phase GetPhase(FamilyInstance familyInstance)
        {
            Phase phase = null;

            try
            {
                // Same lookup as the Element overload; this one is picked at compile time when the
                // argument is typed as FamilyInstance.
                if (familyInstance != null && familyInstance.CreatedPhaseId != null)
                {
                    phase = GetElement(familyInstance.Document, familyInstance.CreatedPhaseId) as Phase;
                }
            }
            catch { }

            return phase;
        }

        /// <summary>
        /// Получить хост арматуры *.
        /// </summary>
        public static Element GetHost(Autodesk.Revit.DB.Structure.Rebar rebar)
        {
            Element element = null;

            try
            {
                if (rebar != null && rebar.Document != null)
                {
                    // The host is read as an id from the rebar and then resolved in the rebar's
                    // document, so a missing or unresolvable host gives null.
                    var hostId = rebar.GetHostId();

                    if (hostId != null)
                    {
                        element = GetElement(rebar.Document, hostId);
                    }
                }
            }
            catch { }

            return element;
        }

        /// <summary>
        /// Получить форму арматуры *.
        /// </summary>
        public static Autodesk.Revit.DB.Structure.RebarShape GetRebarShape(Autodesk.Revit.DB.Structure.Rebar rebar)
        {
            Autodesk.Revit.DB.Structure.RebarShape rebarShape = null;

            try
            {
                // The shape id is resolved and cast; any other element kind or an exception gives
                // null.
                if (rebar != null && rebar.RebarShapeId != null)
                {
                    rebarShape = GetElement(rebar.Document, rebar.RebarShapeId) as Autodesk.Revit.DB.Structure.RebarShape;
                }
            }
            catch { }

            return rebarShape;
        }

        /// <summary>
        /// Получить группу *.
        /// </summary>
        public static Group GetGroup(Element element)
        {
            Group group = null;

            try
            {
                // Null is returned when the element, its document or its group id is null, when
                // the id does not resolve to a Group, or on any exception.
                if (element != null && element.Document != null && element.GroupId != null)
                {
                    group = GetElement(element.Document, element.GroupId) as Group;
                }
            }
            catch { }

            return group;
        }

        /// <summary>
        /// Получить материал типоразмера трубы *.
        /// </summary>
        public static Autodesk.Revit.DB.Material GetPipeTypeMaterial(Autodesk.Revit.DB.Plumbing.PipeType pipeType)
        {
            Autodesk.Revit.DB.Material material = null;

            try
            {
                if (pipeType != null)
                {
                    // The material is read as an ElementId from a built-in parameter given by its
                    // raw numeric value, then resolved in the pipe type's document and cast to
                    // Material.
                    var materialId = GetParameterValueAsElementId(pipeType, (BuiltInParameter)(-1140202));

                    if (materialId != null)
                    {
                        material = GetElement(pipeType.Document, materialId) as Autodesk.Revit.DB.Material;
                    }
                }
            }
            catch { }

            return material;
        }


        /// <summary>
        /// Получить заделку *.
        /// </summary>
        public static ElementSet GetCopings(FamilyInstance familyInstance)
        {
            ElementSet copings = null;

            try
            {
                if (familyInstance != null)
                {
                    // Ids that are null or do not resolve are skipped, and the set is created only
                    // on the first found coping, so an instance without copings gives null.
                    ICollection<ElementId> copingIds = familyInstance.GetCopingIds();

                    if (copingIds != null && copingIds.Count > 0)
                    {
                        foreach (var copingId in copingIds)
                        {
                            if (copingId != null)
                            {
                                var coping = GetElement(familyInstance.Document, copingId);

                                if (coping != null)
                                {
                                    if (copings == null)
                                    {
                                        copings = new ElementSet();
                                    }

                                    copings.Insert(coping);
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            return copings;
        }

        /// <summary>
        /// Сравнить два объекта Element *.
        /// </summary>
        public static bool Compare(Element oElement1, Element oElement2)
        {
            // Exactly one null argument gives false; both null gives true; two non-null elements
            // are equal only when their UniqueId strings match, so two instances for the same
            // element compare equal.
            if ((oElement1 == null) ^ (oElement2 == null)) return false;
            if ((oElement1 != null) && (oElement2 != null) && (oElement1.UniqueId != oElement2.UniqueId)) return false;

            return true;
        }

        /// <summary>
        /// Слить два ElementArray в один *.
        /// </summary>
        public static ElementArray MergeElementArrays(ElementArray oElementArray1, ElementArray oElementArray2)
        {
            // Elements of the first array come before those of the second, in order and with
            // duplicates kept; nothing is caught here, so a null array throws.
            var oElementArray = new ElementArray();

            foreach (Element el in oElementArray1)
            {
                oElementArray.Append(el);
            }
            foreach (Element el in oElementArray2)
            {
                oElementArray.Append(el);
            }

            return oElementArray;
        }

        /// <summary>
        /// Слить три ElementArray в один *.
        /// </summary>
        public static ElementArray MergeElementArrays(ElementArray oElementArray1, ElementArray oElementArray2, ElementArray oElementArray3)
        {
            // Merges right to left through the two-array overload, so the order stays 1, 2, 3 and
            // an intermediate array is built on the way.
            return MergeElementArrays(oElementArray1, MergeElementArrays(oElementArray2, oElementArray3));
        }

        /// <summary>
        /// Слить четыре ElementArray в один *.
        /// </summary>
        public static ElementArray MergeElementArrays(ElementArray oElementArray1, ElementArray oElementArray2, ElementArray oElementArray3, ElementArray oElementArray4)
        {
            // Nested the same way, giving order 1, 2, 3, 4 with two intermediate arrays.
            return MergeElementArrays(oElementArray1, MergeElementArrays(oElementArray2, MergeElementArrays(oElementArray3, oElementArray4)));
        }

    }
}
