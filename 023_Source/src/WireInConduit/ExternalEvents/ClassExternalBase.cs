/*
 * Wraps a Revit external event that selects and zooms to a list of element ids once Revit runs the
 * handler. Callers fill the list through the Add methods and then call Raise. Revit later calls
 * Execute(UIApplication), which stores the application and runs the parameterless Execute. That
 * method selects the ids, shows them, then clears the selection. With an empty list it zooms to
 * whatever the user already has selected. The list is kept across raises until Clear is called.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    public class ClassExternalBase : IExternalEventHandler
    {
        /// <summary>
        /// Null until Revit first calls Execute(UIApplication); the parameterless Execute
        /// dereferences it.
        /// </summary>
        UIApplication _app;
        ExternalEvent _exEvent;

        /// <summary>
        /// Kept between raises, so ids added for one request are still shown on the next one unless
        /// Clear runs first.
        /// </summary>
        List<ElementId> _ElementIds = new List<ElementId>();
        public List<ElementId> ElementIds 
        {
            get => _ElementIds;
            set => _ElementIds = value;
        }
        public ClassExternalBase()
        {
            // Each instance owns its own event bound to itself, so Raise on this instance always
            // runs this instance's Execute.
            _exEvent = ExternalEvent.Create(this);
        }
        public void Execute(UIApplication app)
        {
            _app = app;
            // The application is stored before the shared Execute runs, because that method reads
            // only the field.
            Execute();
        }
        public string GetName()
        {
            return GetType().Name;
        }

        public void AddElementIds(List<ElementId> elementIds)
        {
            ElementIds.AddRange(elementIds);
        }
        public void AddElementId(ElementId elementId)
        {
            ElementIds.Add(elementId);
        }
        public void AddElement(Element element)
        {
            ElementIds.Add(element.Id);
        }

        public void Clear()
        {
            ElementIds.Clear();
        }
        public void Raise()
        {
            // The returned request status is discarded; Revit runs Execute later, when it is idle,
            // not during this call.
            _ = _exEvent.Raise();
        }

        public void Execute()
        {
            var doc = _app.ActiveUIDocument.Document;

            using (Transaction transaction = new Transaction(doc, GetName()))
            {
                transaction.Start();
                var activeView = doc.ActiveView;
                transaction.Commit();
            }

            if (ElementIds.Any())
            {
                 // Selecting first and clearing afterwards leaves the user's selection empty once
                 // the view has zoomed to the listed ids.
                 _app.ActiveUIDocument.Selection.SetElementIds(ElementIds);
                _app.ActiveUIDocument.ShowElements(ElementIds);
                _app.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>());
            }
            else if (_app.ActiveUIDocument.Selection.GetElementIds().Any())
            {
                _app.ActiveUIDocument.ShowElements(_app.ActiveUIDocument.Selection.GetElementIds());
            }
        }
    }
}
