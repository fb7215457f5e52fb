/*
 * Tags transaction and transaction group names by appending ToolName, unless the name already
 * contains ToolPrefix. Both overloads return the object they were given, so the call can be
 * chained.
 */
using Autodesk.Revit.DB;
using System;

namespace CableTrayConduit
{
    internal static partial class TransactionNameExtensions
    {
        #region private

        private static string TransactionNamePrefix(string text)
        {
            // Appends rather than prefixes: "Move" becomes "Move" followed by ToolName.
            return text + ToolName;
        }

        public static Autodesk.Revit.DB.Transaction AppendSuffixToName(this Autodesk.Revit.DB.Transaction transaction)
        {
            var transactionName = transaction.GetName();
            if (TransactionNameFilter(transactionName))
            {
                transaction.SetName(TransactionNamePrefix(transactionName));
            }
            return transaction;
        }

        public static TransactionGroup AppendSuffixToName(this TransactionGroup transactionGroup)
        {
            var transactionName = transactionGroup.GetName();
            if (TransactionNameFilter(transactionName))
            {
                transactionGroup.SetName(TransactionNamePrefix(transactionName));
            }
            return transactionGroup;
        }

        private static bool TransactionNameFilter(string text)
        {
            // Case-insensitive invariant-culture search; a name that contains ToolPrefix anywhere
            // is left unchanged.
            return text.IndexOf(ToolPrefix, StringComparison.InvariantCultureIgnoreCase) == -1;
        }


        #endregion
    }
}
