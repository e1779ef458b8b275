// Stand-in for the CAD host's API type Creation.Document (the document's factory of elements).
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        /// <summary>A structural or plain instance of the type at the point, on the level.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, DB.Structure.StructuralType structuralType)
        {
            FamilyInstance instance = NewFamilyInstance(location, symbol, (View)null);
            instance.LevelId = level?.Id ?? ElementId.InvalidElementId;
            instance.StructuralType = structuralType;
            return instance;
        }

        /// <summary>A structural or plain instance of the type along the curve, on the level.</summary>
        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, DB.Structure.StructuralType structuralType)
        {
            FamilyInstance instance = NewFamilyInstance(curve.GetEndPoint(0), symbol, level, structuralType);
            instance.Location = new LocationCurve(curve);
            return instance;
        }

        private readonly DB.Document document;

        internal Document(DB.Document document) { this.document = document; }

        /// <summary>An instance of the type at the point (an annotation for an annotation type).</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, View specView)
        {
            FamilyInstance instance = symbol is AnnotationSymbolType ? new AnnotationSymbol(document, symbol.Name)
                : new FamilyInstance(document, symbol.Name, (BuiltInCategory)symbol.Category.Id.IntegerValue);
            instance.ChangeTypeId(symbol.Id);
            instance.Location = new LocationPoint(location);
            return instance;
        }

        /// <summary>An instance of the type at the point, hosted by the element, on the level.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, DB.Structure.StructuralType structuralType)
        {
            FamilyInstance instance = NewFamilyInstance(location, symbol, level, structuralType);
            instance.Host = host;
            return instance;
        }

        /// <summary>An instance of the type at the point of the face, hosted by the face's element
        /// (its reference direction is not kept here).</summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            FamilyInstance instance = NewFamilyInstance(location, symbol, (View)null);
            instance.Host = face.Reference == null ? null : document.GetElement(face.Reference.ElementId);
            return instance;
        }

        /// <summary>An instance of the type at the point, hosted by the element.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, DB.Structure.StructuralType structuralType)
        {
            FamilyInstance instance = NewFamilyInstance(location, symbol, structuralType);
            instance.Host = host;
            return instance;
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, DB.Structure.StructuralType structuralType)
        {
            FamilyInstance instance = NewFamilyInstance(location, symbol, (View)null);
            instance.StructuralType = structuralType;
            return instance;
        }

        /// <summary>A reference plane through the two ends, cut along the vector.</summary>
        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView)
            => new ReferencePlane(document, "Reference Plane", Plane.CreateByOriginAndBasis(bubbleEnd, freeEnd - bubbleEnd, cutVec));

        /// <summary>Older API: a pipe or duct of the type between the points, on no level.</summary>
        public DB.Plumbing.Pipe NewPipe(XYZ startPoint, XYZ endPoint, DB.Plumbing.PipeType pipeType)
            => DB.Plumbing.Pipe.Create(document, ElementId.InvalidElementId, pipeType.Id, ElementId.InvalidElementId, startPoint, endPoint);
        public DB.Mechanical.Duct NewDuct(XYZ startPoint, XYZ endPoint, DB.Mechanical.DuctType ductType)
            => DB.Mechanical.Duct.Create(document, ElementId.InvalidElementId, ductType.Id, ElementId.InvalidElementId, startPoint, endPoint);

        /// <summary>Fittings join connectors, which elements here do not have: none is made.</summary>
        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2) => null;
        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3) => null;
        public FamilyInstance NewCrossFitting(Connector connector1, Connector connector2, Connector connector3, Connector connector4) => null;
        public FamilyInstance NewTransitionFitting(Connector connector1, Connector connector2) => null;
        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2) => null;
        public FamilyInstance NewTakeoffFitting(Connector connector, MEPCurve curve) => null;

        /// <summary>A dimension in the view along the line between the references (of the type given).</summary>
        public Dimension NewDimension(View view, Line line, ReferenceArray references)
        {
            if (references.Size < 2)
                throw new Exceptions.ArgumentException("A dimension needs two references.");
            return new Dimension(document, "Dimension", references) { Curve = line, OwnerViewId = view.Id };
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            Dimension dimension = NewDimension(view, line, references);
            dimension.DimensionType = dimensionType;
            return dimension;
        }

        /// <summary>A floor of the type over the outline on the level: its top at the level, as thick
        /// as the type's layers; its height above the level and structural flag are parameters.</summary>
        public Floor NewFloor(CurveArray profile, FloorType floorType, Level level, bool structural)
        {
            Floor floor = new Floor(document, floorType.Name) { LevelId = level?.Id ?? ElementId.InvalidElementId };
            floor.ChangeTypeId(floorType.Id);
            double thickness = floorType.GetCompoundStructure() == null ? 0 : System.Linq.Enumerable.Sum(floorType.GetCompoundStructure().GetLayers(), l => l.Width);
            double top = level?.Elevation ?? 0;
            List<XYZ> points = new List<XYZ>();
            foreach (Curve curve in profile)
                points.AddRange(curve.Tessellate());
            floor.SetBoundingBox(new BoundingBoxXYZ
            {
                Min = new XYZ(System.Linq.Enumerable.Min(points, p => p.X), System.Linq.Enumerable.Min(points, p => p.Y), top - thickness),
                Max = new XYZ(System.Linq.Enumerable.Max(points, p => p.X), System.Linq.Enumerable.Max(points, p => p.Y), top),
            });
            new Parameter(floor, "Thickness", thickness, SpecTypeId.Length, BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM, System.Guid.Empty, true);
            new Parameter(floor, "Height Offset From Level", 0.0, SpecTypeId.Length, BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, System.Guid.Empty, false);
            new Parameter(floor, "Structural", structural ? 1 : 0, null, BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, System.Guid.Empty, false);
            return floor;
        }

        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            List<Element> members = new List<Element>();
            foreach (ElementId id in elementIds)
                members.Add(document.GetElement(id));
            return new Group(document, "Group", members);
        }

        public SketchPlane NewSketchPlane(Plane plane) => new SketchPlane(document, plane);

        /// <summary>A roof of the type on the level over the footprint; each footprint curve
        /// becomes one of its model lines.</summary>
        public FootPrintRoof NewFootPrintRoof(CurveArray footPrint, Level level, RoofType roofType, out ModelCurveArray footPrintToModelCurveMapping)
        {
            footPrintToModelCurveMapping = new ModelCurveArray();
            foreach (Curve curve in footPrint)
                footPrintToModelCurveMapping.Append(NewModelCurve(curve, null));
            FootPrintRoof roof = new FootPrintRoof(document, "Roof", footPrintToModelCurveMapping) { LevelId = level.Id };
            roof.ChangeTypeId(roofType.Id);
            foreach (ModelCurve line in footPrintToModelCurveMapping)
                roof.dependents.Add(line.Id);
            return roof;
        }
        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane) => curve is Line line ? new ModelLine(document, line) : new ModelCurve(document, curve);
        public ModelCurve NewAreaBoundaryLine(SketchPlane sketchPlane, Curve geometryCurve, ViewPlan areaView) => new ModelCurve(document, geometryCurve);

        /// <summary>A line drawn in the view (only there).</summary>
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve) => new DetailCurve(document, geometryCurve) { OwnerViewId = view.Id };

        /// <summary>A text in the view at the origin, wrapping at the width; its horizontal
        /// alignment is the parameter TEXT_ALIGN_HORZ.</summary>
        public TextNote NewTextNote(View view, XYZ origin, XYZ baseVec, XYZ upVec, double lineWidth, TextAlignFlags textAlign, string text)
        {
            TextNote note = new TextNote(document, text, lineWidth) { OwnerViewId = view.Id, Location = new LocationPoint(origin) };
            new Parameter(note, "Horizontal Align", (int)textAlign, null, BuiltInParameter.TEXT_ALIGN_HORZ, Guid.Empty, false);
            return note;
        }

        /// <summary>A zone on the level, in the phase (empty, not the default zone).</summary>
        public DB.Mechanical.Zone NewZone(Level level, Phase phase) => new DB.Mechanical.Zone(document, "Zone") { LevelId = level.Id, Phase = phase };
    }
}
