using System.Collections.Generic;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Interfaces
{
    /// <summary>
    /// Builds the import of the elements with the values of their mapped parameters.
    /// </summary>
    public interface ICqrsImportMapper
    {
        ImportDto MapToDtoWithParams(string projectId, IEnumerable<string> elementGuids, IEnumerable<MappingModel> mappings);
    }
}
