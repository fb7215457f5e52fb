using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleStorage;
using zalrator.Revit.ExtensibleStorage.Utils;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.ExtensibleStorage
{
    public class ExtensibleStorageTests
    {
        public class Data
        {
            public string Name { get; set; }
            public ElementId Host { get; set; }
            public Dictionary<ElementId, int> Counts { get; set; }
        }

        const string Model = @"{ ""elements"": [ { ""id"": 2, ""class"": ""ProjectInfo"", ""category"": ""OST_ProjectInformation"" },
            { ""id"": 10, ""class"": ""Element"", ""category"": ""OST_GenericModel"", ""name"": ""Box"" } ] }";

        static RevitJsonStorage<T> Storage<T>(string guid) =>
            new RevitJsonStorage<T>(s => { s.SchemaGuid = new Guid(guid); s.SchemaName = "Test" + guid.Substring(0, 4); }, null);

        static void InTransaction(Document document, Action action)
        {
            using (var t = new Transaction(document, "storage")) { t.Start(); action(); t.Commit(); }
        }

        [Fact]
        public void StorageSavedOnAnElementLoadsBackAfterTheModelIsSavedAndOpenedAgainAndResets()
        {
            using (var run = new HostRun())
            {
                var document = run.Host.OpenModel(run.Model(Model));
                var storage = Storage<Data>("1A000000-0000-0000-0000-000000000001");
                var data = new Data { Name = "routes", Host = new ElementId(10L), Counts = new Dictionary<ElementId, int> { [new ElementId(4L)] = 2 } };
                InTransaction(document, () => storage.Save(document.GetElement(new ElementId(10L)), data));
                var file = Path.Combine(Path.GetTempPath(), $"storage-{Guid.NewGuid():N}.json");
                document.SaveAs(file);

                var element = run.Host.OpenModel(file).GetElement(new ElementId(10L));
                var loaded = storage.Load(element);
                Assert.Equal("routes", loaded.Name);
                Assert.Equal(new ElementId(10L), loaded.Host);
                Assert.Equal(2, loaded.Counts[new ElementId(4L)]);

                InTransaction(element.Document, () => storage.Reset(element));
                Assert.Null(storage.Load(element));
            }
        }

        [Fact]
        public void ArrayStorageUpdatesProjectInformationOfTheDocument()
        {
            using (var run = new HostRun())
            {
                var document = run.Host.OpenModel(run.Model(Model));
                var storage = new RevitJsonStorageArray<List<string>>(s => { s.SchemaGuid = new Guid("1A000000-0000-0000-0000-000000000002"); s.SchemaName = "Array"; });
                InTransaction(document, () => storage.Update(document, list => list.Add("a")));
                InTransaction(document, () => storage.Update(document, list => list.Add("b")));
                Assert.Equal(new[] { "a", "b" }, storage.Load(document.ProjectInformation));
                Assert.Equal(new[] { "a", "b" }, storage.Load(document));
            }
        }

        [Fact]
        public void SaveRolledBackKeepsTheDataBeforeAndSaveNeedsATransaction()
        {
            using (var run = new HostRun())
            {
                var document = run.Host.OpenModel(run.Model(Model));
                var storage = Storage<string>("1A000000-0000-0000-0000-000000000003");
                InTransaction(document, () => storage.Save(document, "first"));
                using (var t = new Transaction(document, "undone")) { t.Start(); storage.Save(document, "second"); t.RollBack(); }
                Assert.Equal("first", storage.Load(document));
                Assert.Throws<Autodesk.Revit.Exceptions.ModificationOutsideTransactionException>(() => storage.Save(document, "third"));
            }
        }

        [Fact]
        public void JsonExtensionRoundTripsElementIdsAlsoAsKeysAndReadsOlderForms()
        {
            var map = new Dictionary<ElementId, ElementId> { [new ElementId(5L)] = new ElementId(6L) };
            Assert.Equal("{\"5\":{\"Value\":6}}", map.ToJson());
            Assert.Equal(new ElementId(6L), map.ToJson().FromJson<Dictionary<ElementId, ElementId>>()[new ElementId(5L)]);
            Assert.Equal(new ElementId(7L), "{\"IntegerValue\":7}".FromJson<ElementId>());
            Assert.Equal(new ElementId(8L), "\"8\"".FromJson<ElementId>());
            Assert.Equal(new ElementId(9L), "9".FromJson<ElementId>());
            Assert.Equal("text", "text".FromJson<string>());
            Assert.Null(new Data { Name = "none" }.ToJson().FromJson<Data>().Counts);
        }
    }
}
