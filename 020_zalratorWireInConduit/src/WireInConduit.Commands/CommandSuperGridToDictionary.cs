/*
 * Collects the document's SuperWires and groups their element ids by circuit. It prints the
 * circuit count and the sorted keys to the console, then copies the grouping to the clipboard as
 * JSON. JsonNewtonsoftExtension supplies the JSON conversion through Newtonsoft.Json, and every
 * call uses one shared settings object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    public static class JsonNewtonsoftExtension
    {
        /// <summary>
        /// The property is static and settable, so replacing or changing it affects every later
        /// Serialize, Deserialize, ToJson and FromJson call.
        /// </summary>
        public static Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings { get; set; } = new Newtonsoft.Json.JsonSerializerSettings();

        public static T Deserialize<T>(this string value)
        {
            var result = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value, JsonSerializerSettings);
            return result;
        }
        public static string Serialize(object value)
        {
            var result = Newtonsoft.Json.JsonConvert.SerializeObject(value, JsonSerializerSettings);
            return result;
        }

        public static T FromJson<T>(this string value) => Deserialize<T>(value);
        public static string ToJson(this object value) => Serialize(value);
    }

    [Transaction(TransactionMode.Manual)]
    public class CommandSuperGridToDictionary : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document document = uidoc.Document;
            View activeView = uidoc.ActiveView;

            var selection = uidoc.Selection;


            SuperWires superWires = document.GetSuperWires();

            var map = ToDictionary(superWires);

            Console.WriteLine(map.Count);

            // Keys sort by their string form, so ids 9 and 10 print as "10 9".
            Console.WriteLine(string.Join(" ", map.Keys.OrderBy(e => e.ToString())));

            System.Windows.Clipboard.SetText(map.ToJson());

            return Result.Succeeded;
        }

        private Dictionary<ElementId, HashSet<ElementId>> ToDictionary(SuperWires superWires)
        {
            var groups = new Dictionary<ElementId, HashSet<ElementId>>();

            // GroupBy yields one entry per circuit id, so the dictionary keys are unique.
            Dictionary<ElementId, List<SuperWire>> map = superWires.SuperWireCollection
                .GroupBy(e => e.Circuit.Id)
                .ToDictionary(e => e.Key, f => f.ToList());

            foreach (var item in map)
            {
                var id = item.Key;
                // Element ids from all SuperWires on one circuit merge into a single set. For
                // example, ids {1,2} and {2,3} on circuit 10 give circuit 10 mapped to {1,2,3}.
                var value = new HashSet<ElementId>(item.Value.SelectMany(e => e.ElementIds).Distinct().ToList());
                groups[id] = value;
            }

            return groups;
        }
    }
}
