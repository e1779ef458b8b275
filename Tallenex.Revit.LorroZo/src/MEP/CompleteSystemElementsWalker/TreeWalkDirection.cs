using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// TreeWalkDirection.
    /// </summary>
    public class TreeWalkDirection
    {
        /// <summary>
        /// Direction.
        /// </summary>
        public enum Direction { Supply, Return, Bidirectional }
        private Direction direction;

        /// <summary>
        /// WalkDirection.
        /// </summary>
        public Direction WalkDirection
        {
            get
            {
                return direction;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="direction"></param>
        public TreeWalkDirection(Direction direction)
        {
            this.direction = direction;
        }

        /// <summary>
        /// Get string directiom.
        /// </summary>
        /// <returns></returns>
        public string GetDirection()
        {
            // Any direction other than Supply, including Bidirectional, gives the return direction
            // string.
            if (direction == Direction.Supply) return (SystemGlobalParameters.supplyDirection);
            else return (SystemGlobalParameters.returnDirection);
        }

        /// <summary>
        /// Gets flow type out.
        /// </summary>
        /// <returns></returns>
        public FlowDirectionType GetFlowOut()
        {
            // Supply walks away from the source, so flow leaves through Out connectors. Return and
            // Bidirectional both use In.
            if (direction == Direction.Supply) return (FlowDirectionType.Out);
            else return (FlowDirectionType.In);
        }

        /// <summary>
        /// Gets flow type in.
        /// </summary>
        /// <returns></returns>
        public FlowDirectionType GetFlowIn()
        {
            // Always the opposite of GetFlowOut, so for Bidirectional the entry side is Out.
            if (direction == Direction.Supply) return (FlowDirectionType.In);
            else return (FlowDirectionType.Out);
        }
    }
}
