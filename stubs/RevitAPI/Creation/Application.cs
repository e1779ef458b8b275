// Stand-in for the CAD host's API type Creation.Application (the application's factory of geometry and sets).
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();
        /// <summary>Older API: new geometry, sets and bindings.</summary>
        public CurveArray NewCurveArray() => new CurveArray();
        public Options NewGeometryOptions() => new Options();
        public Line NewLineBound(XYZ start, XYZ end) => Line.CreateBound(start, end);
        /// <summary>
        /// For an unbound line, this stub turns the second point into the direction end minus
        /// start; the host's API instead takes that argument as the direction itself.
        /// </summary>
        public Line NewLine(XYZ start, XYZ end, bool bound) => bound ? Line.CreateBound(start, end) : Line.CreateUnbound(start, end - start);
        public Line NewLineUnbound(XYZ origin, XYZ direction) => Line.CreateUnbound(origin, direction);
        public Plane NewPlane(XYZ xVec, XYZ yVec, XYZ origin) => Plane.CreateByOriginAndBasis(origin, xVec, yVec);
        public Plane NewPlane(XYZ normal, XYZ origin) => Plane.CreateByNormalAndOrigin(normal, origin);
        public HermiteSpline NewHermiteSpline(IList<XYZ> controlPoints, bool periodic) => new HermiteSpline(controlPoints, periodic);
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);
    }
}
