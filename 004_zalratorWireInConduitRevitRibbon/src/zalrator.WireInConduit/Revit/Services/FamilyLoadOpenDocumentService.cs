using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// FamilyLoadOpenDocumentService: loads the add-in's families into a document from another open document that holds them
    /// </summary>
    public class FamilyLoadOpenDocumentService
    {
        private readonly FamilyService familyService = new FamilyService();

        /// <summary>
        /// Find the other open document that holds the family <paramref name="familyName"/> and load each family of
        /// <paramref name="familyNames"/> it holds into <paramref name="document"/> (over the document's own). The loaded families.
        /// </summary>
        public List<Family> LoadFamilyFromDocument(Document document, string familyName, params string[] familyNames)
        {
            var loaded = new List<Family>();
            var documentWithFamily = document.Application.Documents.Cast<Document>()
                .FirstOrDefault(d => d != document && !d.IsFamilyDocument && familyService.SelectFamily(d, familyName) is not null);
            if (documentWithFamily is null)
            {
                Console.WriteLine($"No open document with the family '{familyName}'.");
                return loaded;
            }

            foreach (var name in familyNames)
            {
                var family = familyService.SelectFamily(documentWithFamily, name);
                if (family is null) continue;
                var editDocument = documentWithFamily.EditFamily(family);
                var loadedFamily = editDocument.LoadFamily(document, new FamilyLoadService.OnFamilyLoadOverWrite());
                editDocument.Close(false);
                if (loadedFamily is not null) loaded.Add(loadedFamily);
            }
            return loaded;
        }
    }
}
