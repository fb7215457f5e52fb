/*
 * Revit command that opens the family of a selected family instance for editing, passing the
 * wire-clip conduit template path and the edit folder to FamilyRotationChecker.EditFamily.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Keys;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandFamilyEdit : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uidoc = uiapp.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            View activeView = uidoc.ActiveView;
            // Selected elements that are not FamilyInstance are dropped, and only the first
            // remaining instance's family is taken, so with two instances selected the second is
            // ignored.
            var family = uidoc.Selection.GetElementIds()
                .Select(id => doc.GetElement(id))
                .OfType<FamilyInstance>()
                .ToList()
                .Select(e => e.Symbol.Family)
                .ToList()
                .FirstOrDefault();
            // With no family instance in the selection, the command ends as Succeeded without
            // editing anything.
            if (family is null) return Result.Succeeded;

            Console.WriteLine(family.Name);
            var revitFamilyService = new FamilyRotationChecker();
            const string templateFamilyRelativePath = RevitFamily.FAMILY_WireClipConduit;
            var folderPath = RevitFamily.GetEditFolder();

            revitFamilyService.EditFamily(doc, family, folderPath, templateFamilyRelativePath);

            return Result.Succeeded;
        }
    }
}
