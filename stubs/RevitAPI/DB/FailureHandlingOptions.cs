// Stand-in for the CAD host's API type FailureHandlingOptions.
namespace Autodesk.Revit.DB
{
    /// <summary>How a transaction treats warnings; no warnings arise here.</summary>
    public class FailureHandlingOptions
    {
        internal FailureHandlingOptions() { }

        /// <summary>Nothing fails here, so the preprocessor is kept but never called.</summary>
        public IFailuresPreprocessor FailuresPreprocessor { get; private set; }
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            FailuresPreprocessor = preprocessor;
            return this;
        }
        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) => this;
    }
}
