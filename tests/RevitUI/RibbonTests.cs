using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.RevitUI
{
    public class RibbonCommand : IExternalCommand
    {
        public static int Runs;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) { Runs++; return Result.Succeeded; }
    }

    public class OtherCommand : RibbonCommand { }

    public class NeverAvailable : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) => false;
    }

    public class RibbonTests
    {
        [Fact]
        public void CreatePanelAndPushButtonPutAButtonOnTheRibbonThatPressRuns()
        {
            using (var run = new HostRun())
            {
                var application = run.Host.UIControlledApplication;
                var panel = application.CreatePanel("zalrator", "Tools");
                application.CreatePanel("zalrator", "More");
                panel.CreatePushButton<RibbonCommand>()
                    .SetText("Run\rIt").SetToolTip("Runs it").SetLargeImage("Resources/Missing.tiff").SetContextualHelp("https://help.example/");
                panel.CreatePushButton<OtherCommand, NeverAvailable>("Other");
                var runs = RibbonCommand.Runs;

                Assert.Equal(Result.Succeeded, run.Host.Press("zalrator/Tools/Run\rIt", out _));
                Assert.Equal(Result.Cancelled, run.Host.Press("zalrator/Tools/Other", out _));
                Assert.Equal(runs + 1, RibbonCommand.Runs);
                Assert.Equal(new[] { "Tools", "More" }, "zalrator".GetRibbonTab().Panels.Select(p => p.Source.Title));
                Assert.Equal("Runs it", panel.GetRibbonPanel().FindItem("CustomCtrl_%CustomCtrl_%zalrator%Tools%RibbonCommand").ToolTip);
            }
        }

        [Fact]
        public void DescriptionsSetTheButtonsOfSplitAndPulldownButtonsInTheUserLanguage()
        {
            using (var run = new HostRun())
            {
                var panel = run.Host.UIControlledApplication.CreatePanel("zalrator", "Wires");
                panel.CreateSplitButton(panel.NewPushButtonData<RibbonCommand>(), panel.NewPushButtonData<OtherCommand, NeverAvailable>());
                panel.CreatePulldownButton("Debug", panel.NewPushButtonData<RibbonCommand>("Debug run").SetToolTip("debug"));
                RibbonItem acted = null;
                panel.UpdateRibbonDescription(setting =>
                {
                    setting.AddDefault(new RibbonDescription(LanguageType.Unknown) { Help = "https://help.example/" });
                    setting.Add<RibbonCommand>(
                        new RibbonDescription(LanguageType.Unknown) { Text = "Wire\rRun", LargeImage = "Resources/Missing.tiff", Action = item => acted = item },
                        new RibbonDescription(LanguageType.Brazilian_Portuguese) { Text = "Fiação" });
                });

                var buttons = panel.GetItems().OfType<PulldownButton>().SelectMany(p => p.GetItems()).ToList();
                Assert.Equal(new[] { "Wire\rRun", "OtherCommand", "Wire\rRun" }, buttons.Select(b => b.ItemText));
                Assert.All(buttons, b => Assert.Equal("https://help.example/", b.GetContextualHelp().HelpPath));
                Assert.Same(buttons[2], acted);
                Assert.Equal(Result.Succeeded, run.Host.Press("zalrator/Wires/Wire\rRun", out _));
            }
        }

        [Fact]
        public void RemovedPanelLeavesTheRibbonAndPanelsCanStandInAnotherTab()
        {
            using (var run = new HostRun())
            {
                var panel = run.Host.UIControlledApplication.CreatePanel("Circuits");
                panel.CreatePushButton<RibbonCommand>("Rebalance");
                var awPanel = panel.GetRibbonPanel();

                panel.Remove();
                Assert.Equal(Result.Failed, run.Host.Press("Add-Ins/Circuits/Rebalance", out _));

                run.Host.UIControlledApplication.CreatePanel("Schedule", "Load");
                "Schedule".GetRibbonTab().Panels.Add(awPanel);
                Assert.Equal(Result.Succeeded, run.Host.Press("Schedule/Circuits/Rebalance", out _));

                var modify = run.Host.UIControlledApplication.CreatePanel("WireInConduit.Circuit");
                modify.RowLargeStackedItems(modify.CreatePushButton<RibbonCommand>("Move\rUp").SetShowText(false), modify.CreatePushButton<OtherCommand>("Move\rDown"));
                modify.MoveToRibbonTab();
                Assert.Equal(Result.Succeeded, run.Host.Press("Modify/WireInConduit.Circuit/Move\rDown", out _));
                Assert.Equal(2, Assert.IsType<Autodesk.Windows.RibbonRowPanel>(Assert.Single(modify.GetRibbonPanel().Source.Items)).Items.Count);
            }
        }

        [Fact]
        public void PanelsAreOrderedByTitleAndMoved()
        {
            using (var run = new HostRun())
            {
                foreach (var name in new[] { "b", "zalrator", "a" })
                    run.Host.UIControlledApplication.CreatePanel("zalrator", name);
                var tab = "zalrator".GetRibbonTab();
                tab.SetPanelsOrderByTitle();
                Assert.Equal(new[] { "a", "b", "zalrator" }, tab.Panels.Select(p => p.Source.Title));
                tab.Panels.First(p => p.Source.Title == "zalrator").MoveRibbonPanel(0);
                Assert.Equal(new[] { "zalrator", "a", "b" }, tab.Panels.Select(p => p.Source.Title));
            }
        }
    }
}
