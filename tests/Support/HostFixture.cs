using System;
using System.IO;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace zalrator.Tests.Support
{
    /// <summary>Starts the host with the manifests found beside the tests and captures what it prints.</summary>
    public class HostRun : IDisposable
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly Host Host;

        public HostRun(params string[] manifests)
        {
            Host = new Host(Output);
            foreach (var manifest in manifests)
                Host.LoadManifest(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, manifest));
        }

        public Result Command(string fullClassName) => Host.RunCommand(fullClassName, out _);

        public string Model(string json)
        {
            var file = Path.Combine(Path.GetTempPath(), $"model-{Guid.NewGuid():N}.json");
            File.WriteAllText(file, json);
            Host.OpenModel(file);
            return file;
        }

        public void Dispose() => Host.Shutdown();
    }
}
