/*
 * Runs the diagram step as a Revit external event handler: it takes the active document and the
 * element ids held by the base class, passes them to a new DiagramController, and logs any
 * exception, full text first and then the message, so nothing escapes Execute.
 */
using zalrator.WireInConduit.Revit.Core.Diagram;
using zalrator.WireInConduit.Revit.Core.ExternalEvents.Base;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents
{
    /// <summary>
    /// Creator of diagrams for Revit 
    /// </summary>
    public class ExternalDiagramCreate : ExternalEventBaseElementIds
    {
        public override void Execute()
        {
            try
            {
                var uiapp = GetUIApplication();
                var doc = uiapp.ActiveUIDocument.Document;
                var elementIds = GetElementIds();
                var diagramController = new DiagramController(uiapp);
                diagramController.Execute(doc, elementIds);
            }
            catch (System.Exception e)
            {
                Log.WriteLine($"{e}");
                Log.WriteLine($"{e.Message}");
            }
        }
    }
}
