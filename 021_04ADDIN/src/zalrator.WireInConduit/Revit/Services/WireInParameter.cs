/*
 * Writes each element's wire list into the project parameter named "Wires" and clears that
 * parameter on other elements returned for its binding. The parameter is found through its
 * instance binding. One transaction then sets newline-joined values from the SuperWires dictionary
 * and blanks every remaining element.
 */
using zalrator.WireInConduit.Data;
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
            var dictionary = superWires.Dictionary();

            var service = new ProjectParameterService();
            var instanceElementBindings = service.SelectParameterElementBindings<Autodesk.Revit.DB.InstanceBinding>(document);


            var item = instanceElementBindings.FirstOrDefault(e => document.GetElement(e.Key).Name == ParameterName);
            var parameterElementId = item.Key;
            var binding = item.Value;
            // With no matching binding, FirstOrDefault returns a default pair whose Key is null,
            // so nothing is written.
            if (parameterElementId == null)
                return;

            var parameter = document.GetElement(parameterElementId) as Autodesk.Revit.DB.ParameterElement;


            using (var transaction = new Autodesk.Revit.DB.Transaction(document))
            {
                transaction.Start($"Wires Calculate Parameters");
                // Elements returned for the binding start as candidates for clearing.
                var elementIds = service.Select(document, binding).Select(e => e.Id).ToList();

                foreach (var item2 in dictionary)
                {
                    var elementId = item2.Key;
                    var wires = item2.Value;
                    var element = document.GetElement(elementId);
                    var wiresParameter = element.get_Parameter(parameter.GetDefinition());
                    if(wiresParameter != null)
                    {
                        // For example, wires "W1" and "W2" become "W1\nW2", one per line.
                        var value = string.Join("\n", wires);
                        wiresParameter.Set(value);
                        // Removing the id keeps the second loop from blanking an element that was
                        // just written.
                        elementIds.Remove(elementId);
                    }
                }

                foreach (var elementId in elementIds)
                {
                    var element = document.GetElement(elementId);
                    var wiresParameter = element.get_Parameter(parameter.GetDefinition());
                    if (wiresParameter != null)
                    {
                        // Clears stale values from elements that received no wires in this run.
                        wiresParameter.Set("");
                    }
                }
                
                transaction.Commit();
            }
        }
    }
}
