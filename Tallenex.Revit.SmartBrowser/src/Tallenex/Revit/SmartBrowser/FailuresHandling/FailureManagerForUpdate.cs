/*
 * Decides how Revit failures raised during a family update transaction are handled. Warnings are
 * deleted. A fixed set of group, constraint, family-parameter and family-type errors is written to
 * the update log and then resolved. Any other failure is returned with Continue for Revit's own
 * handling. A failure that already has three or more attempted resolutions stops the pass with a
 * message and a commit request. The file path given to the constructor is used only as a label
 * inside each log entry, which is appended to UpdateFamilyManager.logFile.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.IO;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.SmartBrowser.FailuresHandling
{
    public class FailureManagerForUpdate : IFailuresPreprocessor
    {
        /// <summary>
        /// Family file path written into each log entry. It stays empty when the parameterless
        /// constructor is used, so that line of the entry is blank.
        /// </summary>
        private string _filePath = string.Empty;
        public FailureManagerForUpdate()
        {
        }
        public FailureManagerForUpdate(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// Failures are handled in list order. The method returns on the first failure that hits
        /// the retry limit or matches the error set, so failures after it in the same list are not
        /// examined in that call.
        /// </summary>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            // inside event handler, get all failures
            IList<FailureResolutionType> failureResolutionTypeList = new List<FailureResolutionType>();
            IList<FailureMessageAccessor> failureMessages = new List<FailureMessageAccessor>();

            failureMessages = failuresAccessor.GetFailureMessages();
            string transactionName = failuresAccessor.GetTransactionName();

            // check failure list
            foreach (FailureMessageAccessor failure in failureMessages)
            {
                // check whether we tried to resolve this error a few times before
                failureResolutionTypeList = failuresAccessor.GetAttemptedResolutionTypes(failure);

                // Revit records each resolution type it has tried for a failure. At three or more,
                // the method stops retrying, tells the user, and asks to commit. Example: a
                // failure with two attempts recorded is still processed, but one with three ends
                // the loop here.
                if (failureResolutionTypeList.Count >= 3)
                {
                    TaskDialog.Show(ConfigAppDomain.GetComponentDisplayName(), Tallenex.Mui.Localization.GetString("messageFailureResolveFail"));
                    return FailureProcessingResult.ProceedWithCommit;
                }

                // remove error message, if current failure is warning(removable)
                if (failure.GetSeverity() == FailureSeverity.Warning)
                {
                    // A deleted warning no longer blocks the transaction. The loop then moves on
                    // to the next failure.
                    failuresAccessor.DeleteWarning(failure);
                }
                else
                {
                    FailureDefinitionId failureId = failure.GetFailureDefinitionId();
                    if (
                        // Group errors
                        failureId == BuiltInFailures.GroupFailures.CannotRemoveGroupMemberConstraint ||
                        failureId == BuiltInFailures.GroupFailures.AtomViolationWhenMultiPlacedInstances ||
                        failureId == BuiltInFailures.GroupFailures.AtomTouchedNotAllowed ||
                        failureId == BuiltInFailures.GroupFailures.AtomTouchedNotAllowedDelete ||

                        // Constraint Undeleted
                        failureId == BuiltInFailures.ConstraintFailures.UndeletedConstraints ||

                        // Parameter not found
                        failureId == BuiltInFailures.FamilyFailures.FamilyParameterNoExist ||

                        // Cannot make type since there is an element in conflict.
                        failureId == BuiltInFailures.FamilyFailures.CannotMakeTypeCB ||
                        failureId == BuiltInFailures.FamilyFailures.CannotMakeType ||

                        // cannot delete type since there are conflicting elements.
                        failureId == BuiltInFailures.FamilyFailures.DeletingBadFamType ||
                        failureId == BuiltInFailures.FamilyFailures.DeletingBadFamTypeDumped
                        )
                    {
                        // Any logging error is swallowed, so a log file that cannot be written
                        // never prevents the failure from being resolved below.
                        try
                        {
                            string logFileMessage = failure.ToString();
                            WriteToLogFile(logFileMessage, _filePath);
                        }
                        catch
                        {

                        }


                        // The failure is resolved with its current resolution type, and
                        // ProceedWithCommit asks Revit to continue the commit.
                        failuresAccessor.ResolveFailure(failure);
                        return FailureProcessingResult.ProceedWithCommit;
                    }
                }
            }

            // otherwise proceed normally
            return FailureProcessingResult.Continue;
        }

        /// <summary>
        /// Appends one entry: the current local time, the family path and the failure text, each on
        /// its own line and followed by a blank line. If the StreamWriter constructor throws, the
        /// exception reaches the caller's catch. A failed write disposes the writer and is not
        /// rethrown.
        /// </summary>
        private static void WriteToLogFile(string logFileMessage, string rfaFilePath)
        {
            var tw = new StreamWriter(UpdateFamilyManager.logFile, true);
            try
            {
                tw.WriteLine(DateTime.Now.ToString() + "\r\n" + rfaFilePath + "\r\n" + logFileMessage + "\r\n");
                tw.Close();
            }
            catch (Exception)
            {
                if (tw != null)
                {
                    tw.Dispose();
                }
            }
        }
    }
}
