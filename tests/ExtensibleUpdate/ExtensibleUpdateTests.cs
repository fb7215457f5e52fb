using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleUpdate;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.ExtensibleUpdate
{
    public class UpdaterApp : IExternalApplication
    {
        public static RevitUpdaterBuilder RevitUpdaterBuilder { get; private set; } = new RevitUpdaterBuilder();
        public Result OnStartup(UIControlledApplication application)
        {
            RevitUpdaterBuilder.ConfigureUpdater<CircuitUpdater>().Initialize(application);
            return Result.Succeeded;
        }
        public Result OnShutdown(UIControlledApplication application) { RevitUpdaterBuilder.Dispose(); return Result.Succeeded; }
    }

    class CircuitUpdater : IRevitUpdater
    {
        public static readonly List<string> Runs = new List<string>();
        public bool CanRegisterUpdater(Document document) => !document.IsFamilyDocument;
        public ICollection<ChangeType> ChangeTypes(Document document) => new[] { Element.GetChangeTypeElementAddition(), Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.RBS_ELEC_VOLTAGE)) };
        public ElementFilter ElementFilter() => new ElementCategoryFilter(BuiltInCategory.OST_ElectricalCircuit);
        public void Execute(UpdaterData data) => Runs.Add($"added {string.Join(",", data.GetAddedElementIds())} modified {string.Join(",", data.GetModifiedElementIds())}");
        public void ConfigureSetting(RevitUpdaterSettings config)
        {
            config.UpdaterName = "Circuit";
            config.ChangePriority = ChangePriority.Connections;
            config.UpdaterGuid = new Guid("0F8E3C52-6D1B-4A7E-9C2D-3B4A5E6F7081");
        }
    }

    public class ExtensibleUpdateTests
    {
        static void Commit(Document document, Action action)
        {
            using (var transaction = new Transaction(document, "test"))
            {
                transaction.Start();
                action();
                transaction.Commit();
            }
        }

        [Fact]
        public void UpdaterRunsOnCommitForItsFilterAndChangeTypes()
        {
            var run = new HostRun("ExtensibleUpdate.addin");
            {
                run.Host.Startup();
                run.Model("{ \"title\": \"U\", \"elements\": [ { \"id\": 5, \"class\": \"ElectricalSystem\", \"category\": \"OST_ElectricalCircuit\", \"parameters\": { \"RBS_ELEC_VOLTAGE\": 120.0, \"ALL_MODEL_INSTANCE_COMMENTS\": \"a\" } }, { \"id\": 6, \"class\": \"FamilyInstance\", \"category\": \"OST_ElectricalFixtures\" } ] }");
                var document = run.Host.ActiveDocument;
                var circuit = document.GetElement(new ElementId(5));
                CircuitUpdater.Runs.Clear();
                ElementId added = null;
                Commit(document, () => added = ElectricalSystem.Create(document, new List<ElementId> { new ElementId(6) }, ElectricalSystemType.PowerCircuit).Id);
                Commit(document, () => circuit.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set("b"));
                Commit(document, () => circuit.get_Parameter(BuiltInParameter.RBS_ELEC_VOLTAGE).Set(220.0));
                run.Dispose();
                Commit(document, () => circuit.get_Parameter(BuiltInParameter.RBS_ELEC_VOLTAGE).Set(127.0));
                Assert.Equal(new[] { $"added {added} modified ", "added  modified 5" }, CircuitUpdater.Runs);
            }
        }
    }
}
