// Stand-in for the CAD host's API type BuiltInFailures (the kinds of failure the parts name).
using System;

namespace Autodesk.Revit.DB
{
    public static class BuiltInFailures
    {
        /// <summary>
        /// Each id is a new random GUID on every run here, unlike the host's built-in failure ids,
        /// which stay fixed.
        /// </summary>
        private static FailureDefinitionId Id() => new FailureDefinitionId(Guid.NewGuid());

        public static class GroupFailures
        {
            public static FailureDefinitionId CannotRemoveGroupMemberConstraint { get; } = Id();
            public static FailureDefinitionId AtomViolationWhenMultiPlacedInstances { get; } = Id();
            public static FailureDefinitionId AtomTouchedNotAllowed { get; } = Id();
            public static FailureDefinitionId AtomTouchedNotAllowedDelete { get; } = Id();
        }

        public static class ConstraintFailures
        {
            public static FailureDefinitionId UndeletedConstraints { get; } = Id();
        }

        public static class FamilyFailures
        {
            public static FailureDefinitionId FamilyParameterNoExist { get; } = Id();
            public static FailureDefinitionId CannotMakeTypeCB { get; } = Id();
            public static FailureDefinitionId CannotMakeType { get; } = Id();
            public static FailureDefinitionId DeletingBadFamType { get; } = Id();
            public static FailureDefinitionId DeletingBadFamTypeDumped { get; } = Id();
        }
    }
}
