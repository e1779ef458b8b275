using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Common.FailuresPreprocessors
{
    /// <summary>
    /// Class to remove pipe warning "Pipe (Id XXX) is too steep."
    /// </summary>
    public class PipeFailuresPreprocessor : IFailuresPreprocessor
    {
        /// <summary>
        /// Removes warnings for steep pipes before transaction
        /// </summary>
        /// <param name="failuresAccessor">FailureAccessor Object</param>
        /// <returns>FailureProcessingResult.Continue</returns>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {

            // fails is never read; only the messages returned by GetFailureMessages are used.
            IList<FailureResolutionType> fails = new List<FailureResolutionType>();
            IList<FailureMessageAccessor> failureMessages = new List<FailureMessageAccessor>();
            failureMessages = failuresAccessor.GetFailureMessages();

            String transactionName = failuresAccessor.GetTransactionName();

            //loop wraning list
            foreach (FailureMessageAccessor failure in failureMessages)
            {
                //find wraning because of pipe is too steep
                FailureDefinitionId failureDefinitionId = failure.GetFailureDefinitionId();
                // Matches one failure definition by its fixed GUID; every other warning and error
                // passes through.
                if (failureDefinitionId.Guid == new Guid("8dcf6863-6c69-44f5-bfdb-120e8d7b3833"))
                {
                    // DeleteWarning removes only that warning from this transaction's failures.
                    failuresAccessor.DeleteWarning(failure);
                }
            }
            // Continue lets the transaction go on with the rest of its failures.
            return FailureProcessingResult.Continue;
        }
    }
}
