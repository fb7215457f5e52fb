using Autodesk.Revit.DB;

namespace zalrator.Revit.ExtensibleStorage
{
    /// <summary>
    /// Storage of <typeparamref name="T"/> data as Json inside the <see cref="Element"/> extensible storage.
    /// </summary>
    public interface IRevitJsonStorage<T>
    {
        /// <summary>
        /// Load the data stored in the <paramref name="element"/>.
        /// </summary>
        T Load(Element element);

        /// <summary>
        /// Remove the data stored in the <paramref name="element"/>.
        /// </summary>
        void Reset(Element element);

        /// <summary>
        /// Save the <paramref name="data"/> in the <paramref name="element"/>.
        /// </summary>
        void Save(Element element, T data);
    }
}
