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
        /// <summary>The saved list of apps lives in the user's application data: the tests keep theirs in a folder of their own.</summary>
        static AppLoaderTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), $"apploader-tests-{Guid.NewGuid():N}"));

        static ExternalCommandData CommandData(HostRun run) =>
            (ExternalCommandData)typeof(ExternalCommandData).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0].Invoke(new object[] { run.Host.UIApplication });

        /// <summary>The manager is static (one per Revit session): each test starts with no apps.</summary>
        static void NoApps()
        {
            AddInManagerFactory.Initialize();
            foreach (var commandService in AddInManagerFactory.CommandFactory.CommandServices)
                AddInManagerFactory.CommandFactory.RemoveCommandService(commandService.Name);
            AddInManagerFactory.GetAddInManagerViewModel().Applications.Clear();
        }

        static string CopyOfConsoleExample()
        {
            Assert.NotNull(typeof(RevitAddin.ConsoleExample.Revit.App).Assembly);
            NoApps();
            var folder = Path.Combine(Path.GetTempPath(), $"addin-{Guid.NewGuid():N}");
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "RevitAddin.ConsoleExample.dll");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RevitAddin.ConsoleExample.dll"), file);
            return file;
        }

        [Fact]
        public void ManagerLoadsListsRunsAndReloadsAnAddInWhenItChanges()
        {
            var path = CopyOfConsoleExample();
            var console = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(console);
            try
            {
                using (var run = new HostRun("zalrator.AppLoader.addin"))
                {
                    run.Host.Startup();
                    var viewModel = AddInManagerFactory.GetAddInManagerViewModel();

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

        [Theory]
        [InlineData("AppLoader", "zalrator.AppLoader.Api")]
        [InlineData("Console", "PresentationFramework")]
        [InlineData("Message Error", "PresentationFramework")]
        [InlineData("New Solution", "cmd.exe")]
        public void ButtonsStopAtTheLicenceCheckWpfOrCmdUnderMono(string button, string reason)
        {
            using (var run = new HostRun("zalrator.AppLoader.addin"))
            {
                run.Host.Startup();
                Assert.Equal(Result.Failed, run.Host.Press("Add-Ins/AppLoader/" + button, out var message));
                Assert.Contains(reason, message);
            }
        }

        [Fact]
        public void TemplateCheckTellsWhetherTheTemplatePackageIsInstalled()
        {
            var packages = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".templateengine", "packages");
            var package = Path.Combine(packages, "zalrator.Revit.Templates.1.2.3.nupkg");
            var root = Path.GetDirectoryName(packages);
            var created = !Directory.Exists(root) ? root : !Directory.Exists(packages) ? packages : null;
            var console = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(console);
            try
            {
                using (var run = new HostRun("zalrator.AppLoader.addin"))
                {
                    Assert.Equal(Result.Succeeded, run.Command("zalrator.AppLoader.Command.Internal.CommandTemplateCheck"));
                    Directory.CreateDirectory(packages);
                    File.WriteAllText(package, "");
                    Assert.Equal(Result.Succeeded, run.Command("zalrator.AppLoader.Command.Internal.CommandTemplateCheck"));
                    Assert.Equal("1.2.3", new TemplateDotnetService().GetPackageInstalledVersion());
                }
            }
            finally
            {
                Console.SetOut(previous);
                File.Delete(package);
                if (created != null) Directory.Delete(created, true);
            }
            Assert.Equal(new[] { "False", "True" }, console.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void NugetMetadataOfALocalReplyGivesTheLastListedStableVersion()
        {
            var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            var port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var listener = new System.Net.HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var reply = System.Threading.Tasks.Task.Run(() =>
            {
                var context = listener.GetContext();
                var body = System.Text.Encoding.UTF8.GetBytes("{ \"items\": [ { \"upper\": \"2.0.0-beta\", \"items\": [" +
                    " { \"catalogEntry\": { \"version\": \"1.0.0\", \"listed\": true } }, { \"catalogEntry\": { \"version\": \"1.1.0\", \"listed\": false } }," +
                    " { \"catalogEntry\": { \"version\": \"2.0.0-beta\", \"listed\": true } } ] } ] }");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            try
            {
                var service = new NugetPackageMetadataService();
                var text = RequestUtils.DownloadString($"http://127.0.0.1:{port}/v3/registration5-semver1/zalrator.revit.templates/index.json");
                var model = typeof(NugetPackageMetadataService).GetMethod("GetMetadataTemplateModel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { text });
                Assert.Equal("1.0.0", typeof(NugetPackageMetadataService).GetMethod("GetLastVersion", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new[] { model }));
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void TheSavedListOfAppsIsLoadedAtStartupAndItsEnabledAppsStart()
        {
            var file = new CommandFileService().FilePath;
            var saved = File.Exists(file) ? File.ReadAllText(file) : null;
            var console = new StringWriter();
            var previous = Console.Out;
            try
            {
                var path = CopyOfConsoleExample();
                using (var run = new HostRun("zalrator.AppLoader.addin"))
                {
                    run.Host.Startup();
                    AddInManagerFactory.InsertLoadApplicationModelWithPath(path);
                    new CommandFileService().Save(AddInManagerFactory.GetAddInManagerViewModel().Applications.Where(e => e.Path == path));
                }
                AddInManagerFactory.CommandFactory.RemoveCommandService("RevitAddin.ConsoleExample");
                AddInManagerFactory.GetAddInManagerViewModel().Applications.Clear();

                Console.SetOut(console);
                using (var run = new HostRun("zalrator.AppLoader.addin"))
                {
                    run.Host.Startup();
                    var application = AddInManagerFactory.GetAddInManagerViewModel().Applications.Single();
                    Assert.Equal(path, application.Path);
                    Assert.True(application.IsEnabled);
                    Assert.Equal(2, application.Items.Count);
                }
            }
            finally
            {
                Console.SetOut(previous);
                if (saved != null) File.WriteAllText(file, saved); else File.Delete(file);
            }
            Assert.Equal(new[] { "Startup", "Shutdown" }, console.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Where(e => !e.StartsWith("Load")));
        }

        [Fact]
        public void TheLoaderContextLoadsEachCopyFromItsBytes()
        {
            var path = CopyOfConsoleExample();
            AssemblyLoaderFactory.ForceToUseContext = true;
            try
            {
                using (var run = new HostRun())
                {
                    var commandService = AddInManagerFactory.GetCommandService(path);
                    var commands = commandService.GetCommands();
                    var loaded = commandService.Assembly;
                    File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(1));
                    commandService.Update();
                    Assert.Equal(commands, commandService.GetCommands());
                    Assert.NotSame(loaded, commandService.Assembly);
                    Assert.Equal("", commandService.Assembly.Location);
                    var message = "";
                    Assert.Equal(Result.Succeeded, commandService.Execute("RevitAddin.ConsoleExample.Revit.Commands.StaticCommand", CommandData(run), ref message, null));
                }
            }
            finally
            {
                AssemblyLoaderFactory.ForceToUseContext = false;
                NoApps();
            }
        }
    }
}
