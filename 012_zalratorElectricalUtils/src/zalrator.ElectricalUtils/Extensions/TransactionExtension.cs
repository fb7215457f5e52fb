/*
 * Commits a transaction with a failures preprocessor, WarningDiscard, attached through its
 * failure-handling options. The preprocessor returns Continue at once when there are no failure
 * messages. Otherwise it deletes all warnings before continuing, so warnings do not interrupt the
 * commit. DeleteAllWarnings does not remove errors.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace zalrator.ElectricalUtils.Extensions
{
    internal static class TransactionExtension
    {
        public static void CommitIgnoreFailure(this Transaction transaction)
        {
            FailureHandlingOptions failOptions = transaction.GetFailureHandlingOptions();
            failOptions.SetFailuresPreprocessor(new WarningDiscard());
            transaction.SetFailureHandlingOptions(failOptions);
            transaction.Commit(failOptions);
        }
        public class WarningDiscard : IFailuresPreprocessor
        {
            FailureProcessingResult IFailuresPreprocessor.PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                IList<FailureMessageAccessor> failures = failuresAccessor.GetFailureMessages();
                if (failures.Count == 0) return FailureProcessingResult.Continue;

                foreach (FailureMessageAccessor failureMessage in failures)
                {
                    failuresAccessor.DeleteAllWarnings();
                }
                return FailureProcessingResult.Continue;
            }
        }
    }
}
