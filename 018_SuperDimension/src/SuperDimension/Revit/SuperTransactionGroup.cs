/*
 * Uses the same fallback scheme with a TransactionGroup as the first choice and a plain
 * Transaction as the fallback. Each step tries the group and, if that throws, applies to the
 * Transaction. Dispose releases both. Failure handling options are used only on the fallback path,
 * since the group calls here pass none.
 */
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// SuperTransactionGroup
    /// </summary>
    public class SuperTransactionGroup : IDisposable
    {
        private readonly Document document;
        private readonly TransactionGroup transactionGroup;
        private readonly Transaction transaction;

        /// <summary>
        /// SuperTransactionGroup constructor
        /// </summary>
        public SuperTransactionGroup(Document document)
        {
            this.document = document;
            transactionGroup = new TransactionGroup(document);
            transaction = new Transaction(document);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            transactionGroup.Dispose();
            transaction.Dispose();
        }

        /// <summary>
        /// Commit
        /// </summary>
        internal void Commit()
        {
            try { transactionGroup.Commit(); }
            catch { transaction.Commit(); }
        }

        /// <summary>
        /// Commit
        /// </summary>
        internal void Commit(FailureHandlingOptions options)
        {
            // The options reach only the Transaction fallback; the group commit is called without
            // them.
            try { transactionGroup.Commit(); }
            catch { transaction.Commit(options); }
        }

        /// <summary>
        /// RollBack
        /// </summary>
        internal void RollBack()
        {
            try { transactionGroup.RollBack(); }
            catch { transaction.RollBack(); }
        }

        /// <summary>
        /// RollBack
        /// </summary>
        internal void RollBack(FailureHandlingOptions options)
        {
            try { transactionGroup.RollBack(); }
            catch { transaction.RollBack(options); }
        }

        /// <summary>
        /// Start
        /// </summary>
        internal void Start(string name)
        {
            // The group and the fallback transaction share the same name.
            try { transactionGroup.Start(name); }
            catch { transaction.Start(name); }
        }
    }
}
