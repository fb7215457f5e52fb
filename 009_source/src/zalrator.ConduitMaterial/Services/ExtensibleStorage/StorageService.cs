/*
 * Persists ConduitMaterialData on the document's ProjectInformation element through a JSON
 * extensible storage wrapper, so every read, write and reset of the updater switches targets that
 * one element per document.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleStorage;

namespace zalrator.ConduitMaterial.Services.ExtensibleStorage
{
    public class StorageService
    {
        private readonly IRevitJsonStorage<ConduitMaterialData> storage;
        public StorageService()
        {
            this.storage = new RevitJsonStorage<ConduitMaterialData>(ConduitMaterialData.ConfigureSetting);
        }
        private Element GetProjectInformation(Document document)
        {
            return document.ProjectInformation;
        }
        public void SetData(Document document, ConduitMaterialData data)
        {
            var projectInformation = GetProjectInformation(document);
            storage.Save(projectInformation, data);
        }
        /// <summary>
        /// When nothing is stored, a new instance with both switches false is returned instead of
        /// null, so CanRegisterUpdater reads missing data as disabled.
        /// </summary>
        public ConduitMaterialData GetData(Document document)
        {
            var projectInformation = GetProjectInformation(document);
            var materialData = storage.Load(projectInformation);
            if (materialData == null)
                return new ConduitMaterialData();
            return materialData;
        }
        public void ResetData(Document document)
        {
            var element = GetProjectInformation(document);
            storage.Reset(element);
        }
    }
}
