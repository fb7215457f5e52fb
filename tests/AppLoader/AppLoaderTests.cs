using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.UI;
using zalrator.AppLoader.Services;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.AppLoader
{
    public class AppLoaderTests
    {
        static ExternalCommandData CommandData(HostRun run) =>
            (ExternalCommandData)typeof(ExternalCommandData).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0].Invoke(new object[] { run.Host.UIApplication });

        static string CopyOfConsoleExample()
        {
            Assert.NotNull(typeof(RevitAddin.ConsoleExample.Revit.App).Assembly);
            var folder = Path.Combine(Path.GetTempPath(), $"addin-{Guid.NewGuid():N}");
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "RevitAddin.ConsoleExample.dll");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RevitAddin.ConsoleExample.dll"), file);
            return file;
        }

        [Fact]
        public void ManagerLoadsListsRunsAndReloadsAnAddInWhenItChanges()
        {
            var console = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(console);
            try
            {
                using (var run = new HostRun())
                {
                    CommandService.UIControlledApplication = run.Host.UIControlledApplication;
                    var viewModel = AddInManagerFactory.GetAddInManagerViewModel();
                    var path = CopyOfConsoleExample();

                    AddInManagerFactory.InsertLoadApplicationModelWithPath(path);
                    var application = viewModel.Applications.Single(e => e.Name == "RevitAddin.ConsoleExample");
                    Assert.True(application.IsEnabled);
                    Assert.Equal(new[] { "RevitAddin.ConsoleExample.Revit.Commands.ExceptionCommand", "RevitAddin.ConsoleExample.Revit.Commands.StaticCommand" }, application.Items.Select(e => e.Name));

                    var staticCommand = application.Items[1];
                    viewModel.CommandData = CommandData(run);
                    Assert.Equal(Result.Succeeded, viewModel.Execute(staticCommand));
                    Assert.Equal(Result.Succeeded, viewModel.Execute(staticCommand));
                    Assert.Equal(Result.Failed, viewModel.Execute(application.Items[0]));
                    var loaded = AddInManagerFactory.GetCommandService(path).Assembly;

                    AddInManagerFactory.CommandFactory.RunUpdateCommandServices();
                    Assert.Same(loaded, AddInManagerFactory.GetCommandService(path).Assembly);

                    File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(1));
                    AddInManagerFactory.CommandFactory.RunUpdateCommandServices();
                    Assert.NotSame(loaded, AddInManagerFactory.GetCommandService(path).Assembly);
                    Assert.Equal(Result.Succeeded, viewModel.Execute(viewModel.Applications.Single(e => e.Name == "RevitAddin.ConsoleExample").Items[1]));

                    AddInManagerFactory.CommandFactory.ShutdownCommandServices();
                }
            }
            finally { Console.SetOut(previous); }
            var lines = console.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Where(e => !e.StartsWith("Load")).ToArray();
            Assert.Equal(new[] { "Startup", "Static: 0", "Static: 1", "Shutdown", "Startup", "Update: RevitAddin.ConsoleExample", "Static: 0", "Shutdown" },
                lines.Where(e => !e.Contains(": Succeeded") && !e.Contains(": Failed")));
        }

        [Fact]
        public void AnAssemblyWhoseTypesCannotBeReadListsTheTypeErrorCommand()
        {
            using (var run = new HostRun())
            {
                var path = CopyOfConsoleExample();
                var bytes = File.ReadAllBytes(path);
                foreach (var name in new[] { "RevitAPIUI", "RevitAddin.ConsoleExample" })
                {
                    var text = System.Text.Encoding.ASCII.GetBytes(name + "\0");
                    var at = Enumerable.Range(0, bytes.Length - text.Length).First(i => text.Select((b, j) => bytes[i + j] == b).All(e => e));
                    bytes[at + name.Length - 1] = (byte)'X';
                }
                File.WriteAllBytes(path, bytes);

                var viewModel = AddInManagerFactory.GetAddInManagerViewModel();
                AddInManagerFactory.InsertLoadApplicationModelWithPath(path);
                var command = viewModel.Applications.Single(e => e.Name == "RevitAddin.ConsoleExamplX").Items.Single();
                Assert.Equal(typeof(zalrator.AppLoader.Command.Errors.CommandTypeError).FullName, command.Name);
                viewModel.CommandData = CommandData(run);
                Assert.Equal(Result.Succeeded, viewModel.Execute(command));
                AddInManagerFactory.CommandFactory.RemoveCommandService("RevitAddin.ConsoleExamplX");
            }
        }

        [Fact]
        public void DotnetTemplateHelpGivesTheOptionsWithTypesAndDefaults()
        {
            var help = "Opções:\n  -C|--Company  Set Project Company PropertyGroup\n                string - Optional\n                Padrão: Company\n\n" +
                "  -L|--License  Set Project License MIT\n                bool - Optional\n                Padrão: true\n";
            var options = zalrator.AppLoader.ViewModels.OptionsViewModel.ViewModel;
            options.Models.Clear();
            foreach (var model in new SolutionDotnetService("Revit").DecodeOptionsWithoutRegex(help))
                options.Models.Add(model);
            options.Set("zalrator", "Jordan");

            Assert.Equal(new[] { "Company", "License" }, options.Models.Select(e => e.Name));
            Assert.Equal(new[] { typeof(string), typeof(bool) }, options.Models.Select(e => e.Type));
            Assert.Equal(new object[] { "zalrator", true }, options.Models.Select(e => e.Value));
            Assert.Equal("Set Project License MIT", options.Models[1].Description);
        }
    }
}
