/*
 * Tests whether a parameter is one of a fixed list of built-in wall parameters, some named and
 * some given only by number.
 */
namespace Tallenex.FENNOTOR.ElementUtils.ExtensionMethods
{
	public static class WallExtensions
	{
		public static List<BuiltInParameter> WallConsrainsParameters = new List<BuiltInParameter>()
		{
			(BuiltInParameter)(-1001122),
			BuiltInParameter.WALL_BASE_CONSTRAINT,
			BuiltInParameter.WALL_BASE_OFFSET,
			(BuiltInParameter)(-1001118),
			(BuiltInParameter)(-1012829),
			BuiltInParameter.WALL_HEIGHT_TYPE,
			BuiltInParameter.WALL_TOP_OFFSET,
			(BuiltInParameter)(-1001109),
			(BuiltInParameter)(-1001117),
			(BuiltInParameter)(-1012828),
			(BuiltInParameter)(-1001007),
			(BuiltInParameter)(-1001713)
		};

		public static bool IsWallConstrainsParameter(this Parameter p)
		{
			bool output = false;
			try
			{
				// A null parameter, or any exception from reading the parameter's built-in enum,
				// leaves the result false.
				output = WallConsrainsParameters.Any(x => x == p.GetBuiltInParameterEnum());
			}
			catch
			{
			}
			return output;
		}
	}
}
