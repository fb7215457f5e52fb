using Autodesk.Revit.UI;
using System;

namespace zalrator.Revit.ExtensibleIdling.Handler
{
    /// <summary>
    /// Runs an action in Revit API context: Raise makes Revit call Execute with the UIApplication.
    /// </summary>
    public class ExternalEventHandler : IExternalEventHandler
    {
        private readonly Action<UIApplication> action;
        private readonly ExternalEvent externalEvent;

        public ExternalEventHandler(Action<UIApplication> action)
        {
            this.action = action;
            externalEvent = ExternalEvent.Create(this);
        }

        public ExternalEventRequest Raise() => externalEvent.Raise();

        public void Execute(UIApplication app) => action(app);

        public string GetName() => nameof(ExternalEventHandler);
    }
}
