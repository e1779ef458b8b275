// Stand-in for the CAD host's API type FailureMessageAccessor.
namespace Autodesk.Revit.DB
{
    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor() { }

        public FailureSeverity GetSeverity() => FailureSeverity.Warning;
        public string GetDescriptionText() => "";
        public FailureDefinitionId GetFailureDefinitionId() => new FailureDefinitionId(System.Guid.Empty);
    }
}
