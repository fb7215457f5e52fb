/*
 * Builds the "WireInConduit" panel on the "zalrator" ribbon tab at startup and removes it at
 * shutdown. OnStartup first creates the buttons from their command types. Seven wire commands go
 * into one split button, and the diagram, setting and version buttons follow behind separators. It
 * then passes one configuration callback to UpdateRibbonDescription, which supplies labels,
 * tooltips, icons and a shortcut for each command type and language, and finally attaches an About
 * entry to the panel's context menu. The static field ties the two entry points together, so
 * OnShutdown removes the same panel that OnStartup created.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleShortcuts;
using zalrator.Revit.UI;
using zalrator.Revit.UI.ContextMenu;
using zalrator.WireInConduit.Revit.Command;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenu
    {
        /// <summary>
        /// Set by OnStartup and read by OnShutdown; it stays null if startup never ran, which is
        /// why shutdown reaches it through a null-conditional call.
        /// </summary>
        private static Autodesk.Revit.UI.RibbonPanel ribbonPanel;
        /// <summary>
        /// Static and not an IExternalApplication member, so it runs only when other code calls it;
        /// only the context-menu step is guarded, so an exception in any earlier step escapes
        /// instead of returning Succeeded.
        /// </summary>
        public static Result OnStartup(UIControlledApplication application)
        {
            var PanelName = "WireInConduit";
            // The first argument names the tab and the second the panel title; AppMenuOrder later
            // looks up the tab by the same "zalrator" id.
            ribbonPanel = application.CreatePanel("zalrator", PanelName);

            // The argument order is the order of items in the split button; every entry here uses
            // ButtonAvailableOnProjectEnv as its second type argument.
            ribbonPanel.CreateSplitButton(
                ribbonPanel.NewPushButtonData<CommandWireAutomagic, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<CommandWireLength, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<CommandWireSetting, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<CommandWireFamily, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<GlobalSettingCommand, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<WireUpdateCommand, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<TagInConduitCommand, ButtonAvailableOnProjectEnv>()
            );

            // Separators split the panel into four groups: the wire split button, the panel
            // diagram, the circuit and data settings, and the version button.
            ribbonPanel.AddSeparator();
            ribbonPanel.CreatePushButton<CommandDiagramPanel, ButtonAvailableOnProjectEnv>();

            ribbonPanel.AddSeparator();
            ribbonPanel.CreatePushButton<CircuitSettingCommand, ButtonAvailableOnProjectEnv>();
            ribbonPanel.CreatePushButton<DataSettingCommand, ButtonAvailableOnProjectEnv>();

            ribbonPanel.AddSeparator();
            // The only button in this panel that uses ButtonAvailableAlways instead of
            // ButtonAvailableOnProjectEnv.
            ribbonPanel.CreatePushButton<CommandWireInConduit, ButtonAvailableAlways>();


            // Each Add takes a command type and one description per language; the
            // LanguageType.Unknown entry carries the icon and English text, while the
            // Brazilian_Portuguese entry supplies only translated Text and ToolTip.
            ribbonPanel.UpdateRibbonDescription(setting =>
            {
                // AddDefault holds the help link once instead of repeating it in every Add below.
                setting.AddDefault(new RibbonDescription(LanguageType.Unknown) { Help = "https://plugin.example/wireinconduit/" });

                // The only entry with a LongDescription and an Action; its long text describes two
                // uses, pressing the button with a selection or without one.
                setting.Add<CommandWireAutomagic>(
                    new RibbonDescription(LanguageType.Unknown)
                    {
                        Text = "Wire\rAutomagic",
                        ToolTip = "Create a Wire annotation in Conduit or Cable Tray based on the project model.",
                        LongDescription = "Create Annotation: Select conduit or cable tray and press this button to add wire annotation based on the project model. \n" +
                        "View Wires: Press this button without selecting any object to open the view and check what elements was used to guide the wires paths.",
                        LargeImage = "Resources/Icons/WireAutomagic.tiff",
                        Action = (ribbonItem) =>
                        {
                            // The Action receives the created ribbon item; its Autodesk.Windows
                            // counterpart is fetched now and captured by the handler below for
                            // later use.
                            Autodesk.Windows.RibbonItem ribbonItemAW = ribbonItem.GetRibbonItem();
                            // Shortcut "4" is assigned only when ApplicationInitialized fires
                            // after startup has finished; this handler stays subscribed, since
                            // nothing here removes it.
                            application.ControlledApplication.ApplicationInitialized += (s, e) =>
                            {
                                ribbonItemAW.SetShortcutUnique("4");
                            };
                        }
                    },
                    new RibbonDescription(LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Fiação\rAutomática",
                        ToolTip = "Crie uma anotação de fio em conduíte ou bandeja de cabos com base no modelo do projeto.",
                        LongDescription = "Criar anotação: selecione conduíte ou bandeja de cabos e pressione este botão para adicionar anotação de fio com base no modelo do projeto.\n" +
                        "Visualizar fios: Pressione este botão sem selecionar nenhum objeto para abrir a visualização e verificar quais elementos foram usados para guiar os caminhos dos fios."
                    }
                );

                setting.Add<CommandWireLength>(
                    new RibbonDescription(LanguageType.Unknown)
                    {
                        Text = "Wire\rSchedule",
                        ToolTip = "Create a Wire Schedule with all the Wire on the project.",
                        LargeImage = "Resources/Icons/WireLength.tiff"
                    },
                    new RibbonDescription(LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Tabela\rde Fiação",
                        ToolTip = "Crie uma tabela de fiação com todos os fios do projeto."
                    }
                    );

                setting.Add<CommandWireSetting>(
                    new RibbonDescription(LanguageType.Unknown)
                    {
                        Text = "Wiring\rSetting",
                        ToolTip = "Open the Wiring Setting dialog to define the wiring configuration.",
                        LargeImage = "Resources/Icons/WireSetting.tiff"
                    },
                    new RibbonDescription(LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Configurações\rde Fiação",
                        ToolTip = "Abra a caixa de diálogo Configurações da fiação para definir a configuração de cada fiação."
                    }
                );

                setting.Add<CommandWireFamily>(
                    new RibbonDescription(LanguageType.Unknown)
                    {
                        Text = "Load Wire\rFamily",
                        ToolTip = "Load the WireInConduit Family into the current file.",
                        LargeImage = "Resources/Icons/WireFamily.tiff"
                    },
                    new RibbonDescription(LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Carregar família\rde Fiação",
                        ToolTip = "Carrega a família WireInConduit no arquivo atual."
                    }
                );

                setting.Add<GlobalSettingCommand>(
                    new RibbonDescription(LanguageType.Unknown)
                    {
                        Text = "Global\rSetting",
                        ToolTip = "Open the Global Setting dialog to define the global configuration of the WireInConduit.",
                        LargeImage = "Resources/Icons/GlobalSetting.tiff"
                    },
                    new RibbonDescription(LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Configurações\rGlobais",
                        ToolTip = "Abra a caixa de diálogo Configuração global para definir a configuração global do WireInConduit."
                    }
                );

                setting.Add<WireUpdateCommand>(
                    new RibbonDescription(LanguageType.Unknown)
                    {
                        Text = "Update\rWires",
                        ToolTip = "Update all Tag Wire on the Project.",
                        LargeImage = "Resources/Icons/WireUpdate.tiff"
                    },
                    new RibbonDescription(LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Atualiza\rFiação",
                        ToolTip = "Atualiza todas as anotações de fiação no projeto."
                    }
                );

                setting.Add<TagInConduitCommand>(
                    new RibbonDescription(LanguageType.Unknown)
                    {
                        Text = "Wire Legend",
                        ToolTip = "This command creates a Tag on the element with Wire and creates a Legend on the view.",
                        LargeImage = "Resources/Icons/TagInConduit.tiff"
                    },
                    new RibbonDescription(LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Legenda Fiação",
                        ToolTip = "Este comando cria um Tag no elemento com Wire e cria uma Legenda na vista."
                    }
                );

                setting.Add<CommandDiagramPanel>(
                    new RibbonDescription(LanguageType.Unknown)
                    {
                        Text = "Diagram\rElectrical Panel",
                        ToolTip = "Select the Panel to create an Electrical Diagram with the Panel protection and circuits.",
                        LargeImage = "Resources/Icons/DiagramPanel.tiff"
                    },
                    new RibbonDescription(LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Diagrama do\rPainel Elétrico",
                        ToolTip = "Selecione o painel para criar um diagrama elétrico com a proteção e os circuitos do painel."
                    }
                );

                setting.Add<CircuitSettingCommand>(
                    new RibbonDescription(LanguageType.Unknown)
                    {
                        Text = "Circuit\rSetting",
                        ToolTip = "Open the Circuit Setting dialog to configure all the data circuits on the project.",
                        LargeImage = "Resources/Icons/CircuitSetting.tiff"
                    },
                    new RibbonDescription(LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Configuração\rCircuitos",
                        ToolTip = "Abra a caixa de diálogo Configuração Circuitos para configurar todos os circuitos de dados no projeto."
                    }
                );

                setting.Add<DataSettingCommand>(
                    new RibbonDescription(LanguageType.Unknown)
                    {
                        Text = "Data\rSetting",
                        ToolTip = "Open the Data Setting dialog to configure all the data circuits on the project.",
                        LargeImage = "Resources/Icons/DataSetting.tiff"
                    },
                    new RibbonDescription(LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Configuração\rDados",
                        ToolTip = "Abra a caixa de diálogo Configuração Dados para configurar todos os circuitos de dados no projeto."
                    }
                );

                // The Portuguese entry gives only a ToolTip, so no Portuguese label text is set
                // for this button here.
                setting.Add<CommandWireInConduit>(
                    new RibbonDescription(LanguageType.Unknown)
                    {
                        Text = "WireInConduit",
                        ToolTip = "Show WireInConduit Version",
                        LargeImage = "Resources/Icons/WireInConduit.tiff"
                    },
                    new RibbonDescription(LanguageType.Brazilian_Portuguese)
                    {
                        ToolTip = "Mostra Versão do WireInConduit"
                    }
                );
            });

            // Any exception while building the context menu is swallowed, so a failure there
            // leaves the panel in place and startup still returns Succeeded.
            try
            {
                var ribbonPanelAW = ribbonPanel.GetRibbonPanel();
                // The context-menu object is created without being stored; it gets the
                // Windows-level panel and a single About item that calls Api.ShowAbout.
                new RibbonControlPanelContextMenu(ribbonPanelAW,
                    new RibbonMenuItem("About", Api.ShowAbout)
                    );
            }
            catch { }

            return Result.Succeeded;
        }

        public static Result OnShutdown(UIControlledApplication application)
        {
            // The null-conditional skips removal when OnStartup never assigned the field.
            ribbonPanel?.Remove();
            return Result.Succeeded;
        }
    }
}
