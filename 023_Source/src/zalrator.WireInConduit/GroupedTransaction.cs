/*
 * Runs work in a sub-transaction inside a transaction group. Start opens both, Step counts items,
 * and Finish commits the open transaction and assimilates the group into a single undo entry.
 */
using Autodesk.Revit.DB;

namespace CircuitParameterHelpers
{
    internal class GroupedTransaction
    {
        private readonly Autodesk.Revit.DB.TransactionGroup group;
        private Transaction transaction;

        private int count = 0;

        private Document document;

        public GroupedTransaction(Document doc)
        {
            document = doc;
            group = new Autodesk.Revit.DB.TransactionGroup(document);
            transaction = new Transaction(document);
        }

        public void Start(string name)
        {
            group.Start(name);
            transaction.Start(name);
        }

        public void Step()
        {
            // The count never resets, so steps 1 to 100 commit nothing, and every step from 101 on
            // commits and restarts the transaction.
            if (++count > 100)
            {
                transaction.Commit();
                transaction.Start();
            }
        }

        public TransactionStatus Finish()
        {
            transaction.Commit();
            return group.Assimilate();
        }
    }

}
