using Autodesk.Revit.DB;
using System;

namespace zalrator.Revit.ExtensibleStorage.Utils
{
    public static class IRevitJsonStorageDocumentExtension
    {
        /// <summary>
        /// Gets <see cref="Document.ProjectInformation"/>, or <see cref="Document.OwnerFamily"/>
        /// </summary>
        internal static Element GetDocumentElement(this Document document)
        {
            // The data lives on ProjectInformation. When that is null, the owner family is used,
            // and a document with neither throws.
            var element = (Element)document.ProjectInformation;
            element = element ?? (Element)document.OwnerFamily;
            element = element ?? throw new InvalidOperationException("The document does not contain Project Information or Owner Family.");
            return element;
        }

        /// <summary>
        /// Update the <see cref="Document"/> storage data based on the <paramref name="dataUpdate"/>.
        /// </summary>
        public static void Update<T>(this IRevitJsonStorage<T> storage, Document document, Action<T> dataUpdate, T defaultValue = default)
        {
            var element = document.GetDocumentElement();
            // The updated value is dropped. Use the Element overload to get it back.
            storage.Update(element, dataUpdate, defaultValue);
        }

        /// <summary>
        /// Reset <see cref="Document"/> storage data.
        /// </summary>
        public static void Reset<T>(this IRevitJsonStorage<T> storage, Document document)
        {
            var element = document.GetDocumentElement();
            storage.Reset(element);
        }

        /// <summary>
        /// Save <see cref="Document"/> storage data.
        /// </summary>
        public static void Save<T>(this IRevitJsonStorage<T> storage, Document document, T data)
        {
            var element = document.GetDocumentElement();
            storage.Save(element, data);
        }

        /// <summary>
        /// Load <see cref="Document"/> storage data.
        /// </summary>
        public static T Load<T>(this IRevitJsonStorage<T> storage, Document document)
        {
            var element = document.GetDocumentElement();
            return storage.Load(element);
        }
    }
}
