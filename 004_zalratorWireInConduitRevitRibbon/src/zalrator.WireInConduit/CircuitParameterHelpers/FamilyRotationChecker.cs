using Autodesk.Revit.DB;
using System.IO;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// FamilyRotationChecker: opens a project's family for editing and keeps it as the template family of the edit folder;
    /// tells whether a family rotates with its component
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

        /// <summary>
        /// Whether the (tag) family turns with the element it is on: its "Rotate with component" parameter is on
        /// </summary>
        public bool A(Family family)
        {
            return family?.get_Parameter(BuiltInParameter.FAMILY_ROTATE_WITH_COMPONENT)?.AsInteger() == 1;
        }
    }
}
