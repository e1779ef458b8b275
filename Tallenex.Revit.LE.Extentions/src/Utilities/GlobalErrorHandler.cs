/*
 * Reports global errors by test-writing a small timestamp object to XML, deleting the file, then
 * checking whether a serialization error was recorded recently.
 */
using System;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public class GlobalErrorHandler
    {
        /// <summary>
        /// Starts far in the past, so no recent error is reported until SetLastSerializationError
        /// is called.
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
                {
                    var TestSerialize = new TestSerialization(System.DateTime.Now);
                    ApplicationData.SerializeXml(TestSerialize, "_TestSerialization");
                    ApplicationData.DeleteFile("_TestSerialization");

                    // Days truncates, so an error 23 hours ago gives 0 and counts as recent, while
                    // 25 hours ago gives 1 and does not.
                    TimeSpan ErrorDays = System.DateTime.Now - LastSerializationError;
                    if (ErrorDays.Days <= 0)
                        return true;
                    else
                        return false;
                }
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" CheckErrors()  ", ex);
            }
            // Reached only when the test write or delete throws, so a failed write also counts as
            // an error.
            return true;
        }
    }
}
