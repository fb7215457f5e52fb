/*
 * Lets parameter classes with different value types be created through one common array type.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public interface IGlobalParameter
    {
        /// <summary>
        /// Create Parameter in Document
        /// </summary>
        GlobalParameter Create(Document document);
    }
}
