namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// Using System.Windows.Forms;
    /// </summary>
    public class FilePathService
    {
        public string GetPathFolder(string location)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = location;
            if (folderBrowserDialog.ShowDialog().ToString() != string.Empty)
                location = folderBrowserDialog.SelectedPath;
            return location;
        }
        /// <summary>
        /// PresentationFramework;
        /// </summary>
        public string GetPathDll()
        {
            string location = string.Empty;
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Dll Files (*.dll*)|*.dll*";
            dialog.FilterIndex = 1;
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == true)
            {
                location = dialog.FileName;
            }

            return location;
        }
    }
}
