/*
 * Loads an element's stored value, falls back to a supplied default or a new instance when nothing
 * is stored, lets the caller change it in place, then saves and returns it.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.Revit.ExtensibleStorage.Utils
{
    public static class IRevitJsonStorageUpdateExtension
    {
        /// <summary>
        /// Update the <see cref="Element"/> storage data based on the <paramref name="dataUpdate"/>.
        /// </summary>
        public static T Update<T>(this IRevitJsonStorage<T> storage, Element element, Action<T> dataUpdate, T defaultValue = default)
        {
            var data = storage.Load(element);

            // Activator.CreateInstance needs a public parameterless constructor on T.
            var response = data is null ? defaultValue ?? Activator.CreateInstance<T>() : data;
            dataUpdate.Invoke(response);

            storage.Save(element, response);

            return response;
        }
    }
}
