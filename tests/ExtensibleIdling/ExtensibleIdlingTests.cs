using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using zalrator.Revit.ExtensibleIdling;
using zalrator.Revit.ExtensibleIdling.Events;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.ExtensibleIdling
{
    public class ExtensibleIdlingTests
    {
        // Two conduit types (10, 11) and a generic model element (4).
        const string Model = @"{ ""title"": ""Conduits"", ""elements"": [
            { ""id"": 4, ""class"": ""Element"", ""category"": ""OST_GenericModel"", ""name"": ""Box"" },
            { ""id"": 10, ""class"": ""ElementType"", ""category"": ""OST_Conduit"", ""name"": ""EMT"" },
            { ""id"": 11, ""class"": ""ElementType"", ""category"": ""OST_Conduit"", ""name"": ""PVC"" } ] }";

        static readonly ElementFilter Conduits = new ElementCategoryFilter(BuiltInCategory.OST_Conduit);

        static void Change(Document document, string name, Action action)
        {
            using (var transaction = new Transaction(document, name)) { transaction.Start(); action(); transaction.Commit(); }
        }

        static void DeleteInRolledBackGroup(Document document, long id)
        {
            using (var group = new TransactionGroup(document, "Group"))
            {
                group.Start();
                Change(document, "Delete", () => document.Delete(new ElementId(id)));
                group.RollBack();
            }
        }

        static long[] Ids(IEnumerable<ElementId> ids) => ids.Select(i => i.Value).OrderBy(i => i).ToArray();

        [Fact]
        public void DocumentElementServiceRaisesFilteredModifiedAndDeletedWithTheTransactionNames()
        {
            using (var run = new HostRun())
            {
                run.Model(Model);
                var document = run.Host.ActiveDocument;
                var events = new List<string>();
                using (var service = new DocumentElementService(run.Host.UIApplication, Conduits))
                {
                    service.DocumentElementModified += (s, e) => events.Add($"Modified {string.Join(",", Ids(e.GetElementIds()))} {string.Join(",", e.GetTransactionNames())} {e.Operation}");
                    service.DocumentElementDeleted += (s, e) => events.Add($"Deleted {string.Join(",", Ids(e.GetElementIds()))} {string.Join(",", e.GetTransactionNames())}");
                    Change(document, "Rename", () => { document.GetElement(new ElementId(10)).Name = "EMT 2"; document.GetElement(new ElementId(4)).Name = "Box 2"; });
                    Change(document, "Delete", () => document.Delete(new ElementId(11)));
                }
                Change(document, "After dispose", () => document.Delete(new ElementId(10)));
                Assert.Equal(new[] { "Modified 10 Rename TransactionCommitted", "Deleted 11 Delete" }, events);
            }
        }

        [Fact]
        public void DocumentElementServiceRaisesAddedAndAnEmptyModifiedWhenATransactionGroupRollsBack()
        {
            using (var run = new HostRun())
            {
                run.Model(Model);
                var document = run.Host.ActiveDocument;
                var events = new List<string>();
                var service = new DocumentElementService(run.Host.UIControlledApplication, Conduits);
                service.DocumentElementAdded += (s, e) => events.Add($"Added {string.Join(",", Ids(e.GetElementIds()))} {e.Operation}");
                service.DocumentElementModified += (s, e) => events.Add($"Modified {string.Join(",", Ids(e.GetElementIds()))} {e.Operation}");
                DeleteInRolledBackGroup(document, 10);
                Assert.NotNull(document.GetElement(new ElementId(10)));
                Assert.Equal(new[] { "Added 10 TransactionGroupRolledBack", "Modified  TransactionGroupRolledBack" }, events);
            }
        }

        [Fact]
        public void DocumentOpenCloseElementServicePassesOpenedAndClosingOn()
        {
            using (var run = new HostRun())
            {
                var events = new List<string>();
                var service = new DocumentOpenCloseElementService(run.Host.UIApplication);
                service.DocumentOpened += (s, e) => events.Add("Opened " + e.Document.Title);
                service.DocumentClosing += (s, e) => events.Add("Closing " + e.Document.Title + " " + e.Document.IsValidObject);
                run.Model(Model);
                run.Host.ActiveDocument.Close();
                Assert.Equal(new[] { "Opened Conduits", "Closing Conduits True" }, events);
            }
        }

        [Fact]
        public void IdlingDocumentServiceRaisesDocumentChangedWhenTheActiveDocumentSwitches()
        {
            using (var run = new HostRun())
            {
                var documents = new List<Document>();
                var service = new IdlingDocumentService(run.Host.UIControlledApplication);
                service.DocumentChanged += (s, e) => documents.Add(e.GetDocument());
                run.Model(Model);
                var first = run.Host.ActiveDocument;
                run.Host.Idle();
                run.Host.Idle();
                run.Model(Model);
                run.Host.Idle();
                Assert.Equal(new[] { first, run.Host.ActiveDocument }, documents);
                Assert.Same(run.Host.ActiveDocument, service.GetDocument());
            }
        }

        [Fact]
        public void DocumentActiveElementIdServiceTracksTheIdsOfTheActiveDocument()
        {
            using (var run = new HostRun())
            {
                run.Model(Model);
                var document = run.Host.ActiveDocument;
                var args = new List<DocumentActiveElementIdChangedEventArgs>();
                var service = new DocumentActiveElementIdService(run.Host.UIApplication, Conduits);
                service.DocumentActiveElementIdChanged += (s, e) => args.Add(e);
                run.Host.Idle();
                Change(document, "Delete", () => document.Delete(new ElementId(11)));
                DeleteInRolledBackGroup(document, 10);
                run.Model(Model);
                run.Host.Idle();
                var seen = args.Select(e => $"{e.Operation} {string.Join(",", Ids(e.GetElementIds()))} {(e.GetDocument() == document ? 1 : 2)}");
                Assert.Equal(new[] { "Added 10,11 1", "Deleted 11 1", "Deleted 10 1", "Added 10 1", "Modified 10 1", "Deleted 10 2", "Added 10,11 2" }, seen);
            }
        }

        [Fact]
        public void DocumentHashElementIdServiceKeepsTheIdsOfEachDocumentUntilItCloses()
        {
            using (var run = new HostRun())
            {
                run.Model(Model);
                var first = run.Host.ActiveDocument;
                var events = new List<string>();
                var service = new DocumentHashElementIdService(run.Host.UIApplication, Conduits);
                service.DocumentHashElementIdChanged += (s, e) => events.Add($"{e.Operation} {string.Join(",", Ids(e.GetElementIds()))}");
                run.Host.Idle();
                Change(first, "Delete", () => first.Delete(new ElementId(11)));
                run.Model(Model);
                run.Host.Idle();
                first.Close();
                service.Dispose();
                Assert.Equal(new[] { "DocumentCreated 10,11", "DocumentChanged 10,11", "Deleted 11", "DocumentCreated 10,11", "DocumentChanged 10,11", "DocumentRemoved 10", "DocumentRemoved 10,11" }, events);
            }
        }

        [Fact]
        public void IdlingActionServiceRunsOneActionEachIdlingThroughAnExternalEvent()
        {
            using (var run = new HostRun())
            {
                var ran = new List<string>();
                var service = new IdlingActionService(run.Host.UIApplication);
                service.Add(app => ran.Add("first " + (app == run.Host.UIApplication)));
                service.Add(app => ran.Add("second"));
                run.Host.Idle();
                Assert.Equal(new[] { "first True" }, ran);
                run.Host.Idle();
                Assert.Equal(new[] { "first True", "second" }, ran);
            }
        }
    }
}
