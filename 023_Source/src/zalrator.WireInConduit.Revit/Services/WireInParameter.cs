using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services;

public class WireInParameter
{
    public string ParameterName => "WireIn";

    /// <summary>
    /// Sets the configuration parameter values for the specified super wires in the Revit document.
    /// </summary>
    public void WireCalculateParameters(SuperWires superWires)
    {
        var document = superWires.Document;
        var wiresDictionary = superWires.Dictionary();

        // Get the parameter element ID for the configuration parameter
        ProjectParameterService projectParameterService = new ProjectParameterService();
        // Finds the instance-bound project parameter by name. If none exists, the default pair has
        // a null Key and the method returns before opening a transaction.
        var idBinding = projectParameterService.SelectParameterElementBindings<InstanceBinding>(document)
            .FirstOrDefault(d => document.GetElement(d.Key).Name == this.ParameterName);

        var parameterElementId = idBinding.Key;
        var instanceBinding = idBinding.Value;

        if (parameterElementId is null)
            return;

        var parameterElement = document.GetElement(parameterElementId) as ParameterElement;

        // Writes and resets share one transaction: if it is disposed without Commit, none of them
        // persist.
        using (Transaction trans = new Transaction(document))
        {
            trans.Start(nameof(WireInParameter));

            // Every element the binding covers. Elements not written in the first loop are reset
            // to Constant.None, so old values do not linger.
            var elementIds = projectParameterService.Select(document, instanceBinding).Select(d => d.Id).ToList();

            // Iterate through each wire and its configuration values
            foreach (var wireConfigPair in wiresDictionary)
            {
                var wireId = wireConfigPair.Key;
                var wires = wireConfigPair.Value;

                // Get the parameter associated with the configuration
                Element wire = document.GetElement(wireId);
                var parameter = wire.get_Parameter(parameterElement.GetDefinition());

                // Elements that don't carry the parameter are skipped and keep no entry in the
                // reset list handling.
                if (parameter is null) continue;

                // Set the configuration parameter values for the layer
                var joinValues = string.Join(Constant.SuperWireSeparator, wires);
                parameter.Set(joinValues);
                // Removing the ID keeps the reset loop below from overwriting the value just set.
                elementIds.Remove(wireId);
            }

            foreach (var elementId in elementIds)
            {
                Element element = document.GetElement(elementId);
                var parameter = element.get_Parameter(parameterElement.GetDefinition());

                if (parameter is null) continue;

                // Set the configuration parameter values for the layer
                parameter.Set(Constant.None);
            }

            trans.Commit();
        }
    }
}
