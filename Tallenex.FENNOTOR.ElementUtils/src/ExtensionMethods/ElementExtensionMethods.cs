/*
 * Small element helpers that copy Revit element collections into lists and test an element's
 * category.
 */
namespace Tallenex.FENNOTOR.ElementUtils.ExtensionMethods
{
	public static class ElementExtensionMethods
	{
		public static ElementType GetTypeElement(this Element e)
		{
			return e.GetElementType();
		}

		/// <summary>
		/// Any exception during enumeration, including one from a null set, is swallowed, and the
		/// elements gathered so far are returned.
		/// </summary>
		public static List<Element> ConvertToList(this ElementSet elSet)
		{
			List<Element> output = new List<Element>();
			try
			{
				foreach (Element curElem in elSet)
				{
					output.Add(curElem);
				}
			}
			catch
			{
			}
			return output;
		}

		/// <summary>
		/// True only for an element whose category has a valid id and, when a predicate is given,
		/// that the predicate accepts. Any exception gives false.
		/// </summary>
		public static bool IsValidCategory(this Element e, Predicate<Category> predicate)
		{
			bool output = false;
			try
			{
				if (e?.Category != null)
				{
					if (e?.Category?.Id != ElementId.InvalidElementId)
					{
						output = true;
						if(predicate != null)
						{
							output = predicate(e.Category);
						}
					}
				}
			}
			catch
			{ 
			}
			return output;
		}

		public static List<Element> ConvertToList(this ElementArray elArray)
		{
			List<Element> output = new List<Element>();
			try
			{
				foreach (Element curElem in elArray)
				{
					output.Add(curElem);
				}
			}
			catch
			{
			}
			return output;
		}
	}
}
