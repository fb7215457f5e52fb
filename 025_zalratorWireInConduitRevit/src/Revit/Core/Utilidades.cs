/*
 * Deletes the elements that UtilSharedParameter.GetSharedParameterElements returns for the active
 * document. Execute lists their names in a task dialog and removes them all in one transaction
 * only if the user picks the single command link. Cancel is both the only other button and the
 * default, so any other choice leaves the document unchanged.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Parameters;

namespace zalrator.WireInConduit.Revit.Core
{
    internal class Utilidades : AppApplicationCommand
    {
        public Utilidades(UIApplication _uiapp) : base(_uiapp) { }

        public void Execute()
        {
            Document document = this.GetDocument();
            var list = UtilSharedParameter.GetSharedParameterElements(document);
            // Names are joined one per line, each followed by a newline; with no elements the
            // dialog content is empty.
            string content = "";
            foreach (var item in list)
            {
                content += item.Name + "\n";
            }
            TaskDialog taskDialog = new TaskDialog("Revit")
            {
                MainInstruction = "Deletar Todos os Shared Parametes?",
                MainContent = content,
            };
            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "Todos");
            taskDialog.CommonButtons = TaskDialogCommonButtons.Cancel;
            taskDialog.DefaultButton = TaskDialogResult.Cancel;
            if (taskDialog.Show() == (TaskDialogResult)TaskDialogCommandLinkId.CommandLink1)
            {
                using (var transaction = new Transaction(document))
                {
                    transaction.Start("Delete All");
                    foreach (var item in list)
                    {
                        document.Delete(item.Id);
                    }
                    transaction.Commit();
                }
            }
        }
    }
}
