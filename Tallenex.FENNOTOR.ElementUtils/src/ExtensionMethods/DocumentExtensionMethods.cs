/*
 * Enumerates a document's non-type elements that have a valid category, are not transient and pass
 * optional category and element predicates. It also derives the distinct set of those elements'
 * categories.
 */
using Tallenex.FENNOTOR.ElementUtils.Comparers;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using System.Linq;

namespace Tallenex.FENNOTOR.ElementUtils.ExtensionMethods
{
	public static class DocumentExtensionMethods
	{
		public static IEnumerable<Category> GetAllAvailableCategoriesByElements(this Document doc, Predicate<Category> categoryPredicate = null, Predicate<Element> elementsFilter = null)
		{
			// Categories are made distinct with the CategoryComparision comparer rather than by
			// reference equality.
			return doc.GetAllNotTypeValidCategoryElements(categoryPredicate, elementsFilter).Select(x => x.Category).Distinct(new CategoryComparision());
		}

		/// <summary>
		/// This is an iterator, so the collector runs only when the result is enumerated. A null
		/// document gives an empty sequence, and a null elementsFilter accepts every element.
		/// </summary>
		public static IEnumerable<Element> GetAllNotTypeValidCategoryElements(this Document doc, Predicate<Category> categoryPredicate = null, Predicate<Element> elementsFilter = null)
		{
			if (doc != null)
			{
				var collector = new FilteredElementCollector(doc);

				foreach (var item in collector.WhereElementIsNotElementType())
				{
					if (item != null && item.IsValidCategory(categoryPredicate) && !item.IsTransient)
					{
						if (elementsFilter?.Invoke(item) ?? true)
						{
							yield return item;
						}
					}
				}
			}
		}
	}
}
