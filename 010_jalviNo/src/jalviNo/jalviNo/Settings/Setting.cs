/*
 * Wraps a locally stored SettingModel so callers can read, write or update the conduit settings of
 * a Revit document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using jalviNo.Settings.Models;
using zalrator.IO.FileSetting;
using zalrator.Revit.Async;
using System;
using System.Threading.Tasks;

namespace jalviNo.Settings
{

    /// <summary>
    /// <see cref="Setting"/>
    /// </summary>
    public class Setting
    {
        /// <summary>
        /// Local
        /// </summary>
        public static IFileSettingData<SettingModel> Local { get; } = new FileSettingLocalApplication<SettingModel>();

        public static bool TryGet(Document document, out SettingConduitModel data)
        {
            // TryGet and Set act on Local.Data directly, while Update goes through Local.Update
            // with the model-level Update.
            return Local.Data.TryGet(document, out data);
        }

        public static void Set(Document document, SettingConduitModel data)
        {
            Local.Data.Set(document, data);
        }

        public static void Update(Document document, Action<SettingConduitModel> updataData)
        {
            Local.Update(data => data.Update(document, updataData));
        }

        public static Task Update(Action<SettingConduitModel> updataData)
        {
            // Runs in Revit's API context and applies the change to the active document's entry;
            // the returned task is the queued work.
            return RevitTask.RunAsync(uiapp =>
            {
                var document = uiapp.ActiveUIDocument.Document;
                Update(document, updataData);
            });
        }
    }
}
