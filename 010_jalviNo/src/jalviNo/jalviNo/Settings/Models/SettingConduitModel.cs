/*
 * Keeps per-document conduit choices (type id, nominal diameter and last-change ticks) in a
 * dictionary keyed by document title, with extension methods to read, write and update entries.
 * Update creates a missing entry, stamps it with the current UTC ticks, applies the caller's
 * change and stores it, then may prune old entries. Pruning runs at most once per process, and
 * only when more than 30 entries exist.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace jalviNo.Settings.Models
{

    public class SettingConduitModel
    {
        public ElementId Id { get; set; }
        public double Diameter { get; set; }
        public long Ticks { get; set; }
    }

    public static class SettingConduitModelExtension
    {
        public static string GetName(Document document)
        {
            // A null document maps to the class name, so every null call shares one entry;
            // documents with the same title also share one.
            return document?.Title ?? nameof(SettingConduitModelExtension);
        }

        public static bool TryGet(this SettingModel model, Document document, out SettingConduitModel data)
        {
            return model.Document.TryGetValue(GetName(document), out data);
        }
        public static void Set(this SettingModel model, Document document, SettingConduitModel data)
        {
            model.Document[GetName(document)] = data;
        }

        public static void Update(this SettingModel model, Document document, Action<SettingConduitModel> updateData)
        {
            if(!TryGet(model, document, out var data))
            {
                data = new SettingConduitModel();
            }
            // Stamping happens on every update, new entry or existing, so Ticks holds the time of
            // the last change.
            UpdateSettingTicks(data);
            updateData?.Invoke(data);
            Set(model, document, data);

            RemoveDocumentTicks(model);
        }

        static void UpdateSettingTicks(this SettingConduitModel data)
        {
            data.Ticks = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Static, so once the first Update has run, later calls skip pruning for the rest of the
        /// process.
        /// </summary>
        static bool RemoveDocumentWithOldTicks = false;
        static void RemoveDocumentTicks(SettingModel model)
        {
            if (RemoveDocumentWithOldTicks) return;
            RemoveDocumentWithOldTicks = true;

            if (model.Document.Count > 30)
            {
                var keysToRemove = new List<string>();
                foreach (var kvp in model.Document)
                {
                    // Example: an entry stamped 100 days ago gives TotalDays 100, above 90, so its
                    // key is removed.
                    var ticks = DateTime.UtcNow.Ticks - kvp.Value.Ticks;
                    var ticksTimeSpan = new TimeSpan(ticks);
                    // Remove data after 3 months
                    if (ticksTimeSpan.TotalDays > 90)
                        keysToRemove.Add(kvp.Key);
                }
                // Keys are collected first because removing from a Dictionary while enumerating it
                // throws.
                foreach (var key in keysToRemove)
                {
                    model.Document.Remove(key);
                }
            }
        }
    }

    public class SettingModel
    {
        public Dictionary<string, SettingConduitModel> Document { get; set; } = new Dictionary<string, SettingConduitModel>();
    }
}
