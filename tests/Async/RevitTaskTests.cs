using System;
using System.Collections.Generic;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Revit.Async.Timeout;
using zalrator.Revit.Async;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.Async
{
    public class RevitTaskTests
    {
        [Fact]
        public void RunCompletesWhenTheHostsIdlingRunsTheEvent()
        {
            using (var run = new HostRun())
            {
                run.Model("{ \"title\": \"Async\", \"elements\": [] }");
                RevitTask.Initialize();
                var title = RevitTask.Run(uiapp => uiapp.ActiveUIDocument.Document.Title);
                var failed = RevitTask.RunAsync(uiapp => { throw new InvalidOperationException("in context"); });
                Assert.False(title.IsCompleted);
                run.Host.Idle();
                Assert.Equal("Async", title.Result);
                Assert.Equal("in context", Assert.IsType<InvalidOperationException>(failed.Exception.InnerException).Message);
            }
        }
    
        [Fact]
        public void TimeoutRunReturnsTheDocumentChangedThatFollowsOrThrowsWhenNoneComes()
        {
            using (var run = new HostRun())
            {
                run.Model("{ \"title\": \"Timeout\", \"elements\": [ { \"id\": 6, \"class\": \"FamilyInstance\", \"category\": \"OST_ElectricalFixtures\" } ] }");
                var changed = RevitTaskTimeout.RunAsync(uiapp =>
                {
                    var document = uiapp.ActiveUIDocument.Document;
                    using (var transaction = new Transaction(document, "circuit"))
                    {
                        transaction.Start();
                        ElectricalSystem.Create(document, new List<ElementId> { new ElementId(6) }, ElectricalSystemType.PowerCircuit);
                        transaction.Commit();
                    }
                });
                run.Host.Idle();
                Assert.Single(changed.Result.GetAddedElementIds(new ElementCategoryFilter(BuiltInCategory.OST_ElectricalCircuit)));
                Assert.Empty(changed.Result.GetAddedElementIds(new ElementCategoryFilter(BuiltInCategory.OST_ElectricalFixtures)));

                var none = RevitTaskTimeout.RunAsync(_ => { }, 50);
                for (var i = 0; i < 100 && !none.IsCompleted; i++) { Thread.Sleep(50); run.Host.Idle(); }
                Assert.IsType<TimeoutException>(Assert.Throws<AggregateException>(() => none.Wait(1000)).InnerException);
            }
        }
    }
}
