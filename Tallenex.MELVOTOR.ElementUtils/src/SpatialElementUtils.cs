using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Tallenex.MELVOTOR.ElementUtils {

    public static class SpatialElementUtils {

        /// <summary>
        /// A room is its own room; any other element gets the room around it. With checkGroup a
        /// group gets the room of its first member that has one. With skipIfPhaseNull an element
        /// without a phase gets null.
        /// </summary>
        public static Room GetRoom(Element element, bool checkGroup, bool skipIfPhaseNull) {
            if (element == null || (skipIfPhaseNull && PhaseUtils.GetPhase(element) == null)) {
                return null;
            }
            if (element is Room room) {
                return room;
            }
            room = element.GetRoom();
            if (room == null && checkGroup && element is Group group) {
                foreach (ElementId id in group.GetMemberIds()) {
                    room = GetRoom(CollectorUtils.GetElement(group.Document, id), false, skipIfPhaseNull);
                    if (room != null) {
                        break;
                    }
                }
            }
            return room;
        }
    }
}
