using System.Collections.Generic;
using System.Data;
using Tallenex.Revit.LE.Extentions.Common.Controls;

namespace Tallenex.Revit.LE.Extentions.Common.Interfaces
{
    /// <summary>
    /// A controller that adjusts the browser's table (and its parameters) before it is shown.
    /// </summary>
    public interface IBidBrowserDataProceeder
    {
        void PrepareBidBrowserData(DataTable dataTable, ref Dictionary<string, ParameterInfo> allParameters);
    }
}
