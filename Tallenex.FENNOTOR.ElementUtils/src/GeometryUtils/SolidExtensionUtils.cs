/*
 * Collects an element's solids, either paired with the transform that places them or already
 * placed in the model, optionally descending into family sub-components. The ref overloads append
 * into a caller's list, creating it when null, and do the recursion themselves.
 */
using Tallenex.MELVOTOR.Geometry;

namespace Tallenex.FENNOTOR.ElementUtils.GeometryUtils
{
	public static class SolidExtensionUtils
	{
		/// <summary>
		/// The element's solids, each with the transform that places it: the identity for its own
		/// solids, an instance's transform for its family's (given in the family's coordinates).
		/// Without options, geometry is read at fine detail with references.
		/// </summary>
		public static List<Tuple<Transform, Solid>> GetSolidsAndTransforms(this Element element, Options opt = null)
		{
			List<Tuple<Transform, Solid>> output = new List<Tuple<Transform, Solid>>();
			GeometryElement gElem = element?.get_Geometry(opt ?? new Options { ComputeReferences = true, DetailLevel = ViewDetailLevel.Fine });
			if (gElem != null)
			{
				foreach (var gObj in gElem)
				{
					if (gObj is Solid solid)
					{
						output.Add(new Tuple<Transform, Solid>(Transform.Identity, solid));
					}
					else if (gObj is GeometryInstance gii)
					{
						// Only solids directly in the symbol geometry are taken; nested instances
						// and other objects are skipped.
						output.AddRange(gii.GetSymbolGeometry().OfType<Solid>().Select(x => new Tuple<Transform, Solid>(gii.Transform, x)));
					}
				}
			}
			return output;
		}

		/// <summary>
		/// The element's solids placed in the model; with recursive set, those of its
		/// sub-components too.
		/// </summary>
		public static List<Solid> GetSolids(this Element element, bool recursive)
		{
			List<Solid> solids = new List<Solid>();
			GeometryElement gElem = element?.get_Geometry(new Options { ComputeReferences = true, DetailLevel = ViewDetailLevel.Fine });
			if (gElem != null)
			{
				foreach (var gObj in gElem)
				{
					// GetInstanceGeometry returns the instance's geometry already placed in the
					// model, so no transform is kept. Objects that are not instances are kept only
					// if they are solids.
					solids.AddRange(gObj is GeometryInstance gii ? gii.GetInstanceGeometry().OfType<Solid>() : new[] { gObj }.OfType<Solid>());
				}
			}
			if (recursive)
			{
				SubComponentsUtils.GetSubComponents(element as FamilyInstance).ForEach(x => solids.AddRange(GetSolids(x, true)));
			}
			return solids;
		}

		/// <summary>
		/// Appends the element's solid and transform pairs to solids. With recursive set, each
		/// sub-component of a family instance is visited in turn, and a given recursivePredicate
		/// decides which of them are visited at this level.
		/// </summary>
		public static void GetSolidsAndTransforms(Element element, ref List<Tuple<Transform, Solid>> solids, bool recursive, Options opt = null, System.Predicate<Element> recursivePredicate = null)
		{
			// The list is passed by ref so that a list created here for a null argument reaches
			// the caller.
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
			// GetSolids(false) is used because this method does the recursion itself; passing
			// recursive here would add sub-component solids twice.
			foreach (var item in element.GetSolids(false))
			{
				solids.Add(item);
			}

			if (recursive)
			{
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
