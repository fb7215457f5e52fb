/*
 * Builds the add-in's ribbon panels when Revit starts and removes them at shutdown. AppMenu
 * creates the main panel, with a split button of seven project commands, separate buttons for the
 * diagram, circuit and data commands, and one button that is available outside projects. It then
 * attaches per-command descriptions in a language-neutral and a Brazilian Portuguese variant, and
 * adds an About context menu. AppMenuDebug builds a hidden pulldown of private commands that can
 * be shown later. AppMenuDiagram is a Revit external application with one diagram-update button.
 * Each class keeps its panel in a static field, so OnStartup must run before OnShutdown or the
 * visibility helpers touch it.
 */
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using zalrator.Revit.ExtensibleShortcuts;
using zalrator.Revit.UI;
using zalrator.Revit.UI.ContextMenu;
using zalrator.WireInConduit.Revit.Command;
using static Resources.StringTable;

namespace zalrator.WireInConduit.Revit
{
    /// <summary>
    /// Owns the main ribbon panel. Startup and shutdown are static methods rather than an
    /// IExternalApplication implementation, so something else must call them in order.
    /// </summary>
    public class AppMenu
    {
        /// <summary>
        /// Shared between OnStartup and OnShutdown, so there is a single main panel per process; a
        /// second OnStartup would overwrite the reference and leave the first panel orphaned.
        /// </summary>
        static RibbonPanel ribbonPanel;

