/*
 * Starts Revit's electrical ribbon commands by finding their ribbon items and executing them. Each
 * method runs synchronously on the ribbon dispatcher and asks
 * RibbonItemHandlerExtension.FindRibbonItem for a series of ids. The ?? chain tries a later id
 * only when every earlier lookup returned null. A method returns false when no id is found;
 * otherwise it returns whatever Execute returns. The class holds no state between calls.
 */
using Autodesk.Windows;
using zalrator.ElectricalUtils.Extensions;

namespace zalrator.ElectricalUtils.Automation
{
    public static class RevitAutomation
    {
        public static bool PowerCommand()
        {
            return RevitDispatcher.Run(() =>
            {
                var ribbonItem = RibbonItemHandlerExtension.FindRibbonItem("ID_RBS_CREATE_POWER_CIRCUIT") ??
                RibbonItemHandlerExtension.FindRibbonItem("Dialog_BuildingSystems_RbsCreateCircuitGroup:Control_BuildingSystems_RbsCreatePowerCircuit");
                if (ribbonItem is null) return false;
                return ribbonItem.Execute();
            });
        }

        public static bool SwitchCommand()
        {
            return RevitDispatcher.Run(() =>
            {
                // Tries three ids in turn; the second is the same system-group id that
                // CommandAutomation looks up and invokes directly.
                var ribbonItem = RibbonItemHandlerExtension.FindRibbonItem("ID_RBS_CREATE_SWITCH_SYSTEM") ??
                RibbonItemHandlerExtension.FindRibbonItem("ID_RBS_CREATE_SYSTEM_GROUP") ??
                RibbonItemHandlerExtension.FindRibbonItem("Dialog_BuildingSystems_RbsCreateSwitchSystem:Control_BuildingSystems_RbsCreateSwitchSystem");
                if (ribbonItem is null) return false;
                return ribbonItem.Execute();
            });
        }

        public static bool SwitchSelectCommand()
        {
            return RevitDispatcher.Run(() =>
            {
                var ribbonItem = RibbonItemHandlerExtension.FindRibbonItem("ID_RBS_SWITCH_SYSTEM_SELECT_SWITCH") ??
                RibbonItemHandlerExtension.FindRibbonItem("Dialog_BuildingSystems_RbsEditSwitchSystem:Control_BuildingSystems_RbsEditSwitchSystemSelectSwitch");
                if (ribbonItem is null) return false;
                return ribbonItem.Execute();
            });
        }

        public static bool SwitchDisconnectCommand()
        {
            return RevitDispatcher.Run(() =>
            {
                // Same lookup pattern as SwitchSelectCommand, using the disconnect-switch ids
                // instead.
                var ribbonItem = RibbonItemHandlerExtension.FindRibbonItem("ID_RBS_EDIT_SWITCH_SYSTEM_DISCONNECT_SWITCH") ??
                RibbonItemHandlerExtension.FindRibbonItem("Dialog_BuildingSystems_RbsEditSwitchSystem:Control_BuildingSystems_RbsEditSwitchSystemDisconnectSwitch");
                if (ribbonItem is null) return false;
                return ribbonItem.Execute();
            });
        }
    }
}
