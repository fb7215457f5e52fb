using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// FamilyLoadService: loads the add-in's families (the .rfa files of the bundle) into a document
    /// </summary>
    public class FamilyLoadService
    {
        /// <summary>
        /// Load the family file of that name again (it replaces the family of the document), null when the file is not there
        /// </summary>
        public Family ReLoadFamily(Document document, string familyName, bool overwriteParameterValues)
        {
            var familyPath = LicenseChecker.GetFileService2().GetRevitFilePath(familyName + ".rfa");
            if (familyPath == null) return null;

            using (var transaction = new Transaction(document))
            {
                transaction.Start($"{familyName}-Family-ReLoad");
                document.LoadFamily(familyPath, new OnFamilyLoadOverWrite(overwriteParameterValues), out Family family);
                transaction.Commit();
                return family;
            }
        }

        /// <summary>
        /// Load the families of those names into the document from the other open document that holds the first of them
        /// (over the document's own); <paramref name="loaded"/> is called for each family loaded. The loaded families.
        /// </summary>
        public List<Family> LoadFamilyFromDocument(Document document, Action<Family> loaded, IList<string> familyNames)
        {
            var families = new FamilyLoadOpenDocumentService().LoadFamilyFromDocument(document, familyNames.FirstOrDefault(), familyNames.ToArray());
            foreach (var family in families) loaded?.Invoke(family);
            return families;
        }

        /// <summary>
        /// The family of that name in the document, null when there is none
        /// </summary>
        public Family SelectFamily(Document document, string familyName)
        {
            return new FamilyService().SelectFamily(document, familyName);
        }

        /// <summary>
        /// The family of that name when the document has it with its types, else its family file loaded (null when the file is not there)
        /// </summary>
        public Family LoadFamily(Document document, string familyName, bool overwriteParameterValues)
        {
            var family = new FilteredElementCollector(document)
                .OfClass(typeof(Family))
                .Cast<Family>()
                .FirstOrDefault(f => f.Name == familyName);
            if (family != null && family.GetFamilySymbolIds().Any()) return family;

            return ReLoadFamily(document, familyName, overwriteParameterValues);
        }

        /// <summary>
        /// OnFamilyLoadOverWrite: always load the family again
        /// </summary>
        public class OnFamilyLoadOverWrite : IFamilyLoadOptions
        {
            private readonly bool overwriteParameterValues;

            public OnFamilyLoadOverWrite(bool overwriteParameterValues = true)
            {
                this.overwriteParameterValues = overwriteParameterValues;
            }

            public bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
            {
                overwriteParameterValues = this.overwriteParameterValues;
                return true;
            }

            public bool OnSharedFamilyFound(Family sharedFamily, bool familyInUse, out FamilySource source, out bool overwriteParameterValues)
            {
                source = FamilySource.Family;
                overwriteParameterValues = this.overwriteParameterValues;
                return true;
            }
        }
    }
}
