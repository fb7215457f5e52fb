/*
 * Caches, per open document, the ids of elements that pass ElementFilter, and reports changes to
 * each cache through DocumentHashElementIdChanged. A document's list is built the first time any
 * handler touches it, by a FilteredElementCollector query that raises DocumentCreated. After that,
 * added and deleted ids patch the list in place, and modified ids are forwarded only for ids
 * already cached. Closing a document, or disposing the service, drops its entry with a
 * DocumentRemoved event. Unlike DocumentActiveElementIdService, it follows every document rather
 * than only the current one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleIdling.Collections;
using zalrator.Revit.ExtensibleIdling.Events;
using zalrator.Revit.ExtensibleIdling.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.ExtensibleIdling
{
    public class DocumentHashElementIdService : DocumentOpenCloseElementService
    {
        public event EventHandler<DocumentElementIdChangedEventArgs> DocumentHashElementIdChanged;

        /// <summary>
        /// Per-document cache of tracked ids; when disposing, entry keys are compared against each
        /// document's GetHashCode.
        /// </summary>
        DocumentHashDictionary DocumentHashElementId = new DocumentHashDictionary();

        /// <summary>
        /// DocumentElementIdService class.
        /// <para>This ElementIdService is for specific one element class type filter like "typeof(Material)" or "ElementCategoryFilter(...)"</para>
        /// <para>You can also do multiples filters. Like "LogicalOrFilter(ElementCategoryFilter(..), ..)"</para>
        /// </summary>
        /// <param name="uiapp"></param>
        /// <param name="elementFilter"></param>
        public DocumentHashElementIdService(UIApplication uiapp, ElementFilter elementFilter)
            : base(uiapp)
        {
            // The wrapped filter drives both the collector query and the base class's filtering of
            // added and modified ids.
            this.ElementFilter = ElementFilterUtils.GenereteNotElementType(elementFilter);
        }

        /// <summary>
        /// DocumentElementIdService class.
        /// </summary>
        /// <param name="application"></param>
        /// <param name="elementFilter"></param>
        public DocumentHashElementIdService(UIControlledApplication application, ElementFilter elementFilter)
            : base(application)
        {
            this.ElementFilter = ElementFilterUtils.GenereteNotElementType(elementFilter);
        }

        /// <summary>
        /// Initialize Document Element Id Service.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.DocumentChanged += IdlingDocumentElementIdService_DocumentChanged;
            this.DocumentElementDeleted += IdlingDocumentElementIdService_DocumentElementDeleted;
            this.DocumentElementModified += IdlingDocumentElementIdService_DocumentElementModified;
            this.DocumentElementAdded += IdlingDocumentElementIdService_DocumentElementAdded;

            // Closing a document removes its cache entry and reports the removal.
            this.DocumentClosing += this.OnDocumentClosing;
        }

        /// <summary>
        /// SelectDocumentElementId
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private IList<ElementId> SelectDocumentElementId(Document document)
        {
            // Returns the cached list. On first use it queries the document, stores the result,
            // raises DocumentCreated with it, and calls itself again so the caller gets the list
            // as held by the dictionary. Callers that add to or remove from the returned list
            // change the cache.
            if (DocumentHashElementId.TryGetValue(document, out List<ElementId> value))
            {
                return value;
            }
            else
            {
                var collector = new FilteredElementCollector(document).
                WherePasses(ElementFilter).
                ToElementIds().
                ToList();

                DocumentHashElementId.Add(document, collector);

                DocumentHashElementIdChanged?.Invoke(this, new DocumentElementIdChangedEventArgs(document, collector, ElementIdOperation.DocumentCreated));
                return SelectDocumentElementId(document);
            }
        }

        /// <summary>
        /// Raises DocumentRemoved only when an entry exists, then returns whether Remove deleted
        /// one.
        /// </summary>
        private bool RemoveDocumentElementId(Document document)
        {
            if (DocumentHashElementId.TryGetValue(document, out List<ElementId> value))
            {
                DocumentHashElementIdChanged?.Invoke(this, new DocumentElementIdChangedEventArgs(document, value, ElementIdOperation.DocumentRemoved));
            }
            return DocumentHashElementId.Remove(document);
        }

        /// <summary>
        /// Lookup for subclasses; unlike SelectDocumentElementId, it never queries the document or
        /// raises events, and returns false for documents not yet cached.
        /// </summary>
        protected bool TryGetDocument(Document document, out List<ElementId> elementIds)
        {
            return DocumentHashElementId.TryGetValue(document, out elementIds);
        }

        private void IdlingDocumentElementIdService_DocumentElementAdded(object sender, DocumentElementChangedEventArgs e)
        {
            var document = e.GetDocument();
            // On the first event for a document, the query already sees the new elements, so the
            // duplicate check below keeps them from being added twice.
            IList<ElementId> ids = SelectDocumentElementId(document);

            var source = e.GetElementIds();
            foreach (var id in source) if (!ids.Contains(id)) ids.Add(id);
            // Every id of the batch is reported, including ones that were already present.
            DocumentHashElementIdChanged?.Invoke(this, new DocumentElementIdChangedEventArgs(document, e.GetElementIds(), ElementIdOperation.Added));
        }

        private void IdlingDocumentElementIdService_DocumentElementModified(object sender, DocumentElementChangedEventArgs e)
        {
            var document = e.GetDocument();
            IList<ElementId> ids = SelectDocumentElementId(document);
            // Only ids already cached are reported; an empty result raises nothing.
            List<ElementId> filteredIds = e.GetElementIds().Where(k => ids.Contains(k)).ToList();
            if (filteredIds.Count == 0) return;
            DocumentHashElementIdChanged?.Invoke(this, new DocumentElementIdChangedEventArgs(document, filteredIds, ElementIdOperation.Modified));
        }

        private void IdlingDocumentElementIdService_DocumentElementDeleted(object sender, DocumentElementChangedEventArgs e)
        {
            var document = e.GetDocument();
            IList<ElementId> ids = SelectDocumentElementId(document);
            List<ElementId> filteredIds = e.GetElementIds().Where(k => ids.Contains(k)).ToList();
            // Removal happens before the empty check; when none of the deleted ids was cached,
            // nothing changes and nothing is raised.
            foreach (ElementId filtered in filteredIds) ids.Remove(filtered);
            if (filteredIds.Count == 0) return;
            DocumentHashElementIdChanged?.Invoke(this, new DocumentElementIdChangedEventArgs(document, filteredIds, ElementIdOperation.Deleted));
        }

        private void IdlingDocumentElementIdService_DocumentChanged(object sender, Events.DocumentChangedEventArgs e)
        {
            // An empty event is skipped; otherwise the document's whole cached list is reported as
            // DocumentChanged, and is created first if needed.
            if (e.IsEmpty) return;

            var document = e.GetDocument();
            IList<ElementId> ids = SelectDocumentElementId(document);
            DocumentHashElementIdChanged?.Invoke(this, new DocumentElementIdChangedEventArgs(document, ids, ElementIdOperation.DocumentChanged));
        }

        private void OnDocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            RemoveDocumentElementId(e.Document);
        }

        protected override void SafeDispose()
        {
            base.SafeDispose();
            RemoveDocumentHashOnDispose();
        }

        private void RemoveDocumentHashOnDispose()
        {
            var uiapp = GetUIApplication();
            if (uiapp != null)
            {
                // ToList takes a snapshot because RemoveDocumentElementId changes the dictionary
                // during the loop. Entries are dropped only when GetUIApplication is non-null and
                // a still-open document has a matching hash; all others stay.
                foreach (var item in DocumentHashElementId.ToList())
                {
                    var hash = item.Key;
                    var document = uiapp.Application.Documents.OfType<Document>().FirstOrDefault(e => e.GetHashCode() == hash);
                    if (document != null)
                    {
                        RemoveDocumentElementId(document);
                    }
                }
            }
        }
    }
}
