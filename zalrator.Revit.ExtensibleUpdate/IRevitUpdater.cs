using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace zalrator.Revit.ExtensibleUpdate
{
    /// <summary>
    /// An updater that RevitUpdaterBuilder registers in each document where CanRegisterUpdater is true,
    /// with a trigger for ElementFilter and each of ChangeTypes.
    /// </summary>
    public interface IRevitUpdater
    {
        bool CanRegisterUpdater(Document document);
        ICollection<ChangeType> ChangeTypes(Document document);
        ElementFilter ElementFilter();
        void Execute(UpdaterData data);
        void ConfigureSetting(RevitUpdaterSettings config);
    }
}
