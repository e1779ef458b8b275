// Stand-in for the CAD host's API type CurveElementType.
namespace Autodesk.Revit.DB
{
    public enum CurveElementType { Invalid = -1, ModelCurve = 0, DetailCurve = 1 }
}
