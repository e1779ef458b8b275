/*
 * Lists sheets and fetches the PDF of one sheet, given by GUID, as a string, both asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface ISheetProvider
    {
        Task<IEnumerable<SheetModel>> GetAllSheetsAsync();
        Task<string> GetSheetPdfAsync(string sheetGuid);
    }

    
}
