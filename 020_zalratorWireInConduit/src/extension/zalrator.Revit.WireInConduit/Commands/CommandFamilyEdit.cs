/*
 * Takes the family of the first selected family instance and passes it, together with the fixed
 * parameter names "RI_DR_Poles" and "RI_DR_DI_Poles", to
 * FamilyEditService.EditLoadFamilyChangeParameterName.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandFamilyEdit : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document document = uidoc.Document;
            View activeView = uidoc.ActiveView;

            // Selected elements that are not family instances are skipped. With several instances,
            // only the first one the collection yields is used; with none, family is null and the
            // command does nothing.
            var family = uidoc.Selection.GetElementIds()
            .Select(id => document.GetElement(id))
            .OfType<FamilyInstance>()
            .Select(f => f.Symbol.Family).ToList().FirstOrDefault();

            if (family is not null)
            {
                Console.WriteLine(family.Name);
                FamilyEditService familyEditService = new FamilyEditService();
                string current = "RI_DR_Poles";
                string replace = "RI_DR_DI_Poles";
                familyEditService.EditLoadFamilyChangeParameterName(document, family, current, replace);
            }

            return Result.Succeeded;
        }
    }
}
