/*
 * Nests two enums in a class: a three-way system kind, and a connector flow direction with NONE as
 * its third value.
 */
namespace Tallenex.Revit.LorroZo.MEP.SystemElementsWalker
{
    public class SystemTypeEnumeration
    {
        public enum SystemType
        {
            Ducts,
            Pipes,
            Other
        }

        public enum ConnectorFlowDirection
        {
            IN,
            OUT,
            NONE
        }
    }
}
