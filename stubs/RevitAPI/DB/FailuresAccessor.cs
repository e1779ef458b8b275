// Stand-in for the CAD host's API type FailuresAccessor.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>The warnings and errors of a transaction; nothing fails here, so there are none.</summary>
    public class FailuresAccessor
    {
        internal FailuresAccessor() { }

        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>();
        public void DeleteWarning(FailureMessageAccessor failure) { }
        public void DeleteAllWarnings() { }
        public void ResolveFailure(FailureMessageAccessor failure) { }
        /// <summary>No failure is resolved here, so none has been tried.</summary>
        public IList<FailureResolutionType> GetAttemptedResolutionTypes(FailureMessageAccessor failure) => new List<FailureResolutionType>();
        public string GetTransactionName() => "";
    }
}
