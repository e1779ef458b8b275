/*
 * Returns fixed placeholder results whatever filter or categories are passed. Each element query
 * gives an array of seven entries that reference one new MissingElementModel. The guid query gives
 * the strings "0" through "9". The async forms compute the same values on the thread pool with
 * Task.Run.
 */
using Tallenex.BimNavigator.Models;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Mocks
{
    public class MockFilteredElementProvider : IFilteredElementProvider
    {
        public IElementModel[] GetAllModelElements()
        {
            var elem = new MissingElementModel();
            // A fresh placeholder is made on each call, but within one array all seven slots are
            // the same object.
            return new IElementModel[] { elem, elem, elem, elem, elem, elem, elem };
        }

        public Task<string[]> GetElementGuidsFromCategories(IEnumerable<CategoryModel> categoryModels)
        {
            // Range(0, 10) yields 0 to 9, so ten ids "0" to "9" are returned.
            return Task.Run(() => Enumerable.Range(0, 10).Select(x => x.ToString()).ToArray());
        }

        public IElementModel[] GetElementsFromCategories(IEnumerable<CategoryModel> categoryModels)
        {
            var elem = new MissingElementModel();
            return new IElementModel[] { elem, elem, elem, elem, elem, elem, elem };
        }
        public Task<IElementModel[]> GetElementsFromCategoriesAsync(IEnumerable<CategoryModel> categoryModels)
        {
            return Task.Run(()=>
                {
                    var elem = new MissingElementModel();
                    return new IElementModel[] { elem, elem, elem, elem, elem, elem, elem };
                });
        }

        public IElementModel[] GetFilteredElements(IGenericElementFilter<IElementModel> filter)
        {
            var elem = new MissingElementModel();
            return new IElementModel[] { elem, elem, elem, elem, elem, elem, elem };
        }
    }

}
