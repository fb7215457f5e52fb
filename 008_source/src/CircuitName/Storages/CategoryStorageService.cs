/*
 * Keeps one CategoryStorageData object as JSON in extensible storage on the document's project
 * information element. Save, Load and Reset each locate that element first and then hand it to a
 * RevitJsonStorage configured by StorageSchema.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleStorage;
using System;

namespace zalrator.CircuitName.Storages
{
    public class CategoryStorageService
    {
        private readonly zalrator.CircuitName.Services.ProjectInfoService projectInfoService;
        private readonly RevitJsonStorage<CategoryStorageData> revitJsonStorageCategory;

        public CategoryStorageService()
        {
            this.projectInfoService = new Services.ProjectInfoService();
            // StorageSchema is passed as a callback that fills in the schema settings.
            this.revitJsonStorageCategory = new RevitJsonStorage<CategoryStorageData>(StorageSchema, null);
        }

        public void Save(Document document, CategoryStorageData categoryStorageData)
        {
            var projectInfo = this.projectInfoService.Select(document);
            revitJsonStorageCategory.Save(projectInfo, categoryStorageData);
        }

        public CategoryStorageData Load(Document document)
        {
            var projectInfo = this.projectInfoService.Select(document);
            var storageData = revitJsonStorageCategory.Load(projectInfo);
            // Never returns null: when nothing is stored, the caller receives a new empty object.
            return storageData ?? new CategoryStorageData();
        }

        public void Reset(Document document)
        {
            var projectInfo = this.projectInfoService.Select(document);
            revitJsonStorageCategory.Reset(projectInfo);
        }

        /// <summary>
        /// The schema is identified by its GUID, so data saved under this GUID is not read by a
        /// schema with a different GUID.
        /// </summary>
        private void StorageSchema(RevitSchemaSettings schemaSettings)
        {
            schemaSettings.SchemaName = "CategoryStorage";
            schemaSettings.SchemaDocumentation = "CategoryStorage";
            schemaSettings.SchemaGuid = new Guid("630CE311-B5C4-43F8-8679-1BE07436FAE1");

            schemaSettings.VendorId = "ExampleVendor";

            // Public access lets any add-in read and change the stored data.
            schemaSettings.WriteAccessLevel = AccessLevel.Public;
            schemaSettings.ReadAccessLevel = AccessLevel.Public;
        }
    }
}
