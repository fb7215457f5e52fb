/*
 * Merges shared parameters that have the same name and start with a given prefix. For each name
 * with more than one element, references to the first element in panel schedule templates and view
 * schedules are pointed at the last element. Instance values are copied across as strings, and
 * then the first element is deleted. The schedules are collected before a single transaction is
 * opened for all edits.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Services;
using Application = Autodesk.Revit.UI.UIApplication;
using StringTable = global::Resources.StringTable;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class SharedParameterDuplicatedCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            this.Execute(uiapp);
            return Result.Succeeded;
        }

        void Execute(Application uiapp)
        {
            UIDocument uiDoc = uiapp.ActiveUIDocument;
            Document document = uiDoc.Document;
            View activeView = uiDoc.ActiveView;
            Selection sel = uiDoc.Selection;

            var sharedParameterService = new SharedParameterService();
            // GroupBy keeps the order returned by Select inside each group, and that order decides
            // which element is first (removed) and which is last (kept).
            var groupNameSharedParameterElement = sharedParameterService.Select(document)
                .Where((e) => e.Name.StartsWith(StringTable.StringAt886()))
                .GroupBy((e) => e.Name)
                .ToDictionary((e) => e.Key, (e) => e.ToList());
            var scheduleTemplateService = new PanelScheduleTemplateService();
            var viewScheduleService = new ViewScheduleService();
            var projectParameterService = new ProjectParameterService();

            var viewSchedules = viewScheduleService.Select(document);

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringTable.Fd());

                foreach (var item in groupNameSharedParameterElement)
                {
                    var name = item.Key;
                    var list = item.Value;
                    // Only the first element of each group is deleted per run. For example, a name
                    // with three elements keeps both the middle element and the last one.
                    if (list.Count != 1)
                    {
                        var first = list.First();
                        var last = list.Last();

                        // Replace ScheduleTemplate and View Parameter
                        scheduleTemplateService.ReplaceScheduleTemplateAndViewParameter(document, first.Id, last.Id);
                        // Replace Parameter on ViewSchedule
                        foreach (var viewSchedule in viewSchedules)
                        {
                            viewScheduleService.ReplaceParameter(viewSchedule, first.Id, last.Id);
                        }

                        ElementBinding binding = projectParameterService.SelectElementBinding(first) as ElementBinding;
                        // Values are copied only for instance bindings. With a type binding or no
                        // binding, references are still replaced and the first element is still
                        // deleted.
                        if (binding != null && binding is InstanceBinding)
                        {
                            foreach (Category category in binding.Categories.OfType<Category>())
                            {
                                foreach (Element element in new FilteredElementCollector(document)
                                    .WhereElementIsNotElementType()
                                    .OfCategoryId(category.Id)
                                    .ToElements())
                                {
                                    // For each non-type element in every bound category, the value
                                    // under the first definition is read as a string and written
                                    // under the last definition.
                                    var factory = new ParameterFactory<string>(element, first.GetDefinition());
                                    new ParameterFactory<string>(element, last.GetDefinition()).SetValue(factory.GetValue());
                                }
                            }
                        }
                        // Deletion comes last, after all references and values have been moved to
                        // the last element.
                        document.Delete(first.Id);
                    }
                }

                transaction.Commit();
            }
        }
    }
}
