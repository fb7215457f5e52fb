/*
 * Lists the document's shared parameter elements in a dialog and deletes all of them if the user
 * picks the command link. The message starts with a table text and adds each element's name
 * followed by a separator text. Closing the dialog leaves the document unchanged.
 */
namespace Commands
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using zalrator.WireInConduit;
    using zalrator.WireInConduit.Extensions.Parameters;
    using Resources;

    class DeleteSharedParametersCommand : AppApplicationCommand
    {
        public DeleteSharedParametersCommand(UIApplication uiApplication) : base(uiApplication)
        {
        }

        public void DeleteSharedParameters()
        {
            var document = this.GetDocument();

            // The same collection feeds both the listing and the deletion, so the elements shown
            // to the user are the ones that get deleted.
            var elements = UtilSharedParameter.GetSharedParameterElements(document);

            var message = StringTable.Text9();
            foreach (var element in elements)
            {
                message += element.Name + StringTable.Text6();
            }

            var taskDialog = new TaskDialog(StringTable.Text538())
            {
                MainInstruction = StringTable.StringAt853(),
                MainContent = message,
            };
            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, StringTable.StringAt854());
            taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
            taskDialog.DefaultButton = TaskDialogResult.Close;
            var result = taskDialog.Show();
            if (result == TaskDialogResult.CommandLink1)
            {
                // All the deletions run inside one transaction and are committed together.
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start(StringTable.StringAt855());
                    foreach (var element in elements)
                    {
                        document.Delete(element.Id);
                    }
                    transaction.Commit();
                }
            }
        }
    }
}
