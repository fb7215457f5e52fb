using Autodesk.Revit.DB;
using zalrator.WireInConduit.Extensions;

namespace zalrator.WireInConduit.Revit.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Ends a transaction whose changes are made: commits it with its warnings discarded; one that does not
        /// commit is rolled back
        /// </summary>
        public static void ErrorHandling(Transaction transaction)
        {
            if (transaction.GetStatus() != TransactionStatus.Started)
                return;
            try
            {
                transaction.CommitIgnoreFailure();
            }
            finally
            {
                if (transaction.GetStatus() == TransactionStatus.Started)
                    transaction.RollBack();
            }
        }
    }
}
