using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>
    /// Класс предназначен для фильтрации элементов при выборе модельных линий
    /// </summary>
    public class SMModelCurvesFilter : SelectionFilter.ElementCategoryFilter
    {
        /// <summary>
        /// The sort configuration whose lines are already taken; while it is null the occupied-line
        /// check below is skipped and every allowed model line passes.
        /// </summary>
        private SMConfig _smConfig;

        public SMModelCurvesFilter(SMConfig smConfig, BuiltInCategory[] categories, bool instancesOnly)
            : base(categories, instancesOnly)
        {
            _smConfig = smConfig;
        }

        /// <summary>
        /// Метод реализует условие пропуска элемента.
        /// </summary>
        /// <param name="element">Элемент для проверки.</param>
        /// <returns>Булевское значение, определяющее пройдет ли элемент выбор или нет.</returns>
        public override bool AllowElement(Element element)
        {
            if ((element != null))
            {
                // Only model curves can pass; any other element is rejected before the category
                // check.
                if (!(element is ModelCurve))
                {
                    return false;
                }
                //Тип модельных линий
                    if ((element as ElementType) != null)
                {
                    return false;
                }
                // Проверка категорий
                if (element.Category != null)
                {
                    // The element passes only if its category id matches one of the allowed
                    // built-in categories; with no allowed categories nothing passes.
                    foreach (BuiltInCategory c in _allowedCategories)
                    {
                        if (c == (BuiltInCategory)element.Category.Id.IntegerValue)
                        {
                            // Проверяем, чтобы линия не была занята в конфигурации сортировки
                            if (!_checkIfElementIsInstance)
                            {
                                // A failed lookup in the sort configuration is swallowed and the
                                // line is still allowed.
                                try
                                {
                                    if (_smConfig != null)
                                    {
                                        SortCurvesData scd = _smConfig.GetPickSortCurvesDataItem(element);
                                        // A line already bound to a sort curve entry is rejected,
                                        // so one line cannot be picked twice for the
                                        // configuration.
                                        if (scd != null)
                                        {
                                            return false;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                return true;
                            }
                            // Проверка экземпляра семейства
                            if (_checkIfElementIsInstance && element is FamilyInstance)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            // Null elements, elements without a category and unmatched categories all end here.
            return false;
        }

    }

}
