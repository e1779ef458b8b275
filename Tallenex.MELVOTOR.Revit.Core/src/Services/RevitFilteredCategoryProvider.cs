/*
 * Finds the UniqueIds of element instances in chosen built-in categories of the document, and
 * builds category models for a fixed list of categories. GetFilterCategories looks each listed
 * category up in the document settings, fills its model with the guids from the single-category
 * query, and keeps only the categories that have elements. The async method runs the
 * multi-category query through the executor.
 */
using Autodesk.Revit.DB;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{
	public class RevitFilteredCategoryProvider : IFilteredCategoryProvider
	{
		Document doc;
        IAsyncExecutor exe;

		public RevitFilteredCategoryProvider(Document doc, IAsyncExecutor exe)
		{
            this.exe = exe;
			this.doc = doc;
		}

        public async Task<string[]> GetElementGuidsFromCategoriesAsync(IEnumerable<CategoryModel> categoryModels)
        {
            return await exe.Run(() =>
            {
                return GetElementGuidsFromCategories(categoryModels);
            });
        }

		public string[] GetElementGuidsFromCategories(IEnumerable<CategoryModel> categoryModels)
		{
			FilteredElementCollector coll = new FilteredElementCollector(doc);
			BuiltInCategory[] cats = categoryModels.Select(x => (BuiltInCategory)x.InternalId).ToArray();


			// Passing true inverts the filter, so element types are excluded and only instances
			// remain.
			ElementFilter elementTypeFilter = new ElementIsElementTypeFilter(true);
			ElementFilter categoriesFilter = new ElementMulticategoryFilter(cats);

			LogicalAndFilter filter = new LogicalAndFilter(elementTypeFilter, categoriesFilter);

			return coll.WherePasses(filter)
			    .ToElements()
			    .Select(x => x.UniqueId)
			    .ToArray();
		}

		public string[] GetElementGuidsFromCategories(CategoryModel categoryModel)
		{
			FilteredElementCollector coll = new FilteredElementCollector(doc);

			var bic = categoryModel.InternalId;

            ElementFilter elementTypeFilter = new ElementIsElementTypeFilter(true);
			ElementFilter categoriesFilter = new ElementCategoryFilter((BuiltInCategory)bic);

			LogicalAndFilter filter = new LogicalAndFilter(elementTypeFilter, categoriesFilter);

			return coll.WherePasses(filter)
				.ToElements()
				.Select(x => x.UniqueId)
				.ToArray();
		}

		public CategoryModel[] GetFilterCategories()
		{
			// Categories that come back null from this document's settings are dropped.
			var result = InfiniConstants.BimNavigatorHardCodedCategories.Select(x => doc.Settings.Categories[x])
				.Where(x => x is not null)
				.Select(x => {
                    // Enum.GetName gives null when the id matches no BuiltInCategory member.
                    CategoryModel m = new(x.Name, Enum.GetName(typeof(BuiltInCategory), x.Id.IntOrLong()), x.Id.IntOrLong());
                    // Runs one collector query per category.
                    m.ElementGuids = this.GetElementGuidsFromCategories(m);
                    return m;
				})
                .Where(x=>x.ElementCount > 0)
				.ToArray();

			return result;
		}

	}
}
