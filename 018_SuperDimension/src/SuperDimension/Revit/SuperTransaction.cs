/*
 * Pairs a Transaction with a SubTransaction on the same document so callers can use one object for
 * both. Every Start, Commit and RollBack first tries the Transaction and, if that throws, performs
 * the same step on the SubTransaction. Start therefore falls back to a sub-transaction when the
 * Transaction cannot start. Callers Start, then Commit or RollBack, and dispose, which releases
 * both wrapped objects.
 */
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// SuperTransaction
    /// </summary>
    public class SuperTransaction : IDisposable
    {
        private readonly Document document;
        private readonly Transaction transaction;
        private readonly SubTransaction subTransaction;

        /// <summary>
        /// SuperTransaction constructor
        /// </summary>
        public SuperTransaction(Document document)
        {
            this.document = document;
            transaction = new Transaction(document);
            subTransaction = new SubTransaction(document);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            transaction.Dispose();
            subTransaction.Dispose();
        }

        /// <summary>
        /// Commit
        /// </summary>
        internal void Commit()
        {
            // The SubTransaction is committed only when the Transaction commit throws, which
            // presumes the sub-transaction was the one started.
            try { transaction.Commit(); }
            catch { subTransaction.Commit(); }
        }

        /// <summary>
        /// Commit
        /// </summary>
        internal void Commit(FailureHandlingOptions options)
        {
            // The failure options apply only on the Transaction path; the SubTransaction commit
            // takes none.
            try { transaction.Commit(options); }
            catch { subTransaction.Commit(); }
        }

        /// <summary>
        /// RollBack
        /// </summary>
        internal void RollBack()
        {
            try { transaction.RollBack(); }
            catch { subTransaction.RollBack(); }
        }

        /// <summary>
        /// RollBack
        /// </summary>
        internal void RollBack(FailureHandlingOptions options)
        {
            // As with Commit, the options reach only the Transaction; the fallback rolls back the
            // sub-transaction without them.
            try { transaction.RollBack(options); }
            catch { subTransaction.RollBack(); }
        }

        /// <summary>
        /// Start
        /// </summary>
        internal void Start(string name)
        {
            try { transaction.Start(name); }
            catch { subTransaction.Start(); }
        }
    }
}
