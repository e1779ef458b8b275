// Stand-in for the CAD host's API type TextAlignFlags.
namespace Autodesk.Revit.DB
{
    public enum TextAlignFlags { TEF_ALIGN_LEFT = 1, TEF_ALIGN_RIGHT = 2, TEF_ALIGN_CENTER = 4 }
}
