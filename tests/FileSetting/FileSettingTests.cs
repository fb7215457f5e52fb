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
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "zalrator.Tests", "ConduitSetting.json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{ not json");
            IFileSettingData<ConduitSetting> setting = new FileSettingLocalApplication<ConduitSetting>();
            Assert.Empty(setting.Data.Types);
            setting.Update(data => data.Types["Project1"] = new ElementId(42));
            Assert.Equal(new ElementId(42), new FileSettingLocalApplication<ConduitSetting>().Data.Types["Project1"]);
            File.Delete(file);
        }
    }
}
