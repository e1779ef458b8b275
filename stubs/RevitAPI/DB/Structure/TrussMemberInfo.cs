// Stand-in for the CAD host's API type TrussMemberInfo.
namespace Autodesk.Revit.DB.Structure
{
    public class TrussMemberInfo
    {
        public TrussMemberType memberTypeKey;
    }
}
