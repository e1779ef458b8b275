/*
 * Groups two nested enums: the MEP system kind (Ducts, Pipes, Other) and a connector flow
 * direction (IN, OUT, NONE).
 */
namespace Tallenex.Revit.LorroZo.MEP.CompleteSystemElementsWalker
{
    public class SystemTypeEnumeration
    {
        public enum SystemType
        {
            Ducts,
            Pipes,
            Other
        };
        public enum ConnectorFlowDirection
        { 
            IN,
            OUT,
            NONE
        };
    }
}
