/*
 * Removes unused types from one family in the active project document and then reloads that
 * family. The family is the one whose name TextResources.GetLabelOne returns. Run stops for family
 * documents and for unlicensed sessions. Otherwise it first deletes every type of that family that
 * no IndependentTag uses, and only then reloads the family through FamilyLoadService. Each method
 * reads the active document from the stored UIApplication when it is called, so no document
 * reference is kept between calls.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Revit.Services;
using System.Linq;

namespace CircuitParameterHelpers
{
    internal class FamilyMaintenance
    {
        /// <summary>
        /// Held so that each method can fetch whichever document is active at call time.
        /// </summary>
        private UIApplication UiApplication;
        /// <summary>
        /// FamilyMaintenance
        /// </summary>
        /// <param name="uiapp"></param>
        public FamilyMaintenance(UIApplication uiapp)
        {
            this.UiApplication = uiapp;
        }

        /// <summary>
        /// Run
        /// </summary>
        public void Run()
        {
            var uiapp = this.UiApplication;
            Document document = uiapp.ActiveUIDocument.Document;
            // Only project documents are processed; in the family editor nothing happens.
            if (document.IsFamilyDocument)
                return;
            if (LicenseChecker.IsUnlicensed())
                return;

            // Update FamilySymbols - Wire Types
            DeleteUnusedFamilySymbols();

            // Update Family - ReLoad Family
            ReloadFamily();
        }

        /// <summary>
        /// ReloadFamily
        /// </summary>
        public void ReloadFamily()
        {
            Document document = this.UiApplication.ActiveUIDocument.Document;
            var familyName = TextResources.GetLabelOne();
            FamilyLoadService familyLoadService = new FamilyLoadService();
            // A null result from ReLoadFamily is counted as failure and produces the not-found
            // message below.
            bool success = familyLoadService.ReLoadFamily(document, familyName, true) != null;
            if(success is false)
            Log.Show($"Wire FamilyDocument with name '{familyName}' not found.", "Update", favorite: false);
        }

        /// <summary>
        /// DeleteUnusedFamilySymbols - Delete FamilySymbols without IndependentTag instances.
        /// </summary>
        public void DeleteUnusedFamilySymbols()
        {
            // Types to Remove
            Document document = this.UiApplication.ActiveUIDocument.Document;
            var familyName = TextResources.GetLabelOne();
            // The name must match exactly, and only the first matching family collected is used.
            var family = new FilteredElementCollector(document)
                .OfClass(typeof(Family))
                .Where(f => f.Name.Equals(familyName))
                .FirstOrDefault() as Family;
            if (family != null)
            {
                // These are all type ids of the family; each one is a candidate for deletion.
                var symbolIdCollection = family.GetFamilySymbolIds();
                // These type ids are in use by at least one tag and are kept.
                var wireElectricalIdCollection = GetWireElectricalIdCollection();

                // Document.Delete needs an open transaction, so every deletion is grouped into one
                // transaction and committed together.
                using (var transaction = new Transaction(document))
                {
                    transaction.Start($"{family.Name}-FamilySymbol-Delete");
                    foreach (var symbolId in symbolIdCollection)
                    {
                        // For example, if the family has types A, B and C and tags use only A,
                        // then B and C are deleted. If no tag of the family exists, every type is
                        // deleted.
                        if (wireElectricalIdCollection.Contains(symbolId) is false)
                        {
                            document.Delete(symbolId);
                        }
                    }
                    transaction.Commit();
                }
            }
        }
        private System.Collections.Generic.List<ElementId> GetWireElectricalIdCollection()
        {
            Document document = this.UiApplication.ActiveUIDocument.Document;
            var familyName = TextResources.GetLabelOne();

            // A tag is kept only when its type resolves to a FamilySymbol of the named family;
            // types that are not FamilySymbols give null and are filtered out.
            var wireTagCollection = new FilteredElementCollector(document)
                .OfClass(typeof(IndependentTag))
                .Where(e => (document.GetElement(e.GetTypeId()) as FamilySymbol)?.FamilyName == familyName)
                .Cast<IndependentTag>()
                .ToList();

            // Distinct collapses tags that share a type, so five tags of type A yield a single id.
            var wireElectricalIdCollection = wireTagCollection
                .Select(tag => tag.GetTypeId())
                .Distinct()
                .ToList(); ;

            return wireElectricalIdCollection;
        }
    }
}
