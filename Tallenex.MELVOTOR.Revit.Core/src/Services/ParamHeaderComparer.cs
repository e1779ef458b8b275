/*
 * Compares parameter headers by UniqueId only, for the HashSet and distinct passes in the
 * extractor. A null on either side never matches.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System.Collections.Generic;


namespace Tallenex.MELVOTOR.Revit.Core.Services
{
	internal class ParamHeaderComparer : IEqualityComparer<IParamHeader>
	{
		public bool Equals(IParamHeader x, IParamHeader y)
		{
			if (x is null || y is null)
				return false;
			return x.UniqueId == y.UniqueId;
		}

		public int GetHashCode(IParamHeader obj) => obj.UniqueId.GetHashCode();
	}
}
