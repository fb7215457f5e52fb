using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;

namespace zalrator.CircuitName.Storages
{
    /// <summary>
    /// Abbreviations by category, system type and circuit type, kept in the <see cref="CategoryStorageService"/>.
    /// Set needs an open transaction.
    /// </summary>
    public class CategoryStorageFactory
    {
        private readonly CategoryStorageService categoryStorageService = new CategoryStorageService();

        public string Get(Document document, BuiltInCategory builtInCategory) => Get(categoryStorageService.Load(document).Categories, builtInCategory);
        public string Get(Document document, ElectricalSystemType electricalSystemType) => Get(categoryStorageService.Load(document).SystemTypes, electricalSystemType);
        public string Get(Document document, CircuitType circuitType) => Get(categoryStorageService.Load(document).CircuitTypes, circuitType);

        public void Set(Document document, BuiltInCategory builtInCategory, string value) => Set(document, data => data.Categories, builtInCategory, value);
        public void Set(Document document, ElectricalSystemType electricalSystemType, string value) => Set(document, data => data.SystemTypes, electricalSystemType, value);
        public void Set(Document document, CircuitType circuitType, string value) => Set(document, data => data.CircuitTypes, circuitType, value);

        private static string Get<T>(Dictionary<T, string> values, T key)
        {
            return values.TryGetValue(key, out var value) ? value : "";
        }

        private void Set<T>(Document document, System.Func<CategoryStorageData, Dictionary<T, string>> values, T key, string value)
        {
            var data = categoryStorageService.Load(document);
            value = value?.Trim() ?? "";
            if (value == "") values(data).Remove(key);
            else values(data)[key] = value;
            categoryStorageService.Save(document, data);
        }
    }
}
