using System;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Records when saving settings to disk last failed (the same class as 021's, so far with the
    /// member this part's files call).
    /// </summary>
    public class GlobalErrorHandler
    {
        /// <summary>
        /// Starts far in the past so that no failure counts as recent until
        /// SetLastSerializationError is called.
        /// </summary>
        private static DateTime LastSerializationError = new DateTime(2000, 1, 1);

        public static void SetLastSerializationError()
        {
            LastSerializationError = System.DateTime.Now;
        }
    }
}
