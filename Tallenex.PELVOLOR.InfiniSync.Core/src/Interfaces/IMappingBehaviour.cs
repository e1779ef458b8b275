using System.Collections.Generic;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Mappings;
using Tallenex.PELVOLOR.InfiniSync.Core.Models;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Interfaces
{
    /// <summary>
    /// Where the project's parameter mappings are kept.
    /// </summary>
    public interface IMappingBehaviour
    {
        ProjectMappingDto GetMap();

        void UpdateCategory(IEnumerable<MappingModel> map, ClassifierTableModel classSystem, ClassModel model);

        IEnumerable<ParameterMappingDto> GetCateoryMap(string ClassSystemId, string classCode);

        void InitNewFile();
    }
}
