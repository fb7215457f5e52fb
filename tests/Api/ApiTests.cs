using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading.Tasks;
using zalrator.Revit.Api;
using zalrator.Revit.Api.Commands;
using zalrator.Revit.Api.Revit;
using zalrator.Revit.Api.Services;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.Api
{
    public class ApiTests
    {
        /// <summary>Saves an empty assembly with the given name, version and informational version in a folder and loads it from there.</summary>
        static Assembly AppAssembly(string folder, string name, string version, string informationalVersion)
        {
            Directory.CreateDirectory(folder);
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name) { Version = new Version(version) }, AssemblyBuilderAccess.Save, folder);
            builder.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyInformationalVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { informationalVersion }));
            builder.DefineDynamicModule(name, name + ".dll");
            builder.Save(name + ".dll");
            return Assembly.LoadFile(Path.Combine(folder, name + ".dll"));
        }

        static string TempFolder() => Path.Combine(Path.GetTempPath(), "api-" + Guid.NewGuid().ToString("N"));

        static string Zip(string folder, params (string entry, string text)[] files)
        {
            var zip = Path.Combine(folder, "Update.bundle.zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                foreach (var (entry, text) in files)
                    using (var writer = new StreamWriter(archive.CreateEntry(entry).Open())) writer.Write(text);
            return zip;
        }

        [Fact]
        public void AssemblyExtensionGivesAppVersionAndSemanticVersion()
        {
            var assembly = AppAssembly(TempFolder(), "zalrator.Sample.2024", "1.2.3.0", "1.2.3-beta+4f2c");
            Assert.Equal("zalrator.Sample", assembly.GetApp());
            Assert.Equal("1.2.3", assembly.GetVersion());
            Assert.Equal("1.2.3-beta", assembly.GetSemanticVersion());

            var release = AppAssembly(TempFolder(), "zalrator.Sample.Dev.Local", "2.0.1.0", "2.0.1");
            Assert.Equal("zalrator.Sample", release.GetApp());
            Assert.Equal(release.GetVersion(), release.GetSemanticVersion());

            Assert.True(SemanticVersion.TryParse("v3.4", out var shortVersion));
            Assert.Equal("3.4.0", shortVersion.ToString());
            Assert.False(SemanticVersion.TryParse("1.x.3", out _));
        }

        /// <summary>Serves one request on 127.0.0.1 with the reply; returns the body and headers received.</summary>
        static (string url, Task<(string body, NameValueCollectionLike headers)> received) Serve(int status, string reply, string contentType = "application/json")
        {
            var port = new Random().Next(20000, 40000);
            var listener = new HttpListener();
            var url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(url);
            listener.Start();
            var received = Task.Run(() =>
            {
                var context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                var headers = new NameValueCollectionLike(context.Request.Headers.AllKeys.ToDictionary(k => k, k => context.Request.Headers[k]));
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                listener.Stop();
                return (body, headers);
            });
            return (url, received);
        }

        public class NameValueCollectionLike : System.Collections.Generic.Dictionary<string, string>
        {
            public NameValueCollectionLike(System.Collections.Generic.IDictionary<string, string> d) : base(d, StringComparer.OrdinalIgnoreCase) { }
        }

        [Fact]
        public void RequestClientPostsJsonAndReadsTheReply()
        {
            var (url, received) = Serve(200, "{\"IsValid\":5,\"Message\":\"ok\"}");
            var reply = RequestClient.PostAsync<zalrator.Revit.Api.Models.ApiResponse>(url + "app/v1/check", new { AppId = "zalrator.Sample", AppCount = 2 }).Result;

            Assert.Equal(5, reply.IsValid);
            Assert.Equal("ok", reply.Message);
            var (body, headers) = received.Result;
            Assert.Equal("{\"AppId\":\"zalrator.Sample\",\"AppCount\":2}", body);
            Assert.Equal("CLIENT_ID", headers["zalrator-Client"]);
            Assert.Equal("zalrator.Revit.Api", headers["zalrator-Platform"]);
            Assert.StartsWith("application/json", headers["Content-Type"]);
        }

        [Fact]
        public void RequestClientRaisesOnAnErrorStatusWithTheReplyText()
        {
            var (url, _) = Serve(403, "denied", "text/plain");
            var error = Assert.Throws<AggregateException>(() => RequestClient.PostAsync<zalrator.Revit.Api.Models.ApiResponse>(url, "text").Result);
            Assert.IsType<HttpRequestException>(error.InnerException);
            Assert.Equal("denied", error.InnerException.Message);
        }

        /// <summary>Serves the bytes once on 127.0.0.1; returns the address.</summary>
        static string ServeFile(byte[] bytes, string name)
        {
            var port = new Random().Next(20000, 40000);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(() =>
            {
                var context = listener.GetContext();
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                listener.Stop();
            });
            return $"http://127.0.0.1:{port}/{name}";
        }

        class QueuedRevit : IAppRevit
        {
            public Action<Autodesk.Revit.UI.UIApplication> Action;
            public void InvokeRevit(Action<Autodesk.Revit.UI.UIApplication> action) => Action = action;
        }

        [Fact]
        public void LoadPackageContentsDownloadsTheBundleAndLoadsItInRevit()
        {
            var bytes = File.ReadAllBytes(Zip(Directory.CreateDirectory(TempFolder()).FullName, ("Tool.bundle/PackageContents.xml", "<ApplicationPackage />")));
            var revit = new QueuedRevit();
            new RevitLoadPackageContents(revit).DownloadAndLoadPackageContents(ServeFile(bytes, "Tool.bundle.zip"));
            Assert.NotNull(revit.Action);

            var console = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(console);
            Debugger.On();
            try
            {
                using (var run = new HostRun()) revit.Action(run.Host.UIApplication);
            }
            finally { Debugger.Off(); Console.SetOut(previous); }
            var file = console.ToString().Split(new[] { "LoadPackageContents: " }, StringSplitOptions.None)[1].Trim();
            Assert.EndsWith(Path.Combine("Tool.bundle", "PackageContents.xml"), file);
            Assert.Equal("<ApplicationPackage />", File.ReadAllText(file));

            Assert.Throws<FileNotFoundException>(() => new RevitLoadPackageContents(revit).DownloadAndLoadPackageContents(
                ServeFile(File.ReadAllBytes(Zip(Directory.CreateDirectory(TempFolder()).FullName, ("Other.bundle/readme.txt", "no package"))), "Other.bundle.zip")));
        }

        [Fact]
        public void DownloadCommandUpdatesTheBundleAndDeletesOlderVersions()
        {
            var contents = Path.Combine(TempFolder(), "zalrator.Sample.bundle", "Contents");
            var assembly = AppAssembly(contents, "zalrator.Sample", "1.2.3.0", "1.2.3");
            Directory.CreateDirectory(Path.Combine(contents, "zalrator.Sample.1.0.0"));
            Directory.CreateDirectory(Path.Combine(contents, "zalrator.Sample.1.2.3"));
            File.WriteAllText(Path.Combine(contents, "zalrator.Sample.1.2.2.dll"), "");
            File.WriteAllText(Path.Combine(contents, "zalrator.Sample.2.0.0-beta.dll"), "");
            File.WriteAllText(Path.Combine(contents, "zalrator.Other.1.0.0.dll"), "");
            var zip = Zip(Directory.CreateDirectory(TempFolder()).FullName, ("zalrator.Sample.bundle/PackageContents.xml", "package"), ("zalrator.Sample.bundle/Contents/Sample.addin", "new"));

            Assert.True(new ApiCommandDownload(assembly, null).ExecuteCommand("Download", new object[] { zip }, out var exception));
            Assert.Null(exception);
            Assert.Equal("new", File.ReadAllText(Path.Combine(contents, "Sample.addin")));
            Assert.Equal(new[] { "zalrator.Sample.1.2.3" }, Directory.GetDirectories(contents).Select(Path.GetFileName));
            Assert.Equal(new[] { "Sample.addin", "zalrator.Other.1.0.0.dll", "zalrator.Sample.2.0.0-beta.dll", "zalrator.Sample.dll" },
                Directory.GetFiles(contents).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));

            Assert.False(new ApiCommandDownload(assembly, null).ExecuteCommand("Unknown", new object[0], out exception));
        }

        class SampleApp : IApp
        {
            public string App() => "zalrator.Sample";
            public string AppVersion() => "1.0.0";
        }

        [Fact]
        public void ServerMessagesShowAsBalloonsWithoutTagsAndDotsShowNothing()
        {
            var console = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(console);
            try
            {
                var commands = new[]
                {
                    new zalrator.Revit.Api.Models.ApiResponseCommand { Command = "Message", Parameters = new object[] { " New <b>version</b> ready ", "https://apps.example/sample" } },
                    new zalrator.Revit.Api.Models.ApiResponseCommand { Command = "Message", Parameters = new object[] { ".." } },
                    new zalrator.Revit.Api.Models.ApiResponseCommand { Command = "Download", Parameters = new object[] { "x" } },
                };
                CommandsResponseExtension.ExecuteAsync(commands, new ApiCommandMessage(new SampleApp())).Wait();
            }
            finally { Console.SetOut(previous); }
            Assert.Equal("[Balloon] zalrator.Sample: New version ready https://apps.example/sample" + Environment.NewLine, console.ToString());
        }
    }
}
