using System;

namespace zalrator.Revit.UI.ContextMenu
{
    /// <summary>
    /// An item of a ribbon context menu: its header, tooltip and the action it runs.
    /// </summary>
    public class RibbonMenuItem
    {
        public RibbonMenuItem(string header, Action action)
        {
            Header = header;
            Action = action;
        }

        public string Header { get; }
        public Action Action { get; }
        public string ToolTip { get; set; }
    }
}
