/*
 * Stores a walk direction and maps it to a caption and to connector flow directions. Supply walks
 * treat Out as outgoing and In as incoming, while every other value, Bidirectional included, takes
 * the swapped return mapping and the return caption.
 */
namespace Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker
{
    using Autodesk.Revit.DB;

    public class TreeWalkDirection
    {
        public enum Direction
        {
            Supply,
            Return,
            Bidirectional
        }

        private Direction direction;

        public Direction WalkDirection
        {
            get { return direction; }
        }

        public TreeWalkDirection(Direction direction)
        {
            this.direction = direction;
        }
        public string GetDirection()
        {
            if (direction == Direction.Supply)
                return SystemGlobalParameters.supplyDirection;
            else
                return SystemGlobalParameters.returnDirection;
        }
        /// <summary>
        /// For example, Supply gives Out and Return gives In; GetFlowIn always returns the opposite
        /// value.
        /// </summary>
        public FlowDirectionType GetFlowOut()
        {
            if (direction == Direction.Supply)
                return FlowDirectionType.Out;
            else
                return FlowDirectionType.In;
        }
        public FlowDirectionType GetFlowIn()
        {
            if (direction == Direction.Supply)
                return FlowDirectionType.In;
            else
                return FlowDirectionType.Out;
        }
    }
}
