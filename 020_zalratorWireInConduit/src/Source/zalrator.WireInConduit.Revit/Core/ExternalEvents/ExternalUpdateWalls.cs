/*
 * External-event handler that appends "x" to the Mark parameter of every wall collected from the
 * active view, all in one transaction named after the class.
 */
using Autodesk.Revit.DB;
using System.Linq;
using zalrator.WireInConduit.Revit.Core.ExternalEvents.Base;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents
{
    internal class ExternalUpdateWalls : ExternalEventBase
    {
        public override void Execute()
        {
            Document document = GetUIApplication().ActiveUIDocument.Document;
            using(Transaction t = new Transaction(document))
            {
                t.Start(GetName());
                var activeView = document.ActiveView;
                var activeViewId = activeView.Id;
                var collector = new FilteredElementCollector(document, activeViewId);
                var walls = collector.OfCategory(BuiltInCategory.OST_Walls).ToElements();
                foreach(var wall in walls.ToList())
                {
                    var parameter = wall.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (parameter != null)
                    {
                        // If the Mark has no value, AsString gives null, and C# concatenation
                        // treats null as empty, so the Mark becomes just "x".
                        var value = parameter.AsString();
                        value += "x";
                        parameter.Set(value);
                    }
                }
                t.Commit();
            }
        }
    }
}
