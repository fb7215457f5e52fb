/*
 * Holds a SuperWires value and its own Revit external event. Raise queues the event; Revit then
 * calls Execute(UIApplication), which stores the application and runs the parameterless Execute.
 * That method reads the active document and the ids currently selected by the user.
 */
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using System.Linq;

namespace zalrator.WireInConduit
{
    public class ExternalWire : IExternalEventHandler
    {
        UIApplication _app;
        /// <summary>
        /// Bound to this instance in the constructor, so each instance raises its own handler.
        /// </summary>
        ExternalEvent _exEvent;

        public ExternalWire()
        {
            _exEvent = ExternalEvent.Create(this);
        }
        public void Execute(UIApplication app)
        {
            _app = app;
            Execute();
        }
        public string GetName()
        {
            return GetType().Name;
        }

        public void Raise()
        {
            _ = _exEvent.Raise();
        }

        /// <summary>
        /// Set by callers through the property below.
        /// </summary>
        SuperWires _SuperWires;

        public SuperWires SuperWires
        {
            get => _SuperWires;
            set => _SuperWires = value;
        }

        public void Execute()
        {
            var doc = _app.ActiveUIDocument.Document;

            var elements = _app.ActiveUIDocument.Selection.GetElementIds();
            if(elements.Any())
            {

            }
        }
    }
}
