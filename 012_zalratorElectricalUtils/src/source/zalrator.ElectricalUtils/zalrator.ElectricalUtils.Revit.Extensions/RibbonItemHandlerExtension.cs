/*
 * Finds ribbon items by id or by postable command and runs them as if they were clicked.
 * FindRibbonItem tries the raw id first, then treats the string as a command id and tries its
 * Name. The PostableCommand overload converts the command to an id name and reuses that lookup.
 * Execute sends items whose id starts with "CustomCtrl" to CustomRibbonItemHandler and all others
 * to DocumentItemHandler. It returns false when the item is null, not enabled or cannot run. The
 * PostableCommand path runs the lookup and the execution inside the ribbon control's
 * Dispatcher.Invoke.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;
using System;
using System.Windows;
using UIFramework;
using RibbonItem = Autodesk.Windows.RibbonItem;

namespace zalrator.ElectricalUtils.Extensions
{
    public static class RibbonItemHandlerExtension
    {
        private static System.Windows.Threading.Dispatcher Dispatcher => RibbonControl.Dispatcher;
        private static RevitRibbonControl RibbonControl => RevitRibbonControl.RibbonControl;

        public static RibbonItem FindRibbonItem(string id)
        {
            var button = RibbonControl.findRibbonItemById(id);
            if (button == null)
            {
                // An id that is not a ribbon item id may still be a command id string, so its Name
                // is tried as a second lookup. The result is null if both fail.
                var commandId = RevitCommandId.LookupCommandId(id);
                if (commandId != null)
                    button = RibbonControl.findRibbonItemById(commandId.Name);
            }
            return button;
        }
        public static RibbonItem FindRibbonItem(PostableCommand postableCommand)
        {
            var commandId = RevitCommandId.LookupPostableCommandId(postableCommand);
            if (commandId == null)
                return null;
            return FindRibbonItem(commandId.Name);
        }

        private static bool ExecuteDocumentItem(this RibbonItem ribbonItem)
        {
            if (ribbonItem == null)
                return false;

            var documentItemHandler = new DocumentItemHandler();

            // Document items run only when ControlHelper reports them enabled. A disabled item
            // returns false without calling the handler.
            if (ControlHelper.IsEnabled(ribbonItem))
            {
                documentItemHandler.Execute(ribbonItem);
                return true;
            }

            return false;
        }

        private static bool ExecuteCustomOrDocumentItem(this RibbonItem ribbonItem)
        {
            if (ribbonItem == null)
                return false;

            // Ids without the "CustomCtrl" prefix go to the document-item path. Custom items use
            // the handler's CanExecute test instead of the enabled check.
            if (!ribbonItem.Id.StartsWith("CustomCtrl"))
                return ExecuteDocumentItem(ribbonItem);

            var customRibbonItemHandler = new CustomRibbonItemHandler();
            if (customRibbonItemHandler.CanExecute(ribbonItem))
            {
                customRibbonItemHandler.Execute(ribbonItem);
                return true;
            }
            return false;
        }

        public static bool Execute(this RibbonItem ribbonItem) => ExecuteCustomOrDocumentItem(ribbonItem);

        public static bool Execute(this PostableCommand postableCommand)
        {
            // Invoke blocks until the lambda finishes on the ribbon's dispatcher thread, then
            // passes its bool back to the caller.
            return Dispatcher.Invoke(() =>
            {
                var button = FindRibbonItem(postableCommand);
                if (button == null)
                    return false;
                return ExecuteCustomOrDocumentItem(button);
            });
        }
    }
}
