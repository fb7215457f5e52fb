/*
 * Tags transaction names with a marker made from StringTable text and the application name so they
 * can be recognised later, and supplies three failure preprocessors for commits. CommitWithMarker
 * renames the transaction and then commits it. CommitSilently commits with warnings removed. The
 * marker is built once, when the class is first initialised.
 */
using Autodesk.Revit.DB;
using System;
using Resources;

namespace CircuitParameterHelpers
{
    internal static class TransactionHelpers
    {
        private static string marker = StringTable.Text28() + LicenseChecker.GetAppName() + StringTable.Text29();
        private static string Marker => marker;


        /// <summary>
        /// This is a substring test, so any name containing the marker matches; a null name throws.
        /// </summary>
        public static bool ContainsMarker(string transactionName) => transactionName.Contains(Marker);

        public static void AppendMarker(this Transaction transaction)
        {
            var name = transaction.GetName();
            // The separator and marker are appended to the current name, so calling this twice
            // appends the marker twice.
            name += StringTable.Text30() + Marker;
            transaction.SetName(name);
        }

        public static void CommitWithMarker(this Transaction transaction)
        {
            AppendMarker(transaction);
            transaction.Commit();
        }

        public sealed class SilentFailuresPreprocessor : IFailuresPreprocessor
        {
            FailureProcessingResult IFailuresPreprocessor.PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                var failureMessages = failuresAccessor.GetFailureMessages();

                if (failureMessages.Count == 0)
                    return FailureProcessingResult.Continue;

                // The net effect is that all warnings are removed while errors stay untouched.
                // Returning Continue leaves those errors to Revit's normal handling.
                foreach (var failureMessage in failureMessages)
                {
                    failuresAccessor.DeleteAllWarnings();
                }

                return FailureProcessingResult.Continue;
            }
        }

        /// <summary>
        /// The preprocessor is attached to the transaction's own failure-handling options, and the
        /// same options are passed to Commit.
        /// </summary>
        public static void CommitSilently(this Transaction transaction)
        {
            var options = transaction.GetFailureHandlingOptions();
            var preprocessor = new SilentFailuresPreprocessor();
            options.SetFailuresPreprocessor(preprocessor);
            transaction.SetFailureHandlingOptions(options);
            transaction.Commit(options);
        }

        public sealed class LoggingFailuresPreprocessor : IFailuresPreprocessor
        {
            FailureProcessingResult IFailuresPreprocessor.PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                var failureMessages = failuresAccessor.GetFailureMessages();

                if (failureMessages.Count == 0)
                    return FailureProcessingResult.Continue;

                // Writes the message count to the console, then each message's severity and
                // description, before removing warnings as the silent preprocessor does.
                Console.WriteLine($"{StringTable.StringAt887()}{failureMessages.Count}");

                foreach (var failureMessage in failureMessages)
                {
                    Console.WriteLine($"{StringTable.StringAt888()}{failureMessage.GetSeverity()}{StringTable.StringAt889()}{failureMessage.GetDescriptionText()}");
                }

                foreach (var failureMessage in failureMessages)
                {
                    failuresAccessor.DeleteAllWarnings();
                }

                return FailureProcessingResult.Continue;
            }
        }

        public sealed class WarningFilterPreprocessor : IFailuresPreprocessor
        {
            FailureProcessingResult IFailuresPreprocessor.PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                var transactionName = failuresAccessor.GetTransactionName();

                var failureMessages = failuresAccessor.GetFailureMessages();

                if (failureMessages.Count == 0)
                    return FailureProcessingResult.Continue;

                // For the transaction named by StringAt890, messages are walked in order and
                // warnings are deleted one at a time. At the first error, all remaining warnings
                // are deleted, that error is resolved, and ProceedWithCommit ends processing, so
                // later messages are not visited. Example: for warning, error, warning, the first
                // warning is deleted, DeleteAllWarnings removes the last one, and the error is
                // resolved.
                if (transactionName.Equals(StringTable.StringAt890()))
                {
                    foreach (var failureMessage in failureMessages)
                    {
                        if (failureMessage.GetSeverity() == FailureSeverity.Error)
                        {
                            failuresAccessor.DeleteAllWarnings();
                            failuresAccessor.ResolveFailure(failureMessage);
                            return FailureProcessingResult.ProceedWithCommit;
                        }
                        else
                        {
                            failuresAccessor.DeleteWarning(failureMessage);
                        }
                    }
                }
                else
                {
                    // Any other transaction only has its warnings removed.
                    foreach (var failureMessage in failureMessages)
                    {
                        failuresAccessor.DeleteAllWarnings();
                    }
                }

                return FailureProcessingResult.Continue;
            }
        }
    }
}
