/*
 * Gives a level's horizontal plane, with its normal along Z, through the level's ProjectElevation.
 */
using Tallenex.MELVOTOR.Geometry;

namespace Tallenex.FENNOTOR.ElementUtils.ExtensionMethods
{
	public static class LevelExtensions
	{
		public static Plane GetPlane(this Level l)
		{
			return PlaneUtils.NewPlane(XYZ.BasisZ, new XYZ(0, 0, l.ProjectElevation));
		}
	}	
}
