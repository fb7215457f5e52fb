// Part of the stand-in for Autodesk Revit: Revit's own commands by id, and posting a command. Revit runs a posted
// command after the API call returns; the stand-in does not run it: the host reports it ("Posted command NAME").
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    /// <summary>The commands an add-in may post by this enum; the stand-in names none of them.</summary>
    public enum PostableCommand { }

    public partial class RevitCommandId
    {
        /// <summary>Revit's own commands that the stand-in knows: the command's name, then the other ids it is known by.</summary>
        static readonly string[][] commands =
        {
            new[] { "ID_RBS_CREATE_POWER_CIRCUIT", "Dialog_BuildingSystems_RbsCreateCircuitGroup:Control_BuildingSystems_RbsCreatePowerCircuit" },
            new[] { "ID_RBS_CREATE_SWITCH_SYSTEM", "Dialog_BuildingSystems_RbsCreateSwitchSystem:Control_BuildingSystems_RbsCreateSwitchSystem" },
            new[] { "ID_RBS_CREATE_SYSTEM_GROUP" },
            new[] { "ID_RBS_SWITCH_SYSTEM_SELECT_SWITCH", "Dialog_BuildingSystems_RbsEditSwitchSystem:Control_BuildingSystems_RbsEditSwitchSystemSelectSwitch" },
            new[] { "ID_RBS_EDIT_SWITCH_SYSTEM_DISCONNECT_SWITCH", "Dialog_BuildingSystems_RbsEditSwitchSystem:Control_BuildingSystems_RbsEditSwitchSystemDisconnectSwitch" },
        };

        RevitCommandId(int id, string name) { Id = id; Name = name; }

        public int Id { get; }
        public string Name { get; }

        /// <summary>The command by its name or another of its ids; an add-in's command by its ribbon id ("CustomCtrl_..."); else null.</summary>
        public static RevitCommandId LookupCommandId(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var index = Array.FindIndex(commands, c => c.Contains(name));
            if (index >= 0) return new RevitCommandId(index + 1, commands[index][0]);
            if (name.StartsWith("CustomCtrl_", StringComparison.Ordinal)) return new RevitCommandId(-1, name);
            return null;
        }

        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand) => LookupCommandId(postableCommand.ToString());
    }

    public partial class UIApplication
    {
        public void PostCommand(RevitCommandId commandId)
        {
            if (commandId == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(commandId));
            UIHost.Posted.Add(commandId.Name);
        }
    }

    internal static partial class UIHost
    {
        /// <summary>The names of the commands posted since the host last reported them.</summary>
        internal static readonly List<string> Posted = new List<string>();
    }
}
