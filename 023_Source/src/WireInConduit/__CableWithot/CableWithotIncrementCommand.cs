/*
 * Appends a suffix symbol to the comments parameter of every wall in the active view, run as an
 * external event handler inside one transaction.
 */
using Autodesk.Revit.DB;
using System.Linq;

namespace Commands
{
    internal class ParameterSuffixUpdater : zalrator.WireInConduit.Revit.Core.ExternalEvents.Base.ExternalEventBase
    {
        public override void Execute()
        {
            var uiapp = GetUIApplication();
            var doc = uiapp.ActiveUIDocument.Document;


            using Transaction t = new Transaction(doc);
            t.Start(GetName());
            View currentView = doc.ActiveView;

            foreach (Element element in new FilteredElementCollector(doc, currentView.Id).OfCategory(BuiltInCategory.OST_Walls).ToElements().ToList())
            {
                var param = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                if (param is not null)
                {
                    // A null comment concatenates as empty, so a wall without comments gets just
                    // the symbol, and each run appends the symbol again.
                    param.Set(param.AsString() + zalrator.WireInConduit.Properties.Language.Symbol);
                }
            }

            t.Commit();
        }
    }
}
