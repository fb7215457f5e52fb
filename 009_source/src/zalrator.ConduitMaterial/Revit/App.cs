/*
 * Revit add-in entry point. On startup it builds one ribbon panel with a single push button that
 * runs ConduitMaterialCommand, gated by AvailableOnProject. It registers the four conduit and
 * cable tray material updaters through a shared static builder and adds an About item to the
 * panel's context menu. On shutdown it removes the panel created at startup.
 */
using Autodesk.Revit.UI;
using zalrator.Revit.Aps;
using zalrator.Revit.UI;
using zalrator.Revit.UI.ContextMenu;
using Autodesk.Revit.ApplicationServices;
using zalrator.ConduitMaterial.Revit.Commands;
using zalrator.ConduitMaterial.Revit.Commands.Availability;
using zalrator.ConduitMaterial.Services.Updaters;
using zalrator.Revit.ExtensibleUpdate;

namespace zalrator.ConduitMaterial.Revit
{
    public class App : IExternalApplication
    {
        /// <summary>
        /// Static and publicly readable, so the builder configured in OnStartup is the one instance
        /// seen anywhere through App.
        /// </summary>
        public static RevitUpdaterBuilder RevitUpdaterBuilder { get; private set; } = new RevitUpdaterBuilder();
        #region Rules
        const string MENU_TAB = "zalrator";
        const string MENU_PANEL = "ConduitMaterial";
        const string MENU_URL = "https://ribbon-tools.example/conduitmaterial/";
        const string MENU_IMAGE = "Resources/ConduitMaterial.tiff";
        /// <summary>
        /// Held statically so OnShutdown can remove it; the null-conditional there covers a
        /// shutdown where no panel was created.
        /// </summary>
        static RibbonPanel ribbonPanel;
        #endregion

        public Result OnStartup(UIControlledApplication application)
        {
            ribbonPanel = application.CreatePanel(MENU_TAB, MENU_PANEL);

            var pushButtonData = ribbonPanel.CreatePushButton<ConduitMaterialCommand, AvailableOnProject>()
                .SetText("Conduit\rMaterial")
                .SetToolTip("Enable / Disable the Conduit and CableTray Material Updater.")
                .SetContextualHelp(MENU_URL)
                .SetLargeImage(MENU_IMAGE);

            // Runs after the English tooltip is set, so in Brazilian Portuguese sessions this call
            // replaces it.
            if (LanguageExtension.GetLanguageType() == LanguageType.Brazilian_Portuguese)
            {
                pushButtonData.SetToolTip("Ativar / desativar o atualizador de material de conduíte e bandeja de cabos.");
            }

            ConfigurateUpdater(application);

            ribbonPanel.GetRibbonPanel().CreateContextMenu(
                new RibbonMenuItem("About", Api.ShowAbout) { ToolTip = "Show plugin version" }
                );

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            ribbonPanel?.Remove();
            return Result.Succeeded;
        }

        private void ConfigurateUpdater(UIControlledApplication application)
        {
            RevitUpdaterBuilder
                .ConfigureUpdater<ConduitMaterialUpdater>()
                .ConfigureUpdater<ConduitTypeMaterialUpdater>()
                .ConfigureUpdater<CableTrayMaterialUpdater>()
                .ConfigureUpdater<CableTrayTypeMaterialUpdater>()
                .Initialize(application);
        }
    }
}
