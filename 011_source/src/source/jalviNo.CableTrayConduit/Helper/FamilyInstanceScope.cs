/*
 * Keeps a placed instance of a family symbol available for the length of a using block, and
 * removes it again if the scope created it. An existing instance is reused and left alone.
 * Otherwise one is placed at the identity transform, inside a temporary transaction when one can
 * be started and without one when starting throws.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.DB;
using System;

namespace CableTrayConduit
{
    /// <summary>
    /// Class to ensure symbol is active for parameter change of visible.
    /// </summary>
    internal class FamilyInstanceScope : IDisposable
    {
        private readonly Autodesk.Revit.DB.Transaction transaction;

        /// <summary>
        /// Set only when the instance was placed without this scope's transaction, which tells
        /// Dispose to delete it explicitly.
        /// </summary>
        private bool ensureFamilyInstance = false;
        public FamilyInstance PlacedInstance { get; private set; }

        public FamilyInstanceScope(FamilySymbol FamilySymbol)
        {
            var document = FamilySymbol.Document;
            this.PlacedInstance = document.GetFirstElement<FamilyInstance>(BuiltInParameter.SYMBOL_ID_PARAM.Filter(FamilySymbol.Id));

            if (this.PlacedInstance is null)
            {
                try
                {
                    transaction = new Transaction(document);
                    transaction.Start("EnsureFamilyType");
                }
                catch
                {
                    transaction = null;
                    ensureFamilyInstance = true;
                }
                // An instance created here is removed in Dispose, so PlacedInstance is usable only
                // inside the scope in that case.
                this.PlacedInstance = document.Create.PlaceFamilyInstance(FamilySymbol);
            }
        }

        public void Dispose()
        {
            if (ensureFamilyInstance)
            {
                try
                {
                    PlacedInstance.Document.Delete(PlacedInstance.Id);
                }
                catch { }
            }
            // Rolling back undoes the placement made under this scope's transaction.
            transaction?.RollBack();
            transaction?.Dispose();
        }
    }
}
