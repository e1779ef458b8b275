// Stand-in for the CAD host's API type ArrayAnchorMember.
namespace Autodesk.Revit.DB
{
    public enum ArrayAnchorMember { Second = 0, Last = 1, First = 2 }
}
