/*
 * Logs every document change to the console while the add-in is loaded: the operation, the
 * transaction names joined by " | ", the cancellation flag, and then the added, modified and
 * deleted element ids. The handler is attached at startup and detached at shutdown.
 */
#pragma warning disable CS0672 // Membro substituiu obsoleto
#pragma warning disable CS0618 // O tipo ou membro é obsoleto
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using System;
using System.Linq;


namespace jalviNo.Revit
{
    [Obsolete]
    public class AppDocumentChanged : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            application.ControlledApplication.DocumentChanged += ControlledApplication_DocumentChanged;
            return Result.Succeeded;
        }

        /// <summary>
        /// Each id list is joined with single spaces, so a change with no deleted elements prints
        /// just the "Deleted" label.
        /// </summary>
        private static void ControlledApplication_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            Console.WriteLine($"\t[{e.Operation}] \t{string.Join(" | ", e.GetTransactionNames())} \t{e.IsCancelled()}");
            Console.WriteLine("\tAdded \t" + string.Join(" ", e.GetAddedElementIds()));
            Console.WriteLine("\tModified \t" + string.Join(" ", e.GetModifiedElementIds()));
            Console.WriteLine("\tDeleted \t" + string.Join(" ", e.GetDeletedElementIds()));
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Removing the same static method detaches the delegate added in OnStartup, because
            // delegates compare equal by method and target.
            application.ControlledApplication.DocumentChanged -= ControlledApplication_DocumentChanged;
            return Result.Succeeded;
        }
    }
}
