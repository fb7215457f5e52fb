using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions
{
    /// <summary>
    /// Connectors of a domain and the instance parameters they write
    /// </summary>
    public static class ConnectorExtension
    {
        /// <summary>
        /// The element's connectors of the domain
        /// </summary>
        public static List<Connector> GetConnectorSelect(this Element element, Domain domain = Domain.DomainElectrical)
        {
            return element.GetConnectors().Where(e => e.Domain == domain).ToList();
        }

        /// <summary>
        /// The parameter of the connector's element that the connector's value is written to
        /// </summary>
        public static Parameter GetAssociatedParameterInstanceWrite(this Connector connector, BuiltInParameter builtInParameter)
        {
            return connector.Owner?.get_Parameter(builtInParameter);
        }
    }

    /// <summary>
    /// Commits that discard the warnings
    /// </summary>
    public static class TransactionExtension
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
                if (failuresAccessor.GetFailureMessages().Count == 0) return FailureProcessingResult.Continue;
                failuresAccessor.DeleteAllWarnings();
                return FailureProcessingResult.Continue;
            }
        }
    }
}
