/*
 * Holds one static array of ten built-in categories, created once when the class is first used and
 * shared by every reader; the order of its entries is the order in which they are offered.
 */
using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.Core
{
    public static class InfiniConstants
    {
        /// <summary>
        /// The categories the navigator offers, in this order.
        /// </summary>
        public static readonly BuiltInCategory[] BimNavigatorHardCodedCategories =
        {
            BuiltInCategory.OST_Walls,
            BuiltInCategory.OST_Doors,
            BuiltInCategory.OST_Windows,
            BuiltInCategory.OST_Furniture,
            BuiltInCategory.OST_Rooms,
            BuiltInCategory.OST_StructuralFraming,
            BuiltInCategory.OST_StructuralTruss,
            BuiltInCategory.OST_StructConnections,
            BuiltInCategory.OST_Assemblies,
            BuiltInCategory.OST_Parts,
        };
    }
}
