using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Extensions
{
    public static class UtilTransaction
    {
        /// <summary>
        /// Name the transaction after the add-in, so that Undo shows whose change it is
        /// </summary>
        public static Transaction Rename(this Transaction transaction)
        {
            var name = transaction.GetName();
            if (!name.StartsWith(Prefix))
                transaction.SetName(Prefix + name);
            return transaction;
        }

        private const string Prefix = "WireInConduit: ";
    }
}
