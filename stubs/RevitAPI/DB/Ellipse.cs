// Stand-in for the CAD host's API type Ellipse.
namespace Autodesk.Revit.DB
{
    /// <summary>An elliptical curve; none is made here.</summary>
    public abstract class Ellipse : Curve
    {
        public override bool IsCyclic => true;
    }
}
