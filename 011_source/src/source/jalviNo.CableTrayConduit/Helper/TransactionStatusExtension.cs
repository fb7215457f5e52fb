/*
 * Wraps Start, Commit and RollBack so they report TransactionStatus.Error instead of throwing,
 * both for a null transaction and for any exception from Revit. Otherwise the status Revit returns
 * is passed through unchanged, so callers check the returned status rather than catching
 * exceptions.
 */
using Autodesk.Revit.DB;

namespace CableTrayConduit
{
    internal static class TransactionExtensions
    {
        public static TransactionStatus TryStart(this Autodesk.Revit.DB.Transaction transaction, string transactionName)
        {
            if (transaction == null)
                return TransactionStatus.Error;
            try
            {
                // The exception is discarded, so Error does not tell a null transaction apart from
                // a failed start.
                return transaction.Start(transactionName);
            }
            catch
            {
                return TransactionStatus.Error;
            }
        }

        public static TransactionStatus TryCommit(this Autodesk.Revit.DB.Transaction transaction)
        {
            if (transaction == null)
                return TransactionStatus.Error;
            try
            {
                return transaction.Commit();
            }
            catch
            {
                return TransactionStatus.Error;
            }
        }

        public static TransactionStatus TryRollBack(this Autodesk.Revit.DB.Transaction transaction)
        {
            if (transaction == null)
                return TransactionStatus.Error;

            try
            {
                return transaction.RollBack();
            }
            catch
            {
                return TransactionStatus.Error;
            }
        }
    }
}
