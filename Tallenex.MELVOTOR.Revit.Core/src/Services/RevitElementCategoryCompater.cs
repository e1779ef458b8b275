/*
 * Equality comparer that treats elements as equal when their category ids match, so elements
 * without a category all compare equal and hash to zero.
 */
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{
	public class RevitElementCategoryCompater : IEqualityComparer<Element>
	{
		public bool Equals(Element? x, Element? y)
		{
			return x!.Category?.Id.IntOrLong() == y!.Category?.Id.IntOrLong();
		}

		public int GetHashCode(Element obj)
		{
			return obj.Category?.Id.IntOrLong().GetHashCode() ?? 0;
		}
	}
}
