using System;
using System.IO;

namespace zalrator.WireInConduit.Revit.Keys
{
    /// <summary>
    /// RevitFamily: the add-in's template families (paths relative to the family folder)
    /// </summary>
    public static class RevitFamily
    {
        public const string FAMILY_WireClipConduit = "WireClipConduit.rfa";

        /// <summary>
        /// The folder where the families are edited (created when missing)
        /// </summary>
        public static string GetEditFolder()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "zalrator.WireInConduit", "Edit");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
