using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Tests.Support;
using zalrator.WireInConduit.Revit.Command;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using Xunit;

namespace zalrator.Tests.WireInConduit
{
    public class CableSettingTests
    {
        /// <summary>CableSettingCommand changes nothing (its expiry check VersionUtils.IsExpired asks the licence server; under
        /// Mono its worker, which names the WPF window, cannot start); behind the check, the window's view model creates a
        /// cable type and a row writes its tag material name.</summary>
        [Fact]
        public void CableSettingStopsAtTheExpiryCheckAndItsGridCreatesAndEditsCableTypes()
        {
            using (var run = new HostRun("zalrator.WireInConduit.addin"))
            {
                run.Model(@"{ ""title"": ""cables"", ""elements"": [
  { ""id"": 1, ""class"": ""ConductorMaterial"", ""name"": ""Copper"" },
  { ""id"": 2, ""class"": ""CableSize"", ""name"": ""3x2.5"" } ] }");
                var document = run.Host.ActiveDocument;
                Assert.NotEqual(Result.Succeeded, run.Command("zalrator.WireInConduit.Revit.Command.CableSettingCommand"));
                Assert.False(document.IsModified);

                using (var transaction = new Transaction(document, "shared"))
                {
                    transaction.Start();
                    foreach (var sharedParameter in WireTypeParameters.GetSharedParameters())
                        sharedParameter.Create(document);
                    transaction.Commit();
                }
                var viewModel = new CableSettingCommand.CableSettingViewModel();
                viewModel.CommandCreateCableType.Execute(null);
                var row = viewModel.CableTypes.Single();
                row.TagMaterialName = "CU";
                var cableType = (CableType)document.GetElement(row.GetElementId());
                Assert.Equal("Copper", cableType.GetConductorMaterial().Name);
                Assert.Equal("CU", new SharedTagMaterialName().GetValue(cableType));
                Assert.True(row.CableSizeInfo.CableSizes.Single().Usable);
            }
        }
    }
}
