using System;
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
    }
}
