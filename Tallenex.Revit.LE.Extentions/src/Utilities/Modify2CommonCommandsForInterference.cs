using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// The grid commands of a clash check's browser: the common ones.
    /// </summary>
    public class Modify2CommonCommandsForInterference : Modify2CommonCommandsCntroller
    {
    }
}
