/*
 * Finds the phase an element was created in, using CreatedPhaseId when it is valid and otherwise a
 * chain of parameters. Each step of the chain runs only while no ElementId-stored parameter with a
 * valid id has been found. The result is null unless the final id resolves to a Phase.
 */
using Autodesk.Revit.DB;

using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;


namespace Tallenex.MELVOTOR.ElementUtils {
    public class PhaseUtils {

        public static Phase GetPhase(Element element) {
            Phase phase = null;
            try {
                // A valid CreatedPhaseId is used alone, even if it does not resolve to a Phase;
                // the parameters are read only when it is invalid or the element is null.
                if (element != null && element.CreatedPhaseId != ElementId.InvalidElementId) {
                    phase = CollectorUtils.GetElement(element.Document, element.CreatedPhaseId) as Phase;
                } else {
                    ElementId elId = ElementId.InvalidElementId;

                    // GetParameter returns null for a null element, so a null element passes
                    // through every step and ends with a null phase.
                    Parameter param = ParameterUtilsAc.GetParameter(element, BuiltInParameter.PHASE_CREATED);
                    if (param != null && param.StorageType == StorageType.ElementId) {
                        elId = param.AsElementId();
                    } else {
                        // A parameter that does not hold an ElementId is cleared so the next step
                        // runs.
                        param = null;
                    }

                    if ((param == null || elId == ElementId.InvalidElementId)) {
                        param = ParameterUtilsAc.GetParameter(element, BuiltInParameter.FAMILY_PHASE_CREATED_PARAM);
                        if (param != null && param.StorageType == StorageType.ElementId) {
                            elId = param.AsElementId();
                        } else {
                            param = null;
                        }
                    }

                    if ((param == null || elId == ElementId.InvalidElementId)) {
                        // ROOM_PHASE_ID is tried only after both created-phase parameters failed.
                        param = ParameterUtilsAc.GetParameter(element, BuiltInParameter.ROOM_PHASE_ID);
                        if (param != null && param.StorageType == StorageType.ElementId) {
                            elId = param.AsElementId();
                        } else {
                            param = null;
                        }
                    }

                    if ((param == null || elId == ElementId.InvalidElementId)) {
                        // The parameter found by name counts only if it holds an ElementId; elId
                        // is then read from it.
                        param = ParameterUtilsAc.GetParameter(element, "Phase");
                        if (param != null && param.StorageType == StorageType.ElementId) {
                            elId = param.AsElementId();
                        }
                    }

                    // The last parameter read must hold an ElementId, and that id must be valid,
                    // before any lookup happens.
                    if (param != null && param.StorageType == StorageType.ElementId && elId != ElementId.InvalidElementId) {
                        phase = CollectorUtils.GetElement(element.Document, elId) as Phase;
                    }
                }
            } catch {
            }

            // An exception leaves whatever phase was set, which is null for any failure before the
            // final lookup.
            return phase;
        }
    }
}
