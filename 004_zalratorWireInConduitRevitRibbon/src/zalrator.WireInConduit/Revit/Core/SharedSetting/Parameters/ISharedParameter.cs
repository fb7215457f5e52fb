using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public interface ISharedParameter
    {
        /// <summary>
        /// Create or update the shared parameter in the document
        /// </summary>
        bool Create(Document document);
    }
}
