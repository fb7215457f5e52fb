/*
 * Builds the add-in's ribbon panel with one EasyConduit push button at startup, sets up the async
 * task helper, and removes the panel at shutdown. The panel sits in a static field so OnShutdown
 * can reach what OnStartup created. CreateMenu sets the button's English texts and switches the
 * tooltip and long description to Portuguese when Revit runs in Brazilian Portuguese. It then
 * defers the keyboard shortcut until Revit finishes initializing and attaches an About context
 * menu to the panel.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using jalviNo.Revit.Command;
using jalviNo.Revit.Command.Availability;
using zalrator.Revit.Async;
using zalrator.Revit.ExtensibleShortcuts;
using zalrator.Revit.UI;
using zalrator.Revit.UI.ContextMenu;

namespace jalviNo.Revit
{
    public class App : IExternalApplication
    {
        /// <summary>
        /// Static so that OnShutdown can remove the panel that OnStartup created; it stays null if
        /// CreatePanel never ran or threw.
        /// </summary>
        static RibbonPanel ribbonPanel;

        public Result OnStartup(UIControlledApplication application)
        {
            CreateMenu(application);
            RevitTask.Initialize();

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // The null-conditional call keeps shutdown from throwing when startup never got as far
            // as creating the panel.
            ribbonPanel?.Remove();
            return Result.Succeeded;
        }

        void CreateMenu(UIControlledApplication application)
        {
            ribbonPanel = application.CreatePanel("zalrator", "EasyConduit");
            var easyConduitButton = ribbonPanel
                .CreatePushButton<CommandEasyConduit, AvailableOnProject>()
                .SetLargeImage("Resources\\EasyConduit.tiff")
                .SetText("EasyConduit")
                .SetToolTip("Try to connect multiple elements with conduit connector.")
                .SetLongDescription("EasyConduit facilitates the creation of conduits between families that have conduit connectors. A single command can connect several elements, creating conduits that interconnect the selected elements.")
                .SetContextualHelp(Api.Url);

            // Only the tooltip and long description are replaced; the button text stays
            // "EasyConduit" in every language.
            if (LanguageExtension.GetLanguageType() == LanguageType.Brazilian_Portuguese)
            {
                easyConduitButton
                    .SetToolTip("Conecta diversos elementos que possuem conexão de conduíte, criando conduítes para conectar os elementos.")
                    .SetLongDescription("EasyConduit facilita a criação de conduítes entre famílias que possuem conectores de conduíte. Um unico comando pode conectar diversos elementos, criando conduites que interligam os elementos selecionados.");
            }

            // The shortcut is assigned only when ApplicationInitialized fires, after OnStartup has
            // returned; the lambda captures the button built above.
            application.ControlledApplication.ApplicationInitialized += (s, e) =>
            {
                easyConduitButton.GetRibbonItem()
                    .SetShortcutUnique("2");
            };

            // Any exception while building the context menu is swallowed, so the panel then has no
            // About item but startup still returns Succeeded.
            try
            {
                new RibbonControlPanelContextMenu(ribbonPanel.GetRibbonPanel(),
                    new RibbonMenuItem("About", Api.ShowAbout)
                );
            }
            catch
            {
                // does nothing
            }
        }
    }
}