        public static Result OnStartup(UIControlledApplication application)
        {
            // Creates the panel from two resource strings. Text89 is reused later as the main
            // command's button text, so the panel and that button share a label.
            ribbonPanel = application.CreatePanel(Text49(), Text89());
            // Groups seven project-only commands under one split button. The order of the
            // arguments is the order of the entries in the dropdown.
            ribbonPanel.CreateSplitButton
            (
                ribbonPanel.NewPushButtonData<CommandWireAutomagic, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<CommandWireLength, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<CommandWireSetting, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<CommandWireFamily, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<GlobalSettingCommand, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<WireUpdateCommand, ButtonAvailableOnProjectEnv>(),
                ribbonPanel.NewPushButtonData<TagInConduitCommand, ButtonAvailableOnProjectEnv>()
            );

            // Separators split the panel into visual groups: the split button, the diagram
            // command, the two settings commands, and the standalone main command.
            ribbonPanel.AddSeparator();
            ribbonPanel.CreatePushButton<CommandDiagramPanel, ButtonAvailableOnProjectEnv>();

            ribbonPanel.AddSeparator();
            ribbonPanel.CreatePushButton<CircuitSettingCommand, ButtonAvailableOnProjectEnv>();
            ribbonPanel.CreatePushButton<DataSettingCommand, ButtonAvailableOnProjectEnv>();

            ribbonPanel.AddSeparator();
            // This is the only button in the panel built with ButtonAvailableAlways; every other
            // button uses ButtonAvailableOnProjectEnv.
            ribbonPanel.CreatePushButton<CommandWireInConduit, ButtonAvailableAlways>();

            // Attaches text, tooltips and images after all buttons exist. Each Add pairs a
            // description with LanguageType.Unknown and a Brazilian Portuguese one for the same
            // command type; several Portuguese entries set only Text and ToolTip.
            ribbonPanel.UpdateRibbonDescription((settings) =>
            {
                // Registers a Help value that is not tied to any single command type; the debug
                // panel registers the same StringAt730 value.
                settings.AddDefault(
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                   { Help = StringAt730() }
                );

                // This is the only description with an Action and a LongDescription. The Action
                // gets the underlying ribbon item now, but assigns the shortcut only once Revit
                // raises ApplicationInitialized.
                settings.Add<CommandWireAutomagic>(
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                    {
                        Text = StringAt731(),
                        ToolTip = StringAt732(),
                        LongDescription = StringAt733(),
                        LargeImage = StringAt734(),
                        Action = (ribbonItem) =>
                        {
                            // Captured here so the later event handler can use this item without
                            // looking it up again.
                            var appController = ribbonItem.GetRibbonItem();
                            // Setting the shortcut is deferred to this event instead of happening
                            // while the ribbon is being built. The handler stays subscribed for
                            // the life of the application.
                            application.ControlledApplication.ApplicationInitialized += (s, e) =>
                            {
                                appController.SetShortcutUnique(StringAt785());
                            };
                        }
                    },
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
                    {
                        Text = "WireInConduit\n&Instalar",
                        ToolTip = "Instala a família WireInConduit no projeto. Habilita para uso também os pares mais recentes das famílias WireLength e WireInConduit",
                        LongDescription = "A instalação inclui as famílias de:" +
                        "\r\n  - WireInConduit: 2020 (Rev. 0.0) / 2021 (Rev. 1.0) / 2022 (Rev. 2.0)" +
                        "\r\n  - WireLength: 2020 (Rev. 0.0) / 2021 (Rev. 1.0) / 2022 (Rev. 2.0)" +
                        "\r\n  - CornerConduitTag: 2021 (Rev. 2.0) / 2022 (Rev. 3.0)" +
                        "\r\n  - DuctConduitTag: 2021 (Rev. 2.0) / 2022 (Rev. 3.0)" +
                        "\r\n  - ElectricalFixtureTag: 2021 (Rev. 2.0) / 2022 (Rev. 3.0)" +
                        "\r\n  - FireAlarmDeviceTag: 2021 (Rev. 2.0) / 2022 (Rev. 3.0)" +
                        "\r\n  - ConduitTag: 2021 (Rev. 5.0) / 2022 (Rev. 6.0)",
                    }
                );

                // Follows the usual shape for the remaining commands: neutral Text, ToolTip and
                // LargeImage from resources, plus a Portuguese Text and ToolTip. It has no Action
                // or LongDescription.
                settings.Add<CommandWireLength>(
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                    {
                        Text = StringAt738(),
                        ToolTip = StringAt739(),
                        LargeImage = StringAt740(),
                    },
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
                    {
                        Text = "WireLength\n&Criar",
                        ToolTip = "Cria a família de informação do comprimento de fios ou condutores",
                    }
                );

                settings.Add<CommandWireSetting>(
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                    {
                        Text = StringAt743(),
                        ToolTip = StringAt744(),
                        LargeImage = StringAt745(),
                    },
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Configurar WireInConduit\n&Selecionar",
                        ToolTip = "Seleciona o fio ou condutor para configurar as propriedades de acordo com a ABNT NBR 5410",
                    }
                );

                settings.Add<CommandWireFamily>(
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                    {
                        Text = StringAt748(),
                        ToolTip = StringAt749(),
                        LargeImage = StringAt750(),
                    },
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Criar Família\n&WireInConduit",
                        ToolTip = "Cria uma família 2022 WireInConduit com todas as configurações de materiais, bitolas e informações técnicas",
                    }
                );

                // Written with its fully qualified global:: name, although the using for the
                // Command namespace already makes the short name resolve to the same type as in
                // the split button.
                settings.Add<global::zalrator.WireInConduit.Revit.Command.GlobalSettingCommand>(
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                   {
                       Text = StringAt753(),
                       ToolTip = StringAt754(),
                       LargeImage = StringAt755(),
                   },
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
                   {
                       Text = "Preferências do WireInConduit\n&Configurar",
                       ToolTip = "Configura as preferências do WireInConduit",
                   }
                );

                settings.Add<WireUpdateCommand>(
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                   {
                       Text = StringAt758(),
                       ToolTip = StringAt759(),
                       LargeImage = StringAt760(),
                   },
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
                   {
                       Text = "Atualizar WireInConduit\n&Precisão",
                       ToolTip = "Atualizar as configurações do WireInConduit que estão com baixa precisão em comparação com a norma ABNT NBR 5410",
                   }
                );

                settings.Add<TagInConduitCommand>(
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                    {
                        Text = StringAt763(),
                        ToolTip = StringAt764(),
                        LargeImage = StringAt765(),
                    },
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
                    {
                        Text = "Marcador WireInConduit\n&Condutar",
                        ToolTip = "Inclui a figura WireInConduit nos Marcadores personalizados sobrepondo o Marcador já existente",
                    }
                );

                settings.Add<CommandDiagramPanel>(
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                   {
                       Text = StringAt768(),
                       ToolTip = StringAt769(),
                       LargeImage = StringAt770(),
                   },
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
                   {
                       Text = "WireInConduit\n&Diagrama",
                       ToolTip = "Configura o diagrama do quadro de cargas personalizado",
                   }
                );

                settings.Add<CircuitSettingCommand>(
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                   {
                       Text = StringAt773(),
                       ToolTip = StringAt774(),
                       LargeImage = StringAt775(),
                   },
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
                   {
                       Text = "Configurar Circuito\n&Personalizado",
                       ToolTip = "Configura os dados do circuito personalizado para o Quadro de Cargas",
                   }
                );

                settings.Add<DataSettingCommand>(
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                   {
                       Text = StringAt778(),
                       ToolTip = StringAt779(),
                       LargeImage = StringAt780(),
                   },
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
                   {
                       Text = "Dados do Projeto\n&Configurar",
                       ToolTip = "Configura os dados do projeto de uma forma prática",
                   }
                );

                // The neutral description reuses the panel's own title string and the image that
                // the debug pulldown also uses. The Portuguese entry overrides only the tooltip.
                settings.Add<CommandWireInConduit>(
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                    {
                        Text = Text89(),
                        ToolTip = StringAt783(),
                        LargeImage = Text221(),
                    },
                    new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
                    {
                        ToolTip = "Acessa o WireInConduit para criar fios e condutores de todos os circuitos",
                    }
                );
            });

