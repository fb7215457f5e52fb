// Part of the stand-in for Autodesk Revit: a DataStorage, an element that only holds extensible storage entities.
// JSON: {"class":"DataStorage","name":"..."}
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public partial class DataStorage : Element
    {
        internal DataStorage() { }

        public static DataStorage Create(Document document) => document.CreateElement(new DataStorage());
    }
}
