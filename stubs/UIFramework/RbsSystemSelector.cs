// Part of the stand-in for Autodesk Revit: Revit's system selector, the combo of a contextual tab (e.g. "Modify |
// Electrical Circuits") that lists the selected systems by id and keeps the current one; UIFrameworkServices'
// service of a selector panel sets the current system by id.
using System.Linq;
using Autodesk.Windows;

namespace UIFramework
{
    public partial class RbsSystemSelector : RibbonCombo
    {
        /// <summary>The kind of systems the selector lists ("CircuitSystemPanel", "SwitchSystemPanel", ...).</summary>
        public string StrRbsSystemPanel { get; set; }
    }
}

namespace UIFrameworkServices
{
    public partial class RbsSystemSelectorService
    {
        readonly string rbsSystemPanel;

        RbsSystemSelectorService(string rbsSystemPanel) { this.rbsSystemPanel = rbsSystemPanel; }

        public static RbsSystemSelectorService getOrCreateService(string rbsSystemPanel) => new RbsSystemSelectorService(rbsSystemPanel);

        /// <summary>Makes the system of the id the current item of the selectors of the panel kind.</summary>
        public void setSelectedItemId(long id)
        {
            foreach (var selector in ComponentManager.Ribbon.Tabs.SelectMany(t => t.Panels).SelectMany(p => p.Source?.Items ?? new RibbonItemCollection())
                .OfType<UIFramework.RbsSystemSelector>().Where(s => s.StrRbsSystemPanel == rbsSystemPanel))
            {
                var item = selector.Items.FirstOrDefault(i => i.Id == id.ToString());
                if (item != null) selector.Current = item;
            }
        }
    }
}

namespace UIFramework
{
    /// <summary>Revit's main window; the stand-in has none, so this one only stands for it (its title never changes).</summary>
    public partial class MainWindow
    {
        static readonly MainWindow main = new MainWindow();

        MainWindow() { }

        public static MainWindow getMainWnd() => main;
    }
}
