/*
 * Lets a subclass supply its schema settings by overriding one method, and forwards Load, Reset
 * and Save to a wrapped RevitJsonStorage built from them.
 */
using Autodesk.Revit.DB;

namespace zalrator.Revit.ExtensibleStorage
{
    /// <inheritdoc cref="IRevitJsonStorage{T}"/>
    public abstract class RevitJsonStorageBase<T> : IRevitJsonStorage<T>
    {
        protected RevitJsonStorage<T> RevitJsonStorage { get; }

        public RevitJsonStorageBase()
        {
            // The override runs inside this base constructor, before the derived constructor body,
            // so it cannot use state set in that body.
            this.RevitJsonStorage = new RevitJsonStorage<T>(GetRevitSchemaSettings);
        }

        public abstract void GetRevitSchemaSettings(RevitSchemaSettings schemaSettings);

        /// <inheritdoc/>
        public T Load(Element element)
        {
            return this.RevitJsonStorage.Load(element);
        }

        /// <inheritdoc/>
        public void Reset(Element element)
        {
            this.RevitJsonStorage.Reset(element);
        }

        /// <inheritdoc/>
        public void Save(Element element, T data)
        {
            this.RevitJsonStorage.Save(element, data);
        }
    }
}
