using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Tallenex.MELVOTOR.Geometry;

namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// Directions and faces of a floor, read from its largest top face.
    /// </summary>
    public static class FloorUtils
    {
        public static XYZ GetFloorNormal(Floor floor)
        {
            return RoofUtilities.GetBiggestFace(floor)?.FaceNormal;
        }

        public static XYZ GetFloorOrigin(Floor floor)
        {
            return RoofUtilities.GetBiggestFace(floor)?.Origin;
        }

        /// <summary>
        /// The top face's Y direction.
        /// </summary>
        public static XYZ GetFloorSpanDirection(Floor floor)
        {
            return RoofUtilities.GetBiggestFace(floor)?.YVector;
        }

        /// <summary>
        /// Across the span direction in the floor's plane, as for roofs.
        /// </summary>
        public static XYZ GetFloorStartToEndDirection(Floor floor)
        {
            return GetFloorSpanDirection(floor)?.CrossProduct(GetFloorNormal(floor));
        }

        /// <summary>
        /// The sum of the floor type's layer widths; 0 without layers.
        /// </summary>
        public static double GetFloorThickness(Floor floor)
        {
            return floor.FloorType?.GetCompoundStructure()?.GetLayers().Sum(l => l.Width) ?? 0.0;
        }

        /// <summary>
        /// Floors are laid out on their top face.
        /// </summary>
        public static FloorFace GetFloorFace(Floor floor)
        {
            return FloorFace.Top;
        }

        /// <summary>
        /// As for roofs: the shape editor is on and bottom faces may be used.
        /// </summary>
        public static bool IsFloorSlabShapeEdited(Floor floor)
        {
            return floor.GetSlabShapeEditor()?.IsEnabled == true && HostObjectUtilities.Is_BottomFaceAllowedInVectorCalculations;
        }

        public static Transform GetFloorTransformToWallPossiton(XYZ bottomToTopDir, XYZ leftToRightDir)
        {
            return RoofUtilities.GetTransformToWallPossiton(bottomToTopDir, leftToRightDir);
        }

        /// <summary>
        /// Resolves a picked reference to a floor (or toposolid) and the face of the layer that
        /// holds the picked point. The face is null when nothing matches; t holds the link
        /// transform for a floor in a link, else stays null.
        /// </summary>
        public static PlanarFace GetFaceAndFloorByReference(List<Document> allDocs, Reference r, LayerType layerType, out HostObject floor, out Transform t)
        {
            floor = null;
            t = null;
            Element e = CollectorUtils.GetElement(allDocs, r);
            if (e is RevitLinkInstance link && r.LinkedElementId != ElementId.InvalidElementId)
            {
                t = link.GetTransform();
                e = CollectorUtils.GetElement(allDocs, r.LinkedElementId);
            }
            if (e?.Category == null || e.Category.Id.IntOrLong() != (long)BuiltInCategory.OST_Floors && e.Category.Id.IntOrLong() != (long)BuiltInCategory.OST_Toposolid)
            {
                return null;
            }
            floor = e as HostObject;
            XYZ point = t == null ? r.GlobalPoint : t.Inverse.OfPoint(r.GlobalPoint);
            return HostObjectUtilities.GetPlanarFaces(floor, layerType)?.Find(f => point != null && f.IsPointOnFace(point, 0.0001));
        }
    }
}
