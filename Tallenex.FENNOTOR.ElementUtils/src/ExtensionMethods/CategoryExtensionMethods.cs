/*
 * Sorts a category into analytical, model or annotation by two tests: whether its id is in
 * CategoryUtils.analyticalCategoryIds, and whether it allows bound parameters. A non-analytical
 * category is exactly one of model or annotation.
 */
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using System.Linq;

namespace Tallenex.FENNOTOR.ElementUtils.ExtensionMethods
{
	public static class CategoryExtensionMethods
	{
		public static bool IsModelElementCategory(this Category c)
		{
			return CategoryUtils.analyticalCategoryIds.All(id => id != c.Id.IntOrLong()) && c.AllowsBoundParameters;
		}

		public static bool IsAnnotationCategory(this Category c)
		{
			return !CategoryUtils.analyticalCategoryIds.Any(id => id == c.Id.IntOrLong()) && !c.AllowsBoundParameters;
		}

		public static bool IsAnalyticalCategory(this Category c)
		{
			return CategoryUtils.analyticalCategoryIds.Any(id => id == c.Id.IntOrLong());
		}
	}
}
