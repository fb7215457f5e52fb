using Autodesk.Revit.DB;
using System.IO;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// FamilyRotationChecker: opens a project's family for editing and keeps it as the template family of the edit folder
    /// </summary>
    public class FamilyRotationChecker
    {
        /// <summary>
        /// Open the family in its family document and save it in the folder under the template's relative path
        /// </summary>
        public string EditFamily(Document document, Family family, string folderPath, string templateFamilyRelativePath)
        {
            var path = Path.Combine(folderPath, templateFamilyRelativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var familyDocument = document.EditFamily(family);
            try
            {
                familyDocument.SaveAs(path);
            }
            finally
            {
                familyDocument.Close(false);
            }
            return path;
        }
    }
}
