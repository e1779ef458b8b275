/*
 * Wraps a walk direction and maps it to a direction label and to Revit connector flow directions.
 * Bidirectional maps exactly like Return in every method.
 */
using Autodesk.Revit.DB;
namespace Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker
{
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
            get { return this.direction; }
        }
        /// <summary>
        /// Instantiate a TreeWalkDirection 
        /// </summary>
        public TreeWalkDirection(Direction direction)
        {
            this.direction = direction;
        }

        public string GetDirection()
        {
            return this.direction == Direction.Supply ?
                SystemGlobalParameters.supplyDirection :
                SystemGlobalParameters.returnDirection;
        }
        /// <summary>
        /// GetFlowOut and GetFlowIn always return opposite values: Out and In for Supply, and In
        /// and Out otherwise.
        /// </summary>
        public FlowDirectionType GetFlowOut()
        {
            return this.direction == Direction.Supply ?
                FlowDirectionType.Out :
                FlowDirectionType.In;
        }
        public FlowDirectionType GetFlowIn()
        {
            return this.direction == Direction.Supply ?
                FlowDirectionType.In :
                FlowDirectionType.Out;
        }
    }
}
