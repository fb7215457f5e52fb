/*
 * Commits a transaction after installing a failures preprocessor that removes every warning, so
 * warnings raised by the changes are discarded instead of shown.
 */
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// TransactionExtension
    /// </summary>
    internal static class TransactionExtension
    {
        /// <summary>
        /// CommitIgnoreFailure
        /// </summary>
        public static void CommitIgnoreFailure(this Transaction transaction)
        {
            var failureHandlingOptions = transaction.GetFailureHandlingOptions();
            var warningDiscard = new WarningDiscard();
            failureHandlingOptions.SetFailuresPreprocessor(warningDiscard);
            // The options are stored on the transaction and also passed to Commit.
            transaction.SetFailureHandlingOptions(failureHandlingOptions);
            transaction.Commit(failureHandlingOptions);
        }

        /// <summary>
        /// Class WarningDiscard
        /// </summary>
        public class WarningDiscard : IFailuresPreprocessor
        {
            FailureProcessingResult IFailuresPreprocessor.PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                // Only warnings are deleted; errors are left for Revit's normal failure
                // processing.
                failuresAccessor.DeleteAllWarnings();
                return FailureProcessingResult.Continue;
            }
        }
    }
}
