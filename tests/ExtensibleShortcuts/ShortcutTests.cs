using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using zalrator.Revit.ExtensibleShortcuts;
using zalrator.Revit.UI;
using zalrator.Tests.RevitUI;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.ExtensibleShortcuts
{
    public class ShortcutTests
    {
        [Fact]
        public void SetShortcutUniqueTakesTheKeysFromOtherCommandsInTheUsersKeyboardShortcuts()
        {
            var previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            var folder = Path.Combine(Path.GetTempPath(), $"shortcuts-{Guid.NewGuid():N}");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            try
            {
                var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "Revit", "Autodesk Revit 2024", "KeyboardShortcuts.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "<Shortcuts><ShortcutItem CommandName=\"Wall\" CommandId=\"ID_OBJECTS_WALL\" Shortcuts=\"WA#4\" /></Shortcuts>");
                using (var run = new HostRun())
                {
                    var button = run.Host.UIControlledApplication.CreatePanel("zalrator", "Wires").CreatePushButton<RibbonCommand>("Wire\rAutomagic");
                    button.GetRibbonItem().SetShortcutUnique("4");
                }
                var items = XDocument.Load(file).Root.Elements("ShortcutItem").ToDictionary(e => (string)e.Attribute("CommandId"), e => (string)e.Attribute("Shortcuts"));
                Assert.Equal("WA", items["ID_OBJECTS_WALL"]);
                Assert.Equal("4", items["CustomCtrl_%CustomCtrl_%zalrator%Wires%RibbonCommand"]);
            }
            finally { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous); }
        }
    }
}
