/*
 * Builds the add-in's main ribbon panel at startup and removes it at shutdown. OnStartup creates
 * the panel and fills it with a split button of seven commands, then three single buttons split by
 * separators. It then attaches English and Brazilian Portuguese labels, tooltips, images and a
 * shared help link through UpdateRibbonDescription, and finally tries to add an About context
 * menu. The panel is held in a static field so OnShutdown removes the same instance. The shortcut
 * for the automagic command is assigned later, when Revit raises ApplicationInitialized.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleShortcuts;
using zalrator.Revit.UI;
using zalrator.Revit.UI.Drawing;
using zalrator.WireInConduit.Revit.Command;
using zalrator.Revit.UI.ContextMenu;
using RibbonPanelExtension2 = zalrator.Revit.UI.RibbonPanelExtension;
using RibbonSplitExtension2 = zalrator.Revit.UI.RibbonSplitExtension;
using RibbonButtonExtension2 = zalrator.Revit.UI.RibbonButtonExtension;
using RibbonDescriptionExtension2 = zalrator.Revit.UI.RibbonDescriptionExtension;
using BitmapDrawingExtension2 = zalrator.Revit.UI.Drawing.BitmapDrawingExtension;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenu
    {
        /// <summary>
        /// Shared by OnStartup and OnShutdown; it stays null until OnStartup reaches the panel
        /// creation.
        /// </summary>
        static RibbonPanel ribbonPanel;

        public static Result OnStartup(UIControlledApplication application)
        {
            var tabName = "WireInConduit";
            // Items are added to this panel in sequence, so the order of the calls below is the
            // order of the buttons on the panel.
            ribbonPanel = RibbonPanelExtension2.CreatePanel(application, "ExampleCo", tabName);

            // Data
            RibbonSplitExtension2.CreateSplitButton(ribbonPanel, new PushButtonData[]
            {
                RibbonButtonExtension2.NewPushButtonData<CommandWireAutomagic, ButtonAvailableOnProjectEnv>(ribbonPanel),
                RibbonButtonExtension2.NewPushButtonData<CommandWireLength, ButtonAvailableOnProjectEnv>(ribbonPanel),
                RibbonButtonExtension2.NewPushButtonData<CommandWireSetting, ButtonAvailableOnProjectEnv>(ribbonPanel),
                RibbonButtonExtension2.NewPushButtonData<CommandWireFamily, ButtonAvailableOnProjectEnv>(ribbonPanel),
                RibbonButtonExtension2.NewPushButtonData<GlobalSettingCommand, ButtonAvailableOnProjectEnv>(ribbonPanel),
                RibbonButtonExtension2.NewPushButtonData<WireUpdateCommand, ButtonAvailableOnProjectEnv>(ribbonPanel),
                RibbonButtonExtension2.NewPushButtonData<TagInConduitCommand, ButtonAvailableOnProjectEnv>(ribbonPanel),
            });

            // The separators split the panel into four groups: the split button, the diagram
            // button, the two setting buttons and the info button.
            ribbonPanel.AddSeparator();

            // Diagram
            RibbonButtonExtension2.CreatePushButton<CommandDiagramPanel, ButtonAvailableOnProjectEnv>(ribbonPanel);

            ribbonPanel.AddSeparator();

            // Data
            RibbonButtonExtension2.CreatePushButton<CircuitSettingCommand, ButtonAvailableOnProjectEnv>(ribbonPanel);
            RibbonButtonExtension2.CreatePushButton<DataSettingCommand, ButtonAvailableOnProjectEnv>(ribbonPanel);

            // Every button above is gated by ButtonAvailableOnProjectEnv; the info button below is
            // the only one using ButtonAvailableAlways.
            ribbonPanel.AddSeparator();

            // Info
            RibbonButtonExtension2.CreatePushButton<CommandWireInConduit, ButtonAvailableAlways>(ribbonPanel);

            // Each of the eleven command types placed above gets exactly one entry here, matched
            // through the type argument of s.Add, so a newly added button needs its own entry.
            ribbonPanel.UpdateRibbonDescription(s =>
            {
                // The default entry carries only the Help link, applied alongside the per-command
                // entries below.
                s.AddDefault(new RibbonDescription(LanguageType.Unknown)
                {
                    Help = "https://wireinconduit.example/",
                });
                // Each Add pairs a LanguageType.Unknown description, which holds the image and
                // English text, with a Brazilian Portuguese one that gives only translated text. A
                // \r inside Text marks where the button label breaks onto a second line.
                s.Add<CommandWireAutomagic>(new RibbonDescription(LanguageType.Unknown)
                {
                    Text = "Wire\rAutomagic",
                    ToolTip = "Create a Wire annotation in Conduit or Cable Tray based on the project model.",
                    LongDescription = "Create Annotation: Select conduit or cable tray and press this button to add wire annotation based on the project model. \n" +
                    "View Wires: Press this button without selecting any object to open the view and check what elements was used to guide the wires paths.",
                    LargeImage = Properties.Resources.WireAutomagic.GetBitmapSource(),
                    Action = item =>
                    {
                        // The ribbon item is resolved while the Action runs and is captured by the
                        // handler below.
                        var ribbonItem = item.GetRibbonItem();
                        // The shortcut is applied only when Revit raises ApplicationInitialized,
                        // not during startup itself. The handler stays subscribed for the session.
                        application.ControlledApplication.ApplicationInitialized += (s, e) =>
                        {
                            ribbonItem.SetShortcutUnique("4");
                        };
                    },
                }, new RibbonDescription(LanguageType.Brazilian_Portuguese)
                {
                    Text = "Fiação\rAutomática",
                    ToolTip = "Crie uma anotação de fio em conduíte ou bandeja de cabos com base no modelo do projeto.",
                    LongDescription = "Criar anotação: selecione conduíte ou bandeja de cabos e pressione este botão para adicionar anotação de fio com base no modelo do projeto.\n" +
                    "Visualizar fios: Pressione este botão sem selecionar nenhum objeto para abrir a visualização e verificar quais elementos foram usados para guiar os caminhos dos fios.",
                });
                s.Add<CommandWireLength>(new RibbonDescription(LanguageType.Unknown)
                {
                    Text = "Wire\rSchedule",
                    ToolTip = "Create a Wire Schedule with all the Wire on the project.",
                    LargeImage = Properties.Resources.WireLength.GetBitmapSource(),
                }, new RibbonDescription(LanguageType.Brazilian_Portuguese)
                {
                    Text = "Tabela\rde Fiação",
                    ToolTip = "Crie uma tabela de fiação com todos os fios do projeto.",
                });
                s.Add<CommandWireSetting>(new RibbonDescription(LanguageType.Unknown)
                {
                    Text = "Wiring\rSetting",
                    ToolTip = "Open the Wiring Setting dialog to define the wiring configuration.",
                    LargeImage = Properties.Resources.WireSetting.GetBitmapSource(),
                }, new RibbonDescription(LanguageType.Brazilian_Portuguese)
                {
                    Text = "Configurações\rde Fiação",
                    ToolTip = "Abra a caixa de diálogo Configurações da fiação para definir a configuração de cada fiação.",
                });
                s.Add<CommandWireFamily>(new RibbonDescription(LanguageType.Unknown)
                {
                    Text = "Load Wire\rFamily",
                    ToolTip = "Load the WireInConduit Family into the current file.",
                    LargeImage = Properties.Resources.WireFamily.GetBitmapSource(),
                }, new RibbonDescription(LanguageType.Brazilian_Portuguese)
                {
                    Text = "Carregar família\rde Fiação",
                    ToolTip = "Carrega a família WireInConduit no arquivo atual.",
                });
                s.Add<GlobalSettingCommand>(new RibbonDescription(LanguageType.Unknown)
                {
                    Text = "Global\rSetting",
                    ToolTip = "Open the Global Setting dialog to define the global configuration of the WireInConduit.",
                    LargeImage = Properties.Resources.GlobalSetting.GetBitmapSource(),
                }, new RibbonDescription(LanguageType.Brazilian_Portuguese)
                {
                    Text = "Configurações\rGlobais",
                    ToolTip = "Abra a caixa de diálogo Configuração global para definir a configuração global do WireInConduit.",
                });
                s.Add<WireUpdateCommand>(new RibbonDescription(LanguageType.Unknown)
                {
                    Text = "Update\rWires",
                    ToolTip = "Update all Tag Wire on the Project.",
                    LargeImage = Properties.Resources.WireUpdate.GetBitmapSource(),
                }, new RibbonDescription(LanguageType.Brazilian_Portuguese)
                {
                    Text = "Atualiza\rFiação",
                    ToolTip = "Atualiza todas as anotações de fiação no projeto.",
                });
                // This Text has no \r, so the label stays on one line.
                s.Add<TagInConduitCommand>(new RibbonDescription(LanguageType.Unknown)
                {
                    Text = "Wire Legend",
                    ToolTip = "This command creates a Tag on the element with Wire and creates a Legend on the view.",
                    LargeImage = Properties.Resources.TagInConduit.GetBitmapSource(),
                }, new RibbonDescription(LanguageType.Brazilian_Portuguese)
                {
                    Text = "Legenda Fiação",
                    ToolTip = "Este comando cria um Tag no elemento com Wire e cria uma Legenda na vista.",
                });
                s.Add<CommandDiagramPanel>(new RibbonDescription(LanguageType.Unknown)
                {
                    Text = "Diagram\rElectrical Panel",
                    ToolTip = "Select the Panel to create an Electrical Diagram with the Panel protection and circuits.",
                    LargeImage = Properties.Resources.DiagramPanel.GetBitmapSource(),
                }, new RibbonDescription(LanguageType.Brazilian_Portuguese)
                {
                    Text = "Diagrama do\rPainel Elétrico",
                    ToolTip = "Selecione o painel para criar um diagrama elétrico com a proteção e os circuitos do painel.",
                });
                s.Add<CircuitSettingCommand>(new RibbonDescription(LanguageType.Unknown)
                {
                    Text = "Circuit\rSetting",
                    ToolTip = "Open the Circuit Setting dialog to configure all the data circuits on the project.",
                    LargeImage = Properties.Resources.CircuitSetting.GetBitmapSource(),
                }, new RibbonDescription(LanguageType.Brazilian_Portuguese)
                {
                    Text = "Configuração\rCircuitos",
                    ToolTip = "Abra a caixa de diálogo Configuração Circuitos para configurar todos os circuitos de dados no projeto.",
                });
                s.Add<DataSettingCommand>(new RibbonDescription(LanguageType.Unknown)
                {
                    Text = "Data\rSetting",
                    ToolTip = "Open the Data Setting dialog to configure all the data circuits on the project.",
                    LargeImage = Properties.Resources.DataSetting.GetBitmapSource(),
                }, new RibbonDescription(LanguageType.Brazilian_Portuguese)
                {
                    Text = "Configuração\rDados",
                    ToolTip = "Abra a caixa de diálogo Configuração Dados para configurar todos os circuitos de dados no projeto.",
                });
                // The Portuguese entry gives only ToolTip, so the Text set in the Unknown entry is
                // the only label defined for this button.
                s.Add<CommandWireInConduit>(new RibbonDescription(LanguageType.Unknown)
                {
                    Text = "WireInConduit",
                    ToolTip = "Show WireInConduit Version",
                    LargeImage = Properties.Resources.WireInConduit.GetBitmapSource(),
                }, new RibbonDescription(LanguageType.Brazilian_Portuguese)
                {
                    ToolTip = "Mostra Versão do WireInConduit",
                });
            });

            // Any exception while building the context menu is swallowed. The ribbon built above
            // stays in place and startup still reports Succeeded.
            try
            {
                // Attaches a menu with a single About item that calls Api.ShowAbout to the panel's
                // underlying ribbon control.
                var contextMenu = new RibbonControlPanelContextMenu(ribbonPanel.GetRibbonPanel(),
                    new RibbonMenuItem("About", Api.ShowAbout)
               );
            }
            catch
            {
                // Nao importante
            }
            return Result.Succeeded;
        }

        public static Result OnShutdown(UIControlledApplication application)
        {
            // The null-conditional call means nothing happens here if startup never created the
            // panel.
            ribbonPanel?.Remove();
            return Result.Succeeded;
        }
    }
}
