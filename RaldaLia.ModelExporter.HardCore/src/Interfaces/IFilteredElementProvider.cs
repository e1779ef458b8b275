/*
 * Declares the lookups that return element models: the whole model, elements of given categories
 * in blocking or awaitable form, and elements passing a generic filter.
 */
using Tallenex.BimNavigator.Models;
using RaldaLia.ModelExporter.HardCore.PluginCommands;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public interface IFilteredElementProvider
    {
        IElementModel[] GetAllModelElements();
        IElementModel[] GetElementsFromCategories(IEnumerable<CategoryModel> categoryModels);
        Task<IElementModel[]> GetElementsFromCategoriesAsync(IEnumerable<CategoryModel> categoryModels);
        /// <summary>
        /// Unlike the other category lookups, this one yields GUID strings rather than element
        /// models.
        /// </summary>
        Task<string[]> GetElementGuidsFromCategories(IEnumerable<CategoryModel> categoryModels);
        IElementModel[] GetFilteredElements(IGenericElementFilter<IElementModel> filter);
    }
}
