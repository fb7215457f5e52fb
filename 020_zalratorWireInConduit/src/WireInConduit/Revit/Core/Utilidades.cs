/*
 * Lists every shared parameter element of the active document in a dialog. If the user picks the
 * command link, the command deletes all of those elements. Closing the dialog, which is also the
 * default button, leaves the document unchanged.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Extensions.Parameters;
using zalrator.WireInConduit.Revit.Base.AppCommand;

namespace zalrator.WireInConduit.Revit.Core
{
    class Utilidades : AppApplicationCommand
    {
        public Utilidades(UIApplication _uiapp) : base(_uiapp)
        {
        }

        public void Execute()
        {
            var document = GetDocument();

            var sharedParameterElements = UtilSharedParameter.GetSharedParameterElements(document);

            var nomes = "";

            // Each name is followed by a newline, so the dialog body shows one name per line. A
            // document without shared parameter elements gives an empty body.
            foreach (var item in sharedParameterElements)
            {
                nomes += (item.Name + "\n");
            }

            TaskDialog taskDialog = new TaskDialog("Revit")
            {
                MainInstruction = $"Deletar Todos os Shared Parametes?",
                MainContent = $"{nomes}",
            };
            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "Todos");
            taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
            taskDialog.DefaultButton = TaskDialogResult.Close;

            // Only the command link result deletes anything; a Close result skips the transaction.
            if (taskDialog.Show() == TaskDialogResult.CommandLink1)
            {
                // All deletions happen in one transaction, which is committed after the last
                // Delete call returns.
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start("Delete All");

                    foreach (var item in sharedParameterElements)
                    {
                        document.Delete(item.Id);
                    }

                    transaction.Commit();
                }
            }
        }
    }
}
