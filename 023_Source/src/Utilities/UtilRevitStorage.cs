/*
 * Finds a DataStorage element by exact name, or creates and names one when none exists. When
 * several share the name, the first one the collector returns is used.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Linq;

namespace CircuitParameterHelpers
{
    internal static class DataStorageExtensions
    {
        public static DataStorage FindDataStorage(this Document document, string name)
        {
            return new FilteredElementCollector(document).OfClass(typeof(DataStorage)).WhereElementIsNotElementType().Cast<DataStorage>().FirstOrDefault(storage => storage.Name == name);
        }
        public static DataStorage GetOrCreateDataStorage(this Document document, string name)
        {
            DataStorage dataStorage = document.FindDataStorage(name);
            if (dataStorage != null) return dataStorage;

            // Creating the element changes the document, so this path needs an open transaction.
            dataStorage = DataStorage.Create(document);
            dataStorage.Name = name;
            return dataStorage;
        }
    }
}
