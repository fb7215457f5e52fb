/*
 * Enlarges the connectors of the selected elements and of their family sub-components inside one
 * transaction named "Change Connector Value". Round connectors gain 0.05 in radius, and
 * rectangular or oval connectors gain 0.05 in both width and height, all in Revit's internal feet.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using jalviNo.Extensions;
using System.Linq;

namespace jalviNo.Revit.Command
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandConnectorSetValue : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uidoc = commandData.Application.ActiveUIDocument;
            var document = uidoc.Document;

            // Ids map to elements through document.GetElement, and the list is materialised so the
            // sub-components can be appended to it.
            var elements = uidoc.Selection.GetElementIds().ToElements(document).ToList();

            // Only the direct sub-components of selected family instances are added. An element
            // reached both ways is enlarged twice, so a radius of 0.10 becomes 0.20.
            var elementSub = elements.OfType<FamilyInstance>()
                .SelectMany(e => e.GetSubComponentIds()).ToElements(document).ToList();

            elements.AddRange(elementSub);

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Change Connector Value");

                foreach (var item in elements)
                {
                    foreach (var connector in item.GetConnectors())
                    {
                        // Connectors of any other shape pass through both checks without being
                        // changed.
                        if (connector.Shape == ConnectorProfileType.Round)
                        {
                            connector.SetRadius(connector.Radius + .05);
                        }
                        if (connector.Shape == ConnectorProfileType.Rectangular ||
                            connector.Shape == ConnectorProfileType.Oval)
                        {
                            connector.SetWidth(connector.Width + .05);
                            connector.SetHeight(connector.Height + .05);
                        }
                    }
                }

                transaction.Commit();
            }

            return Result.Succeeded;
        }
    }
}
