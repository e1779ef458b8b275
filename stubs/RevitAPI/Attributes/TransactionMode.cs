// Stand-in for the CAD host's API type TransactionMode.
namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1, ReadOnly = 2, Automatic = 0 }
}
