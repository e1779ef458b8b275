/*
 * Fakes a sheet source. Listing sheets returns an empty sequence, and a PDF request returns the
 * given sheet id itself. Both run on the thread pool.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Mocks
{
    public class MockSheetProvider : ISheetProvider
    {
        public Task<IEnumerable<SheetModel>> GetAllSheetsAsync()
        {
            return Task.Run(() => new List<SheetModel>().AsEnumerable());
        }

        public Task<string> GetSheetPdfAsync(string sheetGuid)
        {
            return Task.Run(() => sheetGuid);
        }
    }

}
