using Autodesk.Revit.DB;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Revit.Core.GlobalSetting;
using zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class GlobalSettingTests
    {
        [Fact]
        public void GlobalSettingsAreCreatedWrittenAndReadBackWithTheirLimits()
        {
            using (var run = new HostRun())
            {
                run.Model(@"{ ""title"": ""settings"", ""elements"": [] }");
                var document = run.Host.ActiveDocument;
                Assert.Equal(1.0, GlobalSettingConfig.WireLength.Multiply(document));

                GlobalSettingConfig.WireGlobalParameter(document);
                Assert.NotEqual(ElementId.InvalidElementId, GlobalParametersManager.FindByName(document, new WireTagSuffix().Setting.Name));

                using (var transaction = new Transaction(document, "settings"))
                {
                    transaction.Start();
                    new WireTagSuffix().Set(document, "zal rator");
                    Assert.Equal("zalrator", GlobalSettingConfig.WireTag.Suffix(document));
                    Assert.True(GlobalSettingConfig.CheckForZalratorSuffix(document));
                    Assert.Equal("", GlobalSettingConfig.WireTag.Suffix(document));

                    new WireLengthMultiply().Set(document, 3.0);
                    Assert.Equal(1.5, GlobalSettingConfig.WireLength.Multiply(document));
                    Assert.Equal(1.5, new WireLengthMultiply().Get(document));
                    transaction.Commit();
                }
            }
        }
    }
}