            // Any exception from building the context menu is discarded, so a failure here still
            // lets startup return Succeeded with the ribbon already in place.
            try
            {
                // Attaches a one-item menu to the panel whose action is LicenseChecker.ShowAbout.
                // The menu object is not stored, so its constructor must do the wiring.
                new RibbonControlPanelContextMenu(ribbonPanel.GetRibbonPanel(),
                    new RibbonMenuItem(Text210(), LicenseChecker.ShowAbout)
                );
            }
            catch { }
            return Result.Succeeded;
        }

        public static Result OnShutdown(UIControlledApplication application)
        {
            // The null-conditional call does nothing if OnStartup never assigned the panel.
            ribbonPanel?.Remove();
            return Result.Succeeded;
        }
    }

    /// <summary>
    /// Builds a panel of private maintenance commands that starts hidden. SetVisible and
    /// ToggleVisible reveal it later.
    /// </summary>
    public class AppMenuDebug
    {
        /// <summary>
        /// Separate from AppMenu's field, so the debug panel's lifetime and visibility are managed
        /// on their own.
        /// </summary>
        static RibbonPanel ribbonPanel;

        public static Result OnStartup(UIControlledApplication application)
        {
            // Called as a plain static method rather than as an extension method. It takes the
            // same first resource string as the main panel, with a different second one.
            ribbonPanel = RibbonPanelExtension.CreatePanel(application, Text49(), Text211());
            ribbonPanel.GetRibbonPanel().CustomPanelTitleBarBackground = System.Windows.Media.Brushes.LightCoral;
            // A light red title bar sets this panel apart from the main one. This RGB brush
            // replaces the one assigned on the line above.
            ribbonPanel.GetRibbonPanel().CustomPanelTitleBarBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 150, 150));

            // Four private commands share one pulldown. Unlike the main panel, each gets its text
            // and tooltip directly through chained setters, not through UpdateRibbonDescription.
            ribbonPanel.CreatePulldownButton
            (
                Text212(),

                new Autodesk.Revit.UI.PushButtonData[]{
                    ribbonPanel.NewPushButtonData<Command.Private.CommandElectricalVisible>()
                    .SetText(Text213())
                    .SetToolTip(Text214()),
                    ribbonPanel.NewPushButtonData<Command.Private.SharedParameterDuplicatedCommand>()
                    .SetText(Text215())
                    .SetToolTip(Text216()),
                    ribbonPanel.NewPushButtonData<Command.Private.CommandElectricalEquipmentUpdate>()
                    .SetText(Text217())
                    .SetToolTip(Text218()),
                    ribbonPanel.NewPushButtonData<Command.Private.WireInConduitUpdateDCommand>()
                    .SetText(Text219())
                    .SetToolTip(Text220()),
                }
            ).SetLargeImage(Text221());

            // Hidden immediately after creation. It becomes visible only through SetVisible or
            // ToggleVisible.
            ribbonPanel.Visible = false;

            // Only the shared Help default is registered; the pulldown's entries already carry
            // their text.
            ribbonPanel.UpdateRibbonDescription((settings) =>
            {
                settings.AddDefault(
                   new RibbonDescription(Autodesk.Revit.ApplicationServices.LanguageType.Unknown)
                   { Help = StringAt730() }
                );
            });

            return Result.Succeeded;
        }

        public static Result OnShutdown(UIControlledApplication application)
        {
            // Does nothing if startup never created the panel.
            ribbonPanel?.Remove();
            return Result.Succeeded;
        }

        /// <summary>
        /// Requires OnStartup to have run first; with a null panel this throws
        /// NullReferenceException. Passing no argument shows the panel.
        /// </summary>
        public static void SetVisible(bool visible = true)
        {
            ribbonPanel.Visible = visible;
        }

        /// <summary>
        /// Flips the current state: calling it twice from hidden shows and then hides the panel
        /// again. Like SetVisible, it requires OnStartup to have run.
        /// </summary>
        public static void ToggleVisible()
        {
            ribbonPanel.Visible = !ribbonPanel.Visible;
        }
    }

    /// <summary>
    /// Unlike the other two classes, this implements IExternalApplication, so Revit itself calls
    /// OnStartup and OnShutdown on an instance. The panel reference is still static.
    /// </summary>
    public class AppMenuDiagram : IExternalApplication
    {
        static RibbonPanel ribbonPanel;

        public Result OnStartup(UIControlledApplication application)
        {
            // This overload takes only a name; the next line derives the visible title from that
            // panel's name.
            ribbonPanel = application.CreatePanel(Text222());
            // Keeps the part of the name before the first dot. For example, a name of "Abc.Def"
            // gives the title "Abc", and a name with no dot is kept whole.
            ribbonPanel.Title = ribbonPanel.Name.Split('.')[0];
            // Text, tooltip, image and contextual help are set in one chain; the Portuguese branch
            // below overrides only text and tooltip.
            var pushButton = ribbonPanel.CreatePushButton<CommandDiagramPanelUpdateView>()
                .SetText(Text223())
                .SetToolTip(Text224())
                .SetLargeImage(Text225())
                .SetContextualHelp(Text226());

            // Checks the running language once at startup, so a language change takes effect only
            // after Revit restarts.
            if (LanguageExtension.GetLanguageType() == Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
            {
                pushButton.SetText(Text227())
                .SetToolTip(Text228());
            }

            // Called after the button exists so the fully built panel is the one being placed.
            ribbonPanel.MoveToRibbonTab();
            // Keeps this panel out of the toolbar.
            ribbonPanel.SetAllowInToolBar(false);
            // Hands the panel's visibility to a helper that reacts to other ribbons, instead of
            // fixing it here as the debug panel does.
            RibbonControl.RibbonModifyUtils.AutoVisibleWhenAnyRibbonAvailable(ribbonPanel.GetRibbonPanel());
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Does nothing if startup never assigned the panel.
            ribbonPanel?.Remove();
            return Result.Succeeded;
        }
    }
}
