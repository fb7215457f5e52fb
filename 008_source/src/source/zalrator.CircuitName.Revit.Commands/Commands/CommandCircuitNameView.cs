using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.CircuitName.Models;
using zalrator.CircuitName.Services;
using System;
using System.Linq;

namespace zalrator.CircuitName.Revit.Commands
{
    /// <summary>
    /// Shows the classification and panel tables; their edits are kept when the window is closed with OK.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CommandCircuitNameView : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var document = commandData.Application.ActiveUIDocument.Document;

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Circuit Name");

                var view = new Views.CircuitNameView { DataContext = CreateModel(document) };
                if (view.ShowDialog() == true)
                    transaction.Commit();
                else
                    transaction.RollBack();
            }

            return Result.Succeeded;
        }

        public static CircuitNameModel CreateModel(Document document)
        {
            var model = new CircuitNameModel();
            foreach (var loadClassification in new ElectricalLoadClassificationService().Select(document))
                model.Add(loadClassification);
            foreach (ElectricalSystemType systemType in Enum.GetValues(typeof(ElectricalSystemType)))
                model.Add(document, systemType);
            foreach (CircuitType circuitType in Enum.GetValues(typeof(CircuitType)))
                model.Add(document, circuitType);
            var categories = new ElectricalSystemService().Select(document)
                .SelectMany(e => e.Elements.Cast<Element>())
                .Where(e => e.Category is not null)
                .Select(e => e.Category.BuiltInCategory)
                .Where(e => e != BuiltInCategory.OST_ElectricalEquipment)
                .Distinct();
            foreach (var category in categories)
                model.AddCategory(document, category);
            foreach (var panel in new ElectricalEquipamentService().Select(document))
                model.Add(panel);
            return model;
        }
    }
}
