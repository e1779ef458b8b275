using Tallenex.FENNOTOR.Geometry;

namespace Tallenex.FENNOTOR.ElementUtils.GeometryUtils
{
	public static class SolidExtensionUtils
	{
		/// <summary>
		/// Appends to solids, creating the list if it is null. The predicate decides which
		/// sub-components are descended into. It applies only at the first level, because the
		/// recursive calls do not pass it or opt on.
		/// </summary>
		public static void GetSolidsAndTransforms(Element element, ref List<Tuple<Transform, Solid>> solids, bool recursive, Options opt = null, System.Predicate<Element> recursivePredicate = null)
		{
			if (solids == null)
				solids = new List<Tuple<Transform, Solid>>();
			foreach (var item in element.GetSolidsAndTransforms(opt))
			{
				solids.Add(item);
			}

			if (recursive)
			{
				var fi = element as FamilyInstance;

				if (fi != null)
				{
					var subComponents = SubComponentsUtils.GetSubComponents(fi);
					if (subComponents != null)
					{
						foreach (var item in subComponents)
						{
							if(recursivePredicate != null)
							{
								if (recursivePredicate(item))
								{
									GetSolidsAndTransforms(item, ref solids, recursive);
								}
							}
							else
							{
								GetSolidsAndTransforms(item, ref solids, recursive);
							}
						}
					}
				}
			}
		}

		public static void GetSolids(Element element, ref List<Solid> solids, bool recursive)
		{
			if (solids == null)
				solids = new List<Solid>();
			foreach (var item in element.GetSolids(false))
			{
				solids.Add(item);
			}

			if (recursive)
			{
				// fi may be null for elements that are not family instances. GetSolids then
				// depends on how GetSubComponents treats null.
				var fi = element as FamilyInstance;

				var subComponents = SubComponentsUtils.GetSubComponents(fi);
				if (subComponents != null && subComponents.Count>0)
				{
					foreach (var item in subComponents)
					{
						GetSolids(item, ref solids, recursive);
					}
				}
			}
		}
	}
}
