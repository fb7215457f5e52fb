// Part of the stand-in for Autodesk Revit: editing a project's family in a family document and loading a family
// document's family into another document (the family is known by its name).
using System;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        public Document EditFamily(Family loadedFamily)
        {
            if (IsModifiable) throw new InvalidOperationException("The document is modifiable: a transaction is open.");
            var familyDocument = new Document(Application, loadedFamily.Name + ".rfa") { IsFamilyDocument = true };
            familyDocument.AddElement(new Family { Name = loadedFamily.Name });
            Application.documents.Add(familyDocument);
            return familyDocument;
        }

        public Family LoadFamily(Document targetDocument, IFamilyLoadOptions familyLoadOptions)
        {
            if (!IsFamilyDocument) throw new InvalidOperationException("The document is not a family document.");
            if (targetDocument.IsModifiable) throw new InvalidOperationException("The target document is modifiable: a transaction is open.");
            var name = OwnerFamily.Name;
            var family = targetDocument.Elements.OfType<Family>().FirstOrDefault(f => f.Name == name);
            if (family != null)
                return familyLoadOptions != null && familyLoadOptions.OnFamilyFound(true, out _) ? family : null;
            using (var transaction = new Transaction(targetDocument, "Load Family"))
            {
                transaction.Start();
                family = targetDocument.CreateElement(new Family { Name = name });
                transaction.Commit();
            }
            return family;
        }
    }
}
