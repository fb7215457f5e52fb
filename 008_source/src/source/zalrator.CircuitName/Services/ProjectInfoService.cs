using Autodesk.Revit.DB;

namespace zalrator.CircuitName.Services
{
    public class ProjectInfoService
    {
        public Element Select(Document document)
        {
            return document.ProjectInformation;
        }
    }
}
