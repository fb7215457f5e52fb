using Autodesk.Revit.DB;
using System;
using Resources;

namespace CircuitParameterHelpers
{
    internal static class TransactionHelpers
    {
        private static string marker = StringTable.Text28() + LicenseChecker.GetAppName() + StringTable.Text29();
        private static string Marker => marker;


        public static bool ContainsMarker(string aa) => aa.Contains(Marker);

        public static void AppendMarker(this Transaction aa)
        {
            var ab = aa.GetName();
            ab += StringTable.Text30() + Marker;
            aa.SetName(ab);
        }

        public static void CommitWithMarker(this Transaction aa)
        {
            AppendMarker(aa);
            aa.Commit();
        }

        public sealed class SilentFailuresPreprocessor : IFailuresPreprocessor
        {
            FailureProcessingResult IFailuresPreprocessor.PreprocessFailures(FailuresAccessor aa)
            {
                var ab = aa.GetFailureMessages();

                if (ab.Count == 0)
                    return FailureProcessingResult.Continue;

                foreach (var ad in ab)
                {
                    aa.DeleteAllWarnings();
                }

                return FailureProcessingResult.Continue;
            }
        }

        public static void CommitSilently(this Transaction aa)
        {
            var ab = aa.GetFailureHandlingOptions();
            var ad = new SilentFailuresPreprocessor();
            ab.SetFailuresPreprocessor(ad);
            aa.SetFailureHandlingOptions(ab);
            aa.Commit(ab);
        }

        public sealed class LoggingFailuresPreprocessor : IFailuresPreprocessor
        {
            FailureProcessingResult IFailuresPreprocessor.PreprocessFailures(FailuresAccessor aa)
            {
                var ab = aa.GetFailureMessages();

                if (ab.Count == 0)
                    return FailureProcessingResult.Continue;

                Console.WriteLine($"{StringTable.StringAt887()}{ab.Count}");

                foreach (var ad in ab)
                {
                    Console.WriteLine($"{StringTable.StringAt888()}{ad.GetSeverity()}{StringTable.StringAt889()}{ad.GetDescriptionText()}");
                }

                foreach (var ad in ab)
                {
                    aa.DeleteAllWarnings();
                }

                return FailureProcessingResult.Continue;
            }
        }

        public sealed class WarningFilterPreprocessor : IFailuresPreprocessor
        {
            FailureProcessingResult IFailuresPreprocessor.PreprocessFailures(FailuresAccessor aa)
            {
                var ab = aa.GetTransactionName();

                var ad = aa.GetFailureMessages();

                if (ad.Count == 0)
                    return FailureProcessingResult.Continue;

                if (ab.Equals(StringTable.StringAt890()))
                {
                    foreach (var ae in ad)
                    {
                        if (ae.GetSeverity() == FailureSeverity.Error)
                        {
                            aa.DeleteAllWarnings();
                            aa.ResolveFailure(ae);
                            return FailureProcessingResult.ProceedWithCommit;
                        }
                        else
                        {
                            aa.DeleteWarning(ae);
                        }
                    }
                }
                else
                {
                    foreach (var ag in ad)
                    {
                        aa.DeleteAllWarnings();
                    }
                }

                return FailureProcessingResult.Continue;
            }
        }
    }
}
