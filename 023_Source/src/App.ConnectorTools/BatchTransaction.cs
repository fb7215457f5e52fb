/*
 * Wraps one Revit transaction so a long loop can commit its changes in batches while the user
 * interface stays responsive. Call Start once, then Step once per processed item, then Finish to
 * commit the remainder.
 */
using Autodesk.Revit.DB;

namespace App.ConnectorTools
{
    using System.Diagnostics;

    internal class BatchTransaction
    {
        private Autodesk.Revit.DB.Transaction transaction;

        private int count = 0;

        private readonly int batchSize = 100;

        private Document document;

        private Stopwatch stopwatch;

        public BatchTransaction(Document document, int batchSize = 100)
        {
            this.document = document;
            this.batchSize = batchSize;
            transaction = new Autodesk.Revit.DB.Transaction(document);
        }

        public TransactionStatus Start(string name)
        {
            stopwatch = Stopwatch.StartNew();
            return transaction.Start(name);
        }

        public void Step()
        {
            // With batchSize 100, the open transaction is committed and restarted when the count
            // reaches 100, 200 and so on. A batchSize of zero makes the modulo throw
            // DivideByZeroException.
            if (++count % batchSize == 0)
            {
                transaction.Commit();
                transaction.Start();
            }
            // About once a second at most, pending window messages are pumped and the wait cursor
            // is set again.
            if (stopwatch.ElapsedMilliseconds > 1000)
            {
                stopwatch.Restart();
                System.Windows.Forms.Application.DoEvents();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            }
        }

        public TransactionStatus Finish()
        {
            stopwatch.Stop();
            return transaction.Commit();
        }
    }
}
