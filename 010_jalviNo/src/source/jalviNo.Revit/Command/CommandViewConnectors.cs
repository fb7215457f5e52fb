/*
 * Collects every connector of the selected elements into row models and shows them in a
 * DataGridView titled "Connectors". Each row shows the owner's name and id, the connector id, and
 * the origin and Z basis of its coordinate system as text.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using jalviNo.Views.Utils;
using System.Collections.Generic;
using System.Linq;

namespace jalviNo.Revit.Command
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CommandViewConnectors : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uidoc = commandData.Application.ActiveUIDocument;
            var document = uidoc.Document;
            var view = uidoc.ActiveView;
            var selection = uidoc.Selection;

            // This is a lazy query that is enumerated once, inside GetConnectors.
            var elements = uidoc.Selection
                .GetElementIds()
                .Select(id => document.GetElement(id));

            var models = GetConnectors(document, elements);

            new DataGridView("Connectors", models).Show();

            return Result.Succeeded;
        }

        /// <summary>
        /// Rows follow the selection order and, within each element, the element's connector order;
        /// an element without connectors adds no rows.
        /// </summary>
        private IList<ConnectorModel> GetConnectors(Document document, IEnumerable<Element> elements)
        {
            var models = new List<ConnectorModel>();
            foreach (var element in elements)
            {
                foreach (var connector in element.GetConnectors())
                {
                    models.Add(new ConnectorModel(connector));
                }
            }
            return models;
        }

        class ConnectorModel
        {
            /// <summary>
            /// The transform is stored privately so that Origin and Y format it only when the grid
            /// reads them.
            /// </summary>
            Transform CoordinateSystem;
            public ConnectorModel(Connector connector)
            {
                // Gives text such as "OwnerName [123]", joining the owner's name with its element
                // id.
                Name = $"{connector.Owner.Name} [{connector.Owner.Id}]";
                Id = connector.Id;
                CoordinateSystem = connector.CoordinateSystem;
            }
            public string Name { get; }
            public int Id { get; }
            public string Origin => $"{CoordinateSystem.Origin}";
            /// <summary>
            /// The column named Y shows BasisZ, not BasisY.
            /// </summary>
            public string Y => $"{CoordinateSystem.BasisZ}";
        }
    }
}
