/*
 * Commits Revit transactions under a failures preprocessor that depends on which method is called.
 * CommitIgnoreFailure installs WarningDiscard, which deletes warnings so the commit continues.
 * CommitRollBack installs WarningRoolback, which turns any failure message into a rollback and
 * clears the failures afterwards. The options are set on the transaction and also passed to
 * Commit, so the preprocessor runs during that commit. The other nested preprocessors follow the
 * same pattern, adding console output or a rule tied to one transaction name.
 */
using Autodesk.Revit.DB;
using System;

namespace jalviNo
{
    /// <summary>
    /// Util Transaction
    /// </summary>
    internal static class UtilTransaction
    {
        /// <summary>
        /// CommitIgnoreFailure
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static TransactionStatus CommitIgnoreFailure(this Transaction transaction)
        {
            // The transaction's existing options are reused, and only the preprocessor is
            // replaced.
            FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
            WarningDiscard fp = new WarningDiscard();
            failureHandlingOptions.SetFailuresPreprocessor(fp);
            transaction.SetFailureHandlingOptions(failureHandlingOptions);
            return transaction.Commit(failureHandlingOptions);
        }

        /// <summary>
        /// CommitRollBack
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static TransactionStatus CommitRollBack(this Transaction transaction)
        {
            FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
            WarningRoolback fp = new WarningRoolback();
            failureHandlingOptions.SetFailuresPreprocessor(fp);
            // Clearing after rollback stops the failures that caused the rollback from being
            // reported once the transaction has been undone.
            failureHandlingOptions.SetClearAfterRollback(true);
            transaction.SetFailureHandlingOptions(failureHandlingOptions);
            return transaction.Commit(failureHandlingOptions);
        }

        public class WarningDiscard : IFailuresPreprocessor
        {
            /// <inheritdoc />
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                // An empty list returns at once. Otherwise warnings are deleted and Continue lets
                // the commit go ahead; DeleteAllWarnings leaves errors in place.
                var messages = failuresAccessor.GetFailureMessages();
                if (messages.Count == 0)
                    return FailureProcessingResult.Continue;
                foreach (var message in messages)
                {
                    failuresAccessor.DeleteAllWarnings();
                }
                return FailureProcessingResult.Continue;
            }
        }

        public class TransactionFinal : ITransactionFinalizer
        {
            public void OnCommitted(Document document, string strTransactionName)
            {
            }

            public void OnRolledBack(Document document, string strTransactionName)
            {
            }
        }

        public class WarningRoolback : IFailuresPreprocessor
        {
            /// <inheritdoc />
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                // Any message, warning or error, makes the commit roll back, so Commit reports the
                // transaction as rolled back instead of committed.
                var messages = failuresAccessor.GetFailureMessages();
                if (messages.Count == 0)
                    return FailureProcessingResult.Continue;
                else
                    return FailureProcessingResult.ProceedWithRollBack;
            }
        }

        public class WarningDiscardConsole : IFailuresPreprocessor
        {
            /// <inheritdoc />
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                var messages = failuresAccessor.GetFailureMessages();
                if (messages.Count == 0)
                    return FailureProcessingResult.Continue;
                // The count and each message's severity and text are written to the console before
                // the warnings are deleted, so the output shows what was discarded.
                Console.WriteLine($"WarningDiscard: {messages.Count}");
                foreach (var message in messages)
                {
                    Console.WriteLine($"WarningDiscard [{message.GetSeverity()}] {message.GetDescriptionText()}");
                }
                foreach (var message in messages)
                {
                    failuresAccessor.DeleteAllWarnings();
                }
                return FailureProcessingResult.Continue;
            }
        }

        public class WarningDiscard2 : IFailuresPreprocessor
        {
            /// <inheritdoc />
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                string transactionName = failuresAccessor.GetTransactionName();
                var messages = failuresAccessor.GetFailureMessages();

                if (messages.Count == 0)
                    return FailureProcessingResult.Continue;

                // Only the transaction with this exact name gets the strict rule. Messages are
                // walked in order: warnings before the first error are deleted one by one, and the
                // first error deletes all warnings and rolls back. Example: [warning, error]
                // deletes the warning and then rolls back, while [warning, warning] deletes both
                // and continues.
                if (transactionName.Equals("EXEMPLE"))
                {
                    foreach (var message in messages)
                    {
                        if (message.GetSeverity() == FailureSeverity.Error)
                        {
                            failuresAccessor.DeleteAllWarnings();
                            return FailureProcessingResult.ProceedWithRollBack;
                        }
                        else
                            failuresAccessor.DeleteWarning(message);
                    }
                }
                else
                {
                    // Any other transaction just has its warnings deleted and continues.
                    foreach (var message in messages)
                    {
                        failuresAccessor.DeleteAllWarnings();
                    }
                }
                return FailureProcessingResult.Continue;
            }
        }
    }
}
