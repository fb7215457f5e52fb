using Autodesk.Revit.UI.Events;
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace zalrator.Revit.ExtensibleShortcuts
{
    /// <summary>
    /// Keyboard shortcuts of ribbon items, kept in Revit's KeyboardShortcuts.xml of the user (Revit reads it when it starts).
    /// </summary>
    public static class ShortcutExtension
    {
        /// <summary>
        /// Gives the keys to the ribbon item alone: they are taken from any other command that has them.
        /// </summary>
        public static RibbonItem SetShortcutUnique(this RibbonItem ribbonItem, string shortcut)
        {
            var path = GetKeyboardShortcutsPath();
            var document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("Shortcuts"));
            var changed = false;

            XElement shortcutItem = null;
            foreach (var item in document.Root.Elements("ShortcutItem"))
            {
                if ((string)item.Attribute("CommandId") == ribbonItem.Id)
                {
                    shortcutItem = item;
                    continue;
                }
                var keys = GetShortcuts(item);
                if (keys.Remove(shortcut))
                {
                    SetShortcuts(item, keys);
                    changed = true;
                }
            }

            if (shortcutItem is null)
            {
                shortcutItem = new XElement("ShortcutItem",
                    new XAttribute("CommandName", (ribbonItem.Text ?? ribbonItem.Name ?? ribbonItem.Id).Replace("\r", " ").Replace("\n", " ")),
                    new XAttribute("CommandId", ribbonItem.Id));
                document.Root.Add(shortcutItem);
            }
            var shortcuts = GetShortcuts(shortcutItem);
            if (!shortcuts.Contains(shortcut))
            {
                shortcuts.Add(shortcut);
                SetShortcuts(shortcutItem, shortcuts);
                changed = true;
            }

            if (changed)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                document.Save(path);
            }
            return ribbonItem;
        }

        static List<string> GetShortcuts(XElement item)
        {
            return ((string)item.Attribute("Shortcuts") ?? "").Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        static void SetShortcuts(XElement item, List<string> shortcuts)
        {
            item.SetAttributeValue("Shortcuts", shortcuts.Count == 0 ? null : string.Join("#", shortcuts));
        }

        static string GetKeyboardShortcutsPath()
        {
            var versionNumber = new RibbonItemEventArgs().Application.Application.VersionNumber;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Autodesk", "Revit", $"Autodesk Revit {versionNumber}", "KeyboardShortcuts.xml");
        }
    }
}
