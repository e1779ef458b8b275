using System;
using Tallenex.Revit.LE.NetworkLicense.Classes.Util;

namespace Tallenex.Revit.LE.NetworkLicense.ExtentionFunctions
{
   /// <summary>
   /// Detects file-permission problems by writing and deleting a test file.
   /// </summary>
   public class GlobalErrorHandler
    {

       /// <summary>
       /// Date and time when last error was found
       /// </summary>
       static DateTime LastSerializationError = new DateTime(2000,1,1);


       /// <summary>
       /// class for simple test of receilaizring
       /// </summary>
       public class TestSerialization
       {
           public DateTime RunTime;
           public TestSerialization()
           {
               
           }
           public TestSerialization(DateTime RunTime)
           {
               this.RunTime = RunTime;
           }
       }


        /// <summary>
        /// Test if any serious serialization error was encountered no other wat to test file previleges...
        /// </summary>
       /// <returns></returns>
       public static bool HaveGlobalErrors()
       {
           try
           {
               TestSerialization ts = new TestSerialization(DateTime.Now);
               // Any failure to write or delete the test file counts as a global error.
               ApplicationData.SerializeXml(ts, "_TestSerialization");

               // delete test file if all went well
               ApplicationData.DeleteFile("_TestSerialization");

               // use this so we do not log the same error again right after donwloading file.
               // allows a day to change files
               TimeSpan ts1 = DateTime.Now - LastSerializationError;

               // Days truncates, so an error recorded less than 24 hours ago still reports true.
               // Example: 23 hours ago gives 0 days, so the result is true.
               if (ts1.Days<=0)
               {
                   return true;
               }
           }
           catch (Exception)
           {
               return true;
               
           }
           return false;
       }


       public static void SetLastSerializationError()
       {
           LastSerializationError = DateTime.Now;
       }
    }
}
