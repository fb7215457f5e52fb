using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using zalrator.IO.FileSetting;
using Xunit;

namespace zalrator.Tests.FileSetting
{
    public class ConduitSetting
    {
        public Dictionary<string, ElementId> Types { get; set; } = new Dictionary<string, ElementId>();
    }

    public class FileSettingTests
    {
        [Fact]
        public void UpdateSavesTheDataThatANewSettingReadsBack()
        {
            // A user's LocalApplicationData, under Mono $XDG_DATA_HOME: a temporary folder for this test.
            var home = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
            var previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            try
            {
                var file = Path.Combine(home, "zalrator.Tests", "ConduitSetting.json");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "{ not json");
                IFileSettingData<ConduitSetting> setting = new FileSettingLocalApplication<ConduitSetting>();
                Assert.Empty(setting.Data.Types);
                setting.Update(data => data.Types["Project1"] = new ElementId(42));
                Assert.Equal(new ElementId(42), new FileSettingLocalApplication<ConduitSetting>().Data.Types["Project1"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
                Directory.Delete(home, true);
            }
        }
    }
}
