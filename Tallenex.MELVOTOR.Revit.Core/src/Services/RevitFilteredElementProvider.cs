/*
 * Collects the non-type elements of a Revit document by built-in category and returns them either
 * as element models from the injected factory or as unique-id strings. GetBaseFilter is the shared
 * filter step, and it falls back to the categories given at construction when none are passed. The
 * Task-returning methods hand the same collection work to the injected executor. RevitMenuBuilder
 * adds push buttons to the ribbon, creating the tab and panel on first use and reusing them on
 * later calls.
 */
using Autodesk.Revit.DB;
using Tallenex.BimNavigator.Models;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using Tallenex.MELVOTOR.Revit.Core.ParamHeaders;
using Tallenex.MELVOTOR.ElementUtils;
using System.Collections;
using Tallenex.MELVOTOR.CollectionExtensions;
using RaldaLia.ModelExporter.HardCore.Constants;
using Autodesk.Revit.UI;
using System.Windows.Media;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{

    public class RevitFilteredElementProvider : IFilteredElementProvider
    {
        private Document doc;
        private IAsyncExecutor exe;
        private IElementModelFactory factory;
        private BuiltInCategory[] predefinedCategories;

        public RevitFilteredElementProvider(Document doc, IAsyncExecutor exe, IElementModelFactory factory, BuiltInCategory[] predefinedCategories)
        {
            this.predefinedCategories = predefinedCategories;
            this.exe = exe;
            this.doc = doc;
            this.factory = factory;
        }

        private ElementFilter GetBaseFilter(BuiltInCategory[]? categories = null)
        {
            // A null argument means the categories fixed at construction are used.
            categories ??= predefinedCategories;

            var exampleCategoryFilter = new ElementMulticategoryFilter(categories);
            // The inverted element-type filter drops type definitions, so only instances in the
            // chosen categories pass.
            return new LogicalAndFilter(
                new ElementIsElementTypeFilter(true),
                exampleCategoryFilter);

        }
        public IElementModel[] GetAllModelElements()
        {
            var fec = new FilteredElementCollector(doc);

            var elementFilter = GetBaseFilter();
            
            // Element ids are converted with IntOrLong before the factory resolves them, so the
            // factory works on numbers rather than ElementId objects.
            var ids = fec.WherePasses(elementFilter).ToElementIds()
                .Select(x => x.IntOrLong())
                .ToArray();
            return factory.GetItems(ids).ToArray();
        }

        public Task<string[]> GetElementGuidsFromCategories(IEnumerable<CategoryModel> categoryModels)
            => exe.Run(() =>
        {
            var fec = new FilteredElementCollector(doc);

            // Unlike GetElementsFromCategories, only checked categories count here.
            var categories = categoryModels
            .Where(x => x.IsChecked)
            .Select(x => (BuiltInCategory)x.InternalId)
            .ToArray();
            // With nothing checked, the method returns at once and no filter is built.
            if (categories.Length == 0)
                return Array.Empty<string>();

            var elementFilter = GetBaseFilter(categories);
            // The result holds unique-id strings rather than models, for callers that need stable
            // string keys.
            return fec.WherePasses(elementFilter)
            .ToElements()
            .Select(x => x.UniqueId)
            .ToArray();
        });
        public IElementModel[] GetFilteredElements(IGenericElementFilter<IElementModel> filter)
        {
            throw new NotImplementedException();
        }

        public Task<IElementModel[]> GetElementsFromCategoriesAsync(IEnumerable<CategoryModel> categoryModels)
        {
            return exe.Run(() =>
            {              
                // The synchronous method runs inside the executor, so the caller receives a Task.
                return GetElementsFromCategories(categoryModels);
            });
        }

        public IElementModel[] GetElementsFromCategories(IEnumerable<CategoryModel> categoryModels)
        {
            var fec = new FilteredElementCollector(doc);

            // Every category passed is used whether or not it is checked.
            var categories = categoryModels.Select(x => (BuiltInCategory)x.InternalId).ToArray();
            var elementFilter = GetBaseFilter(categories);

            var ids = fec.WherePasses(elementFilter).ToElementIds()
                .Select(x => x.IntOrLong()).ToArray();
            return factory.GetItems(ids).ToArray();
        }
    }


    public class RevitMenuBuilder
    {
        private UIControlledApplication application;

        public RevitMenuBuilder(UIControlledApplication application)
        {
            this.application = application;
        }

        public void AddButton(string tabName,
            string PanelName,
            string buttonName,
            Type externalcommand, object? image = null)
        {
            // Any exception is caught, so a repeat call whose tab already exists carries on and
            // reuses that tab.
            try { application.CreateRibbonTab(tabName); } catch (Exception) { };
            // The panel is looked up by name so that buttons added under the same tab and panel
            // name share one panel.
            var panel = application.GetRibbonPanels(tabName).FirstOrDefault(x => x.Name == PanelName);
            if (panel is null)
            {
                panel = application.CreateRibbonPanel(tabName, PanelName);
            }

            // The button's internal name and its visible text are both buttonName. Revit loads the
            // command from the type's assembly path and full type name, so the type must come from
            // an assembly file on disk.
            var button = new PushButtonData(buttonName,
                        buttonName,
                        externalcommand.Assembly.Location,
                        externalcommand.FullName);

            // The same image is used for the small and large icon. It is typed object, not the
            // host's WPF ImageSource, so that the builder also runs on Mono, which has no WPF.
            button.Image = image;
            button.LargeImage = image;
            panel!.AddItem(button);
           
        }
    }

}
