/*
 * Builds parameter headers for element GUIDs or for categories, in blocking and awaitable forms,
 * and exposes a dictionary of headers keyed by string.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface IParameterExtractor
    {
        Dictionary<string, IParamHeader> AllParamHeaders { get; }

        Task<IParamHeader[]> AsyncParameterHeaders(string[] guids);

        IParamHeader[] ParameterHeaders(string[] guids);
        Task<IParamHeader[]> GetHeadersByCategory(CategoryModel[] categories);
        /// <summary>
        /// This overload also takes a list of ParamLocation values alongside the GUIDs.
        /// </summary>
        IEnumerable<IParamHeader> ParameterHeaders(string[] guids, List<ParamLocation> parameLocations);
    }
}
