using System.Collections.Generic;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// Builds row models for elements given by GUID or by id.
    /// </summary>
    public interface IElementModelFactory
    {
        List<IElementModel> GetItems(string[] elementGuids);
        List<IElementModel> GetItems(long[] elementIds);
        Task<List<IElementModel>> GetElementModelsAsync(string[] elementGuids);
        Task<List<IElementModel>> GetElementModelsAsync(long[] elementIds);
    }
}
