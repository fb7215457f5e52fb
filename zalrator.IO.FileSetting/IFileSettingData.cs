using System;

namespace zalrator.IO.FileSetting
{
    /// <summary>
    /// Settings data kept in a file.
    /// </summary>
    public interface IFileSettingData<T>
    {
        /// <summary>
        /// The data (read from the file, or new when there is none); never null.
        /// </summary>
        T Data { get; }

        /// <summary>
        /// Change the data and save it to the file.
        /// </summary>
        void Update(Action<T> update);
    }
}
