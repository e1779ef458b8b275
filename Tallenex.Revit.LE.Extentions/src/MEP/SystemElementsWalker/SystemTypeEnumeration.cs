/*
 * Groups two enums: duct, pipe or other system kinds, and connector flow directions.
 */
namespace Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker
{
    public class SystemTypeEnumeration
    {
        public enum SystemType { Ducts, Pipes, Other };

        public enum ConnectorFlowDirection { IN, OUT, NONE };

    }
}
