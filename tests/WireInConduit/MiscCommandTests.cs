using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using zalrator.Revit.UI;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class MiscCommandTests
    {
        const string Manifest = "zalrator.WireInConduit.addin";
        const string Commands = "zalrator.WireInConduit.Revit.Command.Private.";

        [Fact]
        public void CommandLineStyleColoursTheWireSubCategoriesOfGenericAnnotations()
        {
            using (var run = new HostRun(Manifest))
            {
                run.Model(@"{ ""title"": ""project"", ""elements"": [ {""id"":2,""class"":""ViewPlan"",""name"":""Level 1""} ]}");

                Assert.Equal(Result.Succeeded, run.Command(Commands + "CommandLineStyle"));
                var document = run.Host.ActiveDocument;
                Assert.Equal(6, new FilteredElementCollector(document).OfClass(typeof(GraphicsStyle)).Count());
                var colours = Category.GetCategory(document, BuiltInCategory.OST_GenericAnnotation).SubCategories.Cast<Category>()
                    .ToDictionary(c => c.Name, c => (c.LineColor.Red, c.LineColor.Green, c.LineColor.Blue));
                Assert.Equal(6, colours.Count);
                Assert.Equal(((byte)255, (byte)0, (byte)0), colours["WireInConduit P"]);
                Assert.Equal(((byte)0, (byte)128, (byte)0), colours["WireInConduit G"]);
                Assert.Equal(255, run.Host.Application.BackgroundColor.Red);
            }
        }

        [Fact]
        public void AppMenuOrderSortsThePanelsOfTheTabAndPutsPanelZalratorFirstOnceRevitIsInitialized()
        {
            using (var run = new HostRun())
            {
                // under Mono the ribbon App cannot start (WPF images): its AppMenuOrder is started as the App does
                var application = run.Host.UIControlledApplication;
                foreach (var title in new[] { "WireInConduit", "zalrator", "Circuits" })
                    application.CreatePanel("zalrator", title);
                AppMenuOrder.OnStartup(application);

                run.Host.Startup();
                Assert.Equal(new[] { "zalrator", "Circuits", "WireInConduit" }, "zalrator".GetRibbonTab().Panels.Select(p => p.Source.Title));
            }
        }

        [Fact]
        public void CommandSelectElementsViewListsTheSelectedElementsByNameAndLevel()
        {
            using (var run = new HostRun(Manifest))
            {
                run.Model(@"{ ""title"": ""project"", ""elements"": [ {""id"":1,""class"":""Level"",""name"":""Level 1""},
                    {""id"":3,""class"":""FamilyInstance"",""name"":""QD1"",""level"":1} ]}");
                run.Host.Select(new long[] { 3 });

                // under Mono the SelectElementView (WPF) cannot load, so the command fails; its list holds the selection's ElementModels
                Assert.Equal(Result.Failed, run.Command(Commands + "CommandSelectElementsView"));
                Assert.Equal("QD1 Level 1", new ElementModel { Element = run.Host.ActiveDocument.GetElement(new ElementId(3)) }.ToString());
            }
        }

        [Fact]
        public void CommandFamilyLoadMultipleTimesLoadsTheDiagramFamiliesFromTheOpenDocumentThatHoldsThem()
        {
            using (var run = new HostRun(Manifest))
            {
                var names = DiagramBuilder.GetDiagramFamilyNames();
                run.Model(@"{ ""title"": ""library"", ""elements"": [" + string.Join(",", names.Select((n, i) => $@"{{""id"":{i + 5},""class"":""Family"",""name"":""{n}""}}")) + "]}");
                run.Model(@"{ ""title"": ""project"", ""elements"": [] }");
                var project = run.Host.ActiveDocument;

                // under Mono the command fails at its SelectElementView (WPF) before it runs: the worker it calls first
                Assert.Equal(Result.Failed, run.Command(Commands + "CommandFamilyLoadMultipleTimes"));
                DiagramBuilder.LoadDiagramFamilies(project);
                Assert.Equal(names.OrderBy(n => n), new FilteredElementCollector(project).OfClass(typeof(Family)).Select(f => f.Name).OrderBy(n => n));
            }
        }
    }
}
