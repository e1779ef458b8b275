using System;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Records when saving settings to disk last failed, and reports whether it failed recently by
    /// writing and deleting a probe file (021's class, with what 022 calls).
    /// </summary>
    public class GlobalErrorHandler
    {
        /// <summary>
        /// Starts far in the past so that no failure counts as recent until
        /// SetLastSerializationError is called.
        /// </summary>
        private static DateTime LastSerializationError = new DateTime(2000, 1, 1);

        public class TestSerialization
        {
            public System.DateTime RunTime;

            public TestSerialization()
            {
            }

            public TestSerialization(DateTime RunTime)
            {
                this.RunTime = RunTime;
            }
        }

        public static void SetLastSerializationError()
        {
            LastSerializationError = System.DateTime.Now;
        }

        public static bool HaveGlobalErrors()
        {
            try
            {
                var TestSerialize = new TestSerialization(System.DateTime.Now);
                ApplicationData.SerializeXml(TestSerialize, "_TestSerialization");
                ApplicationData.GetFileName("_TestSerialization", true);

                // A failure recorded less than a full day ago gives zero days, so the check
                // keeps reporting errors for about a day after the last failure.
                TimeSpan ErrorDays = System.DateTime.Now - LastSerializationError;
                return ErrorDays.Days <= 0;
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" CheckErrors()  ", ex);
            }
            // Any exception while writing or deleting the probe file also counts as an error.
            return true;
        }
    }
}
