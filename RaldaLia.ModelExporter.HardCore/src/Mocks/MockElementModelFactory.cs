/*
 * Turns element ids into fake element models, one MockElementModel per input id in input order.
 * Numeric ids become their decimal text. The string-array async overloads build the list on the
 * calling thread with RunSynchronously, so the task they return is already completed. The
 * long-array overload runs the conversion on the thread pool through Task.Run.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Mocks
{
    public class MockElementModelFactory : IElementModelFactory
    {
        private IElementModel _element = null;
        public MockElementModelFactory() 
        {
            _element =  new HardCore.Models.MissingElementModel();
        }
        public IElementModel[] GetItems(IEnumerable<string> elementGuids)
        {
            return elementGuids.Select(x => new MockElementModel(x)).ToArray();
        }

        public Task<List<IElementModel>> GetElementModelsAsync(string[] elementGuids)
        {
            // RunSynchronously runs the cold task inline. An exception from the list build, such
            // as a null array, is stored in the returned task and not thrown here.
            var res = new Task<List<IElementModel>>(() => GetItems(elementGuids).ToList());
            res.RunSynchronously();
            return res;
        }

        public Task<List<IElementModel>> GetElementModelsAsync(string[] elementGuids, System.Windows.Window parent)
        {
            var res = new Task<List<IElementModel>>(() => GetItems(elementGuids).ToList());
            res.RunSynchronously();
            return res;
        }

        public Task<List<IElementModel>> GetElementModelsAsync(long[] elementIds)
        {
            return Task.Run(() => { return GetItems(elementIds); }); 
        }

        public List<IElementModel> GetItems(string[] elementGuids)
        {
            return elementGuids.Select(x => new MockElementModel(x.ToString())).Cast<IElementModel>().ToList();
        }

        public List<IElementModel> GetItems(long[] elementIds)
        {
            // For example, ids 5 and 12 give elements whose Guid values are "5" and "12".
            return elementIds.Select(x => new MockElementModel(x.ToString())).Cast<IElementModel>().ToList();
        }
    }

}
