/*
 * Merges shared parameters that have the same name and start with "RI". For each name with
 * duplicates, schedule templates and view schedules are moved from the first parameter to the
 * last. The first parameter's values are copied into the last on elements in its instance-bound
 * categories. The first parameter is then deleted. All of this runs inside one transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Services;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class SharedParameterDuplicatedCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;

            ExecuteSharedParameterDuplicated(uiapp);

            return Result.Succeeded;
        }

        private void ExecuteSharedParameterDuplicated(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            View view = uidoc.ActiveView;
            Selection selection = uidoc.Selection;

            var spService = new SharedParameterService();
            // Parameters are grouped by exact name, and the dictionary keys make each name appear
            // once.
            var dictionary = spService.Select(doc)
                .Where(e => e.Name.StartsWith("RI"))
                .GroupBy(e => e.Name)
                .ToDictionary(e => e.Key, f => f.ToList());
            var ptService = new PanelScheduleTemplateService();
            var vsService = new ViewScheduleService();
            var ppService = new ProjectParameterService();
            var viewSchedules = vsService.Select(doc);
            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Update PanelScheduleTemplate");

                foreach (var pair in dictionary)
                {
                    var key = pair.Key;
                    var sharedParameters = pair.Value;
                    // Only the first and last of a group are handled. With three copies A, B and
                    // C, A is merged into C and deleted, while B is left untouched.
                    if (sharedParameters.Count != 1)
                    {
                        var first = sharedParameters.First();
                        var last = sharedParameters.Last();
                        ptService.ReplaceScheduleTemplateAndViewParameter(doc, first.Id, last.Id);
                        foreach (var viewSchedule in viewSchedules)
                            vsService.ReplaceParameter(viewSchedule, first.Id, last.Id);

                        // Values are copied only for instance bindings. Other bindings just have
                        // their references replaced before the delete.
                        var elementBinding = ppService.SelectElementBinding(first);
                        if (elementBinding is InstanceBinding instanceBinding)
                            foreach (var category in instanceBinding.Categories.OfType<Category>())
                                foreach (var element in new FilteredElementCollector(doc).WhereElementIsNotElementType().OfCategoryId(category.Id).ToElements())
                                {
                                    // Despite the names, the value is read from the first
                                    // parameter and written to the last. It is read as a string,
                                    // so AsString is used for storage that is not already a
                                    // string.
                                    var parameterFactoryTo = new ParameterFactory<string>(element, first.GetDefinition());
                                    var parameterFactoryFrom = new ParameterFactory<string>(element, last.GetDefinition());
                                    parameterFactoryFrom.SetValue(parameterFactoryTo.GetValue());
                                }

                        // Deletion comes last so the first parameter's values and references can
                        // still be read and replaced.
                        doc.Delete(first.Id);
                    }
                }
                transaction.Commit();
            }
        }
    }
}
