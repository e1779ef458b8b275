/*
 * Equality comparer that treats elements as equal when their type ids match, comparing and hashing
 * the IntOrLong value of GetTypeId.
 */
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{
	public class RevitElementTypeCompater : IEqualityComparer<Element>
	{
		public bool Equals(Element? x, Element? y)
		{
			return x!.GetTypeId().IntOrLong() == y!.GetTypeId().IntOrLong();
		}

		public int GetHashCode(Element obj)
		{
			return obj.GetTypeId().IntOrLong().GetHashCode();
		}
	}
}
