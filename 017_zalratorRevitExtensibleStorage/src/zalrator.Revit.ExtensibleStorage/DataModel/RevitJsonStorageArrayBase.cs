namespace zalrator.Revit.ExtensibleStorage
{
    /// <summary>
    /// Auto Set [<see cref="RevitJsonStorage{T}.ArrayField"/>] as true
    /// </summary>
    public abstract class RevitJsonStorageArrayBase<T> : RevitJsonStorageBase<T>
    {
        public RevitJsonStorageArrayBase()
            : base()
        {
            // This is set after the inner storage is built but before any schema exists, because
            // the schema is created lazily on the first Load, Save or Reset.
            this.RevitJsonStorage.ArrayField = true;
        }
    }
}
