/*
 * Writes wire lists into a text instance parameter named "Wires". WireCalculateParameters finds
 * the project parameter with that name among the instance bindings. In one transaction it joins
 * each element's values from superWires.Dictionary() with newlines and stores them in the
 * parameter. It then clears the parameter on every other element returned for the binding.
 * Elements lacking the parameter are skipped.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class WireInParameter
    {
        public string ParameterName { get; } = "Wires";

        public void WireCalculateParameters(SuperWires superWires)
        {
            var document = superWires.Document;
            var bind_sw = superWires.Dictionary();

            var projectParameterService = new ProjectParameterService();

            // The name must equal ParameterName exactly; when no binding matches, FirstOrDefault
            // returns a default entry whose key is null.
            var entry = projectParameterService.SelectParameterElementBindings<InstanceBinding>(document)
                .FirstOrDefault(e => document.GetElement(e.Key).Name == ParameterName);

            var parameterElementId = entry.Key;
            var instanceBinding = entry.Value;

            // With no such parameter the method returns before starting a transaction, so nothing
            // changes.
            if (parameterElementId == null) return;

            var parameterElement = document.GetElement(parameterElementId) as ParameterElement;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Wires Calculate Parameters");

                // These ids start as every element projectParameterService.Select returns for the
                // binding; each element written below is removed, so only the rest are cleared
                // afterwards.
                var allElementIds = projectParameterService.Select(document, instanceBinding).Select(e => e.Id).ToList();

                foreach (var item in bind_sw)
                {
                    var elementId = item.Key;
                    var value = item.Value;
                    var parameter = document.GetElement(elementId).get_Parameter(parameterElement.GetDefinition());
                    if(parameter != null)
                    {
                        // Values become one string with one per line, e.g. "W1" and "W2" are
                        // stored as "W1\nW2".
                        var json = string.Join("\n", value);
                        parameter.Set(json);
                        allElementIds.Remove(elementId);
                    }
                }

                foreach (var item in allElementIds)
                {
                    var parameter = document.GetElement(item).get_Parameter(parameterElement.GetDefinition());
                    if (parameter != null)
                    {
                        // Elements without wires get an empty string, so values written earlier do
                        // not stay behind.
                        parameter.Set("");
                    }
                }

                transaction.Commit();
            }
        }
    }
}
