// Stand-in for the CAD host's API type IExtension.
namespace Autodesk.Revit.DB.Structure
{
    /// <summary>How a framing member extends at its ends.</summary>
    public interface IExtension
    {
        void set_Extended(int end, bool value);
        void set_IsMiterLocked(int end, bool value);
    }
}
