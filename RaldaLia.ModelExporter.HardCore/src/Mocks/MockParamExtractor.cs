/*
 * Supplies canned parameter data that does not depend on the element ids or categories passed in.
 * One MissingParamHeader named "missing", made per extractor, backs every header query. Name
 * queries give "family-1" to "family-8". Name and DTO tasks run inline with RunSynchronously and
 * are complete when returned, while header tasks run on the thread pool.
 */
using RaldaLia.ModelExporter.HardCore.CloudAPI.Data;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Mocks
{
    public class MockParamExtractor : IParameterExtractor
    {
        private IParamHeader _header = null;
        public MockParamExtractor()
        {
            // The header's UniqueId is a new GUID, so keys differ between extractors but stay
            // fixed for this instance.
            _header = new MissingParamHeader("missing");
        }

        /// <summary>
        /// A new one-entry dictionary is built on each read, so changes to a returned dictionary do
        /// not reach later reads.
        /// </summary>
        public Dictionary<string, IParamHeader> AllParamHeaders
            => new Dictionary<string, IParamHeader>() { { _header.UniqueId, _header } };

        private string[] ParameterNames()
        {
            // Range(1, 8) gives 1 to 8, so the names run from family-1 to family-8.
            return Enumerable.Range(1, 8).Select(x => string.Format("family-{0}", x)).ToArray();
        }
        private List<ParameterDefinitionDto> ParameterDtos()
        {
            return Enumerable.Range(1, 8).Select(x => new ParameterDefinitionDto() { Name = string.Format("family-{0}", x) }).ToList();
        }

        public Task<List<ParameterDefinitionDto>> AsyncParameterDtos()
        {
            var res = new Task<List<ParameterDefinitionDto>>(ParameterDtos);
            res.RunSynchronously();
            return res;
        }

        public Task<string[]> AsyncParameterNames()
        {
            var res = new Task<string[]>(ParameterNames);
            res.RunSynchronously();
            return res;
        }

        public Task<string[]> AsyncParameterNames(string[] guids)
        {
            var res = new Task<string[]>(ParameterNames);
            res.RunSynchronously();
            return res;
        }

        public Task<IParamHeader[]> AsyncParameterHeaders(string[] guids)
        {
            return Task.Run(() => { return new[] { _header }; }); 
        }

        public IParamHeader[] ParameterHeaders(string[] guids)
        {
           return new[] { _header };
        }

        public Task<IParamHeader[]> GetHeadersByCategory(CategoryModel[] categories)
        {
           return Task.Run(()=> new[] { _header }); 
        }

        public IEnumerable<IParamHeader> ParameterHeaders(string[] guids, List<ParamLocation> parameLocations)
        {
            throw new NotImplementedException();
        }
    }

}
