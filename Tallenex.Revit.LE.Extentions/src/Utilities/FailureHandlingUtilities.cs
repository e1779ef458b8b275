using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Sets how a transaction deals with the warnings and errors it meets.
    /// </summary>
    public static class FailureHandlingUtilities
    {
        /// <summary>
        /// The preprocessor sees the failures first, and nothing is kept of a rolled-back run.
        /// </summary>
        public static void SetFailureHandling(ref Transaction transaction, IFailuresPreprocessor preprocessor)
        {
            FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(preprocessor);
            options.SetClearAfterRollback(true);
            transaction.SetFailureHandlingOptions(options);
        }
    }
}
