// Part of the stand-in for Autodesk Revit: a document holds its elements by id and keeps an undo log for transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        readonly SortedDictionary<long, Element> elements = new SortedDictionary<long, Element>();
        long nextId = 1;
        readonly List<Action> undo = new List<Action>();
        internal readonly HashSet<ElementId> added = new HashSet<ElementId>();
        internal readonly HashSet<ElementId> modified = new HashSet<ElementId>();
        internal readonly HashSet<ElementId> deleted = new HashSet<ElementId>();

        internal Document(Application application, string title, string pathName = "")
        {
            Application = application;
            Title = title;
            PathName = pathName ?? "";
        }

        public Application Application { get; }
        public string Title { get; internal set; }
        public string PathName { get; internal set; }
        public bool IsFamilyDocument { get; internal set; }
        public bool IsLinked { get; internal set; }
        public bool IsReadOnly { get; internal set; }
        public bool IsModified { get; internal set; }
        public bool IsModifiable => OpenTransaction != null;
        public bool IsValidObject => !IsClosed;
        internal bool IsClosed { get; set; }
        internal Transaction OpenTransaction { get; set; }
        public View ActiveView { get; internal set; }
        public ProjectInfo ProjectInformation => Elements.OfType<ProjectInfo>().FirstOrDefault();

        /// <summary>The stand-in's own: every element of the document, in id order.</summary>
        internal IEnumerable<Element> Elements => elements.Values.ToList();

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.Value, out var e) ? e : null;
        public Element GetElement(string uniqueId) => elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);

        public ICollection<ElementId> Delete(ElementId id) => Delete(new[] { id });
        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            EnsureModifiable();
            var result = new List<ElementId>();
            foreach (var id in ids.ToList())
            {
                var element = GetElement(id);
                if (element == null) throw new Exceptions.ArgumentException($"The element {id} does not exist in the document.");
                foreach (var dependent in Dependents(element).ToList())
                    if (!result.Contains(dependent.Id) && !ids.Contains(dependent.Id)) { Remove(dependent); result.Add(dependent.Id); }
                element.OnDelete();
                Remove(element);
                result.Add(id);
            }
            return result;
        }

        /// <summary>Elements that are deleted with the given one: the instances of a type, the entities and sub-elements the parts register.</summary>
        internal virtual IEnumerable<Element> Dependents(Element element) =>
            element is ElementType ? elements.Values.Where(e => e.TypeId == element.Id) : Enumerable.Empty<Element>();

        public void Regenerate() { }
        public void SaveAs(string filepath) { JsonModel.Write(this, filepath); PathName = System.IO.Path.GetFullPath(filepath); IsModified = false; }
        public void Save() { if (PathName != "") SaveAs(PathName); }
        public bool Close() => Close(false);
        public bool Close(bool saveModified) { Application?.CloseDocument(this); IsClosed = true; return true; }
        public override string ToString() => Title;

        /// <summary>The stand-in's own: puts a new element in the document (inside a transaction, or while a model is loaded).</summary>
        internal T AddElement<T>(T element, long id = 0) where T : Element
        {
            if (id == 0) id = nextId;
            nextId = Math.Max(nextId, id + 1);
            element.Id = new ElementId(id);
            element.Document = this;
            if (element.UniqueId == null) element.UniqueId = $"{Guid.NewGuid()}-{id:x8}";
            elements[id] = element;
            Record(() => { elements.Remove(id); element.Document = null; });
            if (OpenTransaction != null) added.Add(element.Id);
            return element;
        }

        internal T CreateElement<T>(T element) where T : Element { EnsureModifiable(); AddElement(element); Created(element); return element; }

        /// <summary>Hook of the parts of the stand-in that act on a new element (bound parameters).</summary>
        partial void Created(Element element);

        void Remove(Element element)
        {
            var id = element.Id.Value;
            elements.Remove(id);
            Record(() => { elements[id] = element; element.Document = this; });
            if (!added.Remove(element.Id)) deleted.Add(element.Id);
            modified.Remove(element.Id);
            element.Document = null;
        }

        internal void EnsureModifiable()
        {
            if (OpenTransaction == null && !Loading)
                throw new Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
        }

        /// <summary>True while the model loader fills the document: no transaction is needed then.</summary>
        internal bool Loading { get; set; }

        internal void Record(Action undoAction) { if (OpenTransaction != null) undo.Add(undoAction); }

        internal void Modified(Element element)
        {
            if (element == null || OpenTransaction == null) return;
            IsModified = true;
            if (!added.Contains(element.Id)) modified.Add(element.Id);
        }

        internal int UndoMark => undo.Count;

        internal void UndoTo(int mark)
        {
            for (var i = undo.Count - 1; i >= mark; i--) undo[i]();
            undo.RemoveRange(mark, undo.Count - mark);
        }

        /// <summary>Hook of the transaction groups: keeps the undo log of a committed transaction.</summary>
        partial void KeepUndo();

        internal void ClearChanges() { KeepUndo(); undo.Clear(); added.Clear(); modified.Clear(); deleted.Clear(); changedParameters.Clear(); }
    }
}
