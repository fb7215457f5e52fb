using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class FamilyCommandTests
    {
        const string Manifest = "zalrator.WireInConduit.addin";
        const string Commands = "zalrator.WireInConduit.Revit.Command.Private.";

        static string[] Families(Document document) =>
            new FilteredElementCollector(document).OfClass(typeof(Family)).Select(f => f.Name).OrderBy(n => n).ToArray();

        [Fact]
        public void CommandFamilyLoadOpenDocumentLoadsTheFamiliesOfTheOpenDocumentThatHoldsThem()
        {
            using (var run = new HostRun(Manifest))
            {
                run.Model(@"{ ""title"": ""library"", ""elements"": [ {""id"":5,""class"":""Family"",""name"":""WireInConduit""},
                    {""id"":6,""class"":""Family"",""name"":""TagInConduit""}, {""id"":7,""class"":""Family"",""name"":""Other""}]}");
                run.Model(@"{ ""title"": ""project"", ""elements"": [ {""id"":5,""class"":""Family"",""name"":""TagInConduit""}]}");
                var project = run.Host.ActiveDocument;

                Assert.Equal(Result.Succeeded, run.Command(Commands + "CommandFamilyLoadOpenDocument"));
                Assert.Equal(new[] { "TagInConduit", "WireInConduit" }, Families(project));
                Assert.Equal(2, run.Host.Application.Documents.Size);
            }
        }

        [Fact]
        public void CommandFamilyEditSavesTheFamilyOfTheSelectedInstanceInTheEditFolder()
        {
            using (var run = new HostRun(Manifest))
            {
                run.Model(@"{ ""title"": ""project"", ""elements"": [ {""id"":1,""class"":""Family"",""name"":""Clip""},
                    {""id"":2,""class"":""FamilySymbol"",""name"":""A"",""family"":1}, {""id"":3,""class"":""FamilyInstance"",""type"":2}]}");
                var path = System.IO.Path.Combine(zalrator.WireInConduit.Revit.Keys.RevitFamily.GetEditFolder(), "WireClipConduit.rfa");
                System.IO.File.Delete(path);
                run.Host.Select(new long[] { 3 });

                Assert.Equal(Result.Succeeded, run.Command(Commands + "CommandFamilyEdit"));
                Assert.Contains("Clip", System.IO.File.ReadAllText(path));
                Assert.Equal(1, run.Host.Application.Documents.Size);
                System.IO.File.Delete(path);
            }
        }
    }
}
