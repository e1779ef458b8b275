using System.Collections.Generic;
using System.Threading.Tasks;

namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// Lists the categories offered for filtering and the element GUIDs of chosen categories.
    /// </summary>
    public interface IFilteredCategoryProvider
    {
        CategoryModel[] GetFilterCategories();
        string[] GetElementGuidsFromCategories(IEnumerable<CategoryModel> categoryModels);
        Task<string[]> GetElementGuidsFromCategoriesAsync(IEnumerable<CategoryModel> categoryModels);
    }
}
