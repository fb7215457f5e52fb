using System.Windows.Controls;

namespace zalrator.Windows.Controls.Interfaces
{
    /// <summary>
    /// IDataGridInterface
    /// </summary>
    public interface IDataGridInterface
    {
        /// <summary>
        /// Initialize
        /// </summary>
        void Initialize(DataGrid dataGrid);

        /// <summary>
        /// Dispose
        /// </summary>
        void Dispose(DataGrid dataGrid);
    }
}
