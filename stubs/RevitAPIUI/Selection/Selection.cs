// Part of the stand-in for Autodesk Revit: the selection; the host's --select sets it and --pick answers the picks.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element, Edge, Face }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public partial class Selection
    {
        readonly Document document;
        internal Selection(Document document) { this.document = document; }

        public ICollection<ElementId> GetElementIds() =>
            UIHost.Selections.TryGetValue(document, out var ids) ? ids.Where(id => document.GetElement(id) != null).ToList() : new List<ElementId>();

        public void SetElementIds(ICollection<ElementId> ids) => UIHost.Selections[document] = ids.ToList();

        public Reference PickObject(ObjectType objectType) => PickObject(objectType, null, null);
        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType, null, statusPrompt);
        public Reference PickObject(ObjectType objectType, ISelectionFilter filter) => PickObject(objectType, filter, null);
        public Reference PickObject(ObjectType objectType, ISelectionFilter filter, string statusPrompt)
        {
            while (UIHost.Picks.Count > 0)
            {
                var element = document.GetElement(UIHost.Picks.Dequeue());
                if (element != null && (filter == null || filter.AllowElement(element)))
                    return new Reference(element);
            }
            throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
        }

        public IList<Reference> PickObjects(ObjectType objectType) => PickObjects(objectType, null, null);
        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt) => PickObjects(objectType, null, statusPrompt);
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter filter) => PickObjects(objectType, filter, null);
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter filter, string statusPrompt)
        {
            var references = new List<Reference>();
            while (UIHost.Picks.Count > 0)
            {
                var element = document.GetElement(UIHost.Picks.Dequeue());
                if (element != null && (filter == null || filter.AllowElement(element)))
                    references.Add(new Reference(element));
            }
            if (references.Count == 0) throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
            return references;
        }
    }
}
