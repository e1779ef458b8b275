/*
 * Measures floor and ceiling thickness by adding up the widths of their compound-structure layers.
 * It also gets the top or bottom planar faces of host objects. GetPlanarFaces asks
 * GetFaceReferences for the face references on the requested side, then turns each reference into
 * geometry and keeps only the PlanarFace results. Both face methods swallow exceptions and return
 * null, so callers can tell a failure (null) from a side with no planar faces (an empty list).
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public static class FloorUtilities
    {
        public enum LayerType
        {
            Top,
            Bottom
        }

        /// <summary>
        /// Passes the element's FloorType to the overload below; a null floor throws here, because
        /// FloorType is read before any null check.
        /// </summary>
        public static double GetFloorThickness(Floor floor)
        {
            return GetFloorThickness(floor.FloorType);
        }

        /// <summary>
        /// Sums Width over every layer, in Revit's internal length unit (feet); for example, layers
        /// of 0.1 and 0.5 give 0.6. A null type, or a structure with no layers, returns 0.
        /// </summary>
        public static double GetFloorThickness(FloorType floor)
        {
            var Thickness = 0.0;

            if (floor != null)
            {
                var Cs = CompoundStructureLayerUtilities.GetCompoundStructureLayers(floor);
                foreach (CompoundStructureLayer Layer in Cs)
                {
                    Thickness = Thickness + Layer.Width;
                }
            }
            return Thickness;
        }

        /// <summary>
        /// Only elements in the Ceilings category are measured. Any other element, a missing type,
        /// or a type without a compound structure returns 0.
        /// </summary>
        public static double GetCeilingThickness(Element element)
        {
            double Thickness = 0;
            if (element != null && element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings)
            {
                if (element != null)
                {
                    ElementId typeId = element.GetTypeId();
                    if (typeId != null)
                    {
                        ElementType CeilingType = ElementInfoCS.GetElement(element.Document, typeId) as ElementType;
                        if (CeilingType != null)
                        {
                            HostObjAttributes HostElement = CeilingType as HostObjAttributes;
                            if (HostElement != null && HostElement.GetCompoundStructure() !=null && HostElement.GetCompoundStructure().GetLayers()!=null)
                            {
                                foreach (CompoundStructureLayer Layer in HostElement.GetCompoundStructure().GetLayers())
                                {
                                    if (Layer != null)
                                        Thickness += Layer.Width;
                                }

                            }
                        }
                    }
                }
            }
            return Thickness;
        }

        /// <summary>
        /// Returns null when the reference lookup fails or throws. Faces that are not planar, such
        /// as curved ones, are skipped without error.
        /// </summary>
        public static List<PlanarFace> GetPlanarFaces(HostObject ho, LayerType layerType)
        {
            List<PlanarFace> planarFaces = null;
            try
            {
                IList<Reference> refs = GetFaceReferences(ho, layerType);
                if (refs != null)
                {
                    planarFaces = new List<PlanarFace>();
                    foreach (Reference refer in refs)
                    {
                        GeometryObject obj = ho.GetGeometryObjectFromReference(refer);
                        if (obj is PlanarFace)
                        {
                            planarFaces.Add(obj as PlanarFace);
                        }
                    }
                }
            }
            catch
            {
                // An exception part-way through throws away the faces already collected, so
                // callers never get a partial list.
                planarFaces = null;
            }
            return planarFaces;
        }

        /// <summary>
        /// Any exception from HostObjectUtils, for example on an unsupported host, is ignored and
        /// leaves null. A layerType outside the two enum cases also yields null.
        /// </summary>
        public static IList<Reference> GetFaceReferences(HostObject ho, LayerType layerType)
        {
            IList<Reference> refs = null;
            try
            {
                switch (layerType)
                {
                    case LayerType.Top:
                        refs = HostObjectUtils.GetTopFaces(ho);
                        break;

                    case LayerType.Bottom:
                        refs = HostObjectUtils.GetBottomFaces(ho);
                        break;
                }
            }
            catch
            {
                //Do Nothing
            }
            return refs;
        }
    }
}
