// Part of the stand-in for Autodesk Revit: the contextual (F1) help of ribbon items; the stand-in only keeps it.
namespace Autodesk.Revit.UI
{
    public enum ContextualHelpType { None, Url, ChmFile }

    public partial class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { HelpType = helpType; HelpPath = helpPath; }
        public ContextualHelpType HelpType { get; set; }
        public string HelpPath { get; set; }
    }

    public abstract partial class RibbonItem
    {
        ContextualHelp contextualHelp;
        public void SetContextualHelp(ContextualHelp contextualHelp) => this.contextualHelp = contextualHelp;
        public ContextualHelp GetContextualHelp() => contextualHelp;
    }

    public abstract partial class RibbonItemData
    {
        ContextualHelp contextualHelp;
        public void SetContextualHelp(ContextualHelp contextualHelp) => this.contextualHelp = contextualHelp;
        public ContextualHelp GetContextualHelp() => contextualHelp;
    }
}
