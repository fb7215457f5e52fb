using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Linq;

namespace zalrator.WireInConduit.Extensions
{
    /// <summary>
    /// DataStorage elements are looked up by Name. If several share a name, the first one the
    /// collector returns wins.
    /// </summary>
    internal static class UtilDataStorage
    {
        /// <summary>
        /// Gets a <see cref="DataStorage"/> with <paramref name="name"/>
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="name">Name</param>
        public static DataStorage GetDataStorage(this Document doc, string name)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .WhereElementIsNotElementType()
                .Cast<DataStorage>()
                .FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Creates a new <see cref="DataStorage"/> with <paramref name="name"/>
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="name">Name</param>
        public static DataStorage CreateDataStorage(this Document doc, string name)
        {
            // Returns the existing storage instead of creating a second one with the same name.
            // DataStorage.Create changes the document, so it needs an open transaction.
            var dataStorage = doc.GetDataStorage(name);
            if (dataStorage != null)
                return dataStorage;

            dataStorage = DataStorage.Create(doc);
            dataStorage.Name = name;

            return dataStorage;
        }
    }
}
