using System;
using System.IO;
using Autodesk.Revit.UI;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.ConsoleExample
{
    public class ConsoleExampleTests
    {
        [Fact]
        public void StartupAndShutdownRunDbApplicationsFirstAndLast()
        {
            var run = new HostRun("RevitAddin.ConsoleExample.addin");
            var console = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(console);
            try
            {
                run.Host.Startup();
                run.Host.Shutdown();
            }
            finally { Console.SetOut(previous); }
            Assert.Equal(new[] { "Startup DB", "Startup", "Shutdown", "Shutdown DB" }, console.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void StaticCommandCountsEachRun()
        {
            using (var run = new HostRun("RevitAddin.ConsoleExample.addin"))
            {
                var before = RevitAddin.ConsoleExample.Revit.Commands.StaticCommand.MyProperty;
                Assert.Equal(Result.Succeeded, run.Command("RevitAddin.ConsoleExample.Revit.Commands.StaticCommand"));
                Assert.Equal(Result.Succeeded, run.Command("RevitAddin.ConsoleExample.Revit.Commands.StaticCommand"));
                Assert.Equal(before + 2, RevitAddin.ConsoleExample.Revit.Commands.StaticCommand.MyProperty);
            }
        }

        [Fact]
        public void ExceptionCommandIsReportedAsFailedWithItsMessage()
        {
            using (var run = new HostRun("RevitAddin.ConsoleExample.addin"))
            {
                Assert.Equal(Result.Failed, run.Host.RunCommand("RevitAddin.ConsoleExample.Revit.Commands.ExceptionCommand", out var message));
                Assert.Contains("divide by zero", message, StringComparison.OrdinalIgnoreCase);
                Assert.Contains("Command RevitAddin.ConsoleExample.Revit.Commands.ExceptionCommand: Failed", run.Output.ToString());
            }
        }
    }
}
