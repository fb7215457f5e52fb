using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class GlobalSettingCommandTests
    {
        [Fact]
        public void GlobalSettingCommandStopsAtTheLicenceCheck()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(@"{ ""title"": ""settings"", ""elements"": [] }");
                var document = run.Host.ActiveDocument;

                // GlobalSettingController checks Api.CheckIsNotFull before it creates the global parameters
                // (under Mono the ApiController cannot load: the command reports the error)
                Assert.NotEqual(Result.Succeeded, run.Command("zalrator.WireInConduit.Revit.Command.GlobalSettingCommand"));
                Assert.Equal(ElementId.InvalidElementId, GlobalParametersManager.FindByName(document, new WireTagSuffix().Setting.Name));
            }
        }
    }
}
