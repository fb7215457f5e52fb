/*
 * Builds two ribbon panels of up and down buttons that move an electrical circuit within its panel
 * schedule, and defines the four commands they run. The left pair acts on a circuit id that
 * RbsSystemSelectorTabCreatePanelService pushes in through its UpdatedCircuitId event, stored in
 * static fields. The right pair acts on the first element in the current selection. Every command
 * hands its id and the active document to PanelScheduleMoveCircuitController inside the service's
 * Scope, so OnStartup must have created that static service before any button runs. OnShutdown
 * removes both panels and disposes the service.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Resources;
using zalrator.Revit.DB;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.RibbonControl;
using zalrator.WireInConduit.Revit.Services;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit
{
    public class AppMenuMoveCircuit : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            //Left
            _RibbonPanelRbsSystem = application.CreatePanel(StringTable.Text229());
            // The title keeps only the text before the first dot of the panel name, so a name of
            // "A.B" gives "A", and a name with no dot is kept whole.
            _RibbonPanelRbsSystem.Title = _RibbonPanelRbsSystem.Name.Split('.')[0];
            var pushButtonRbsSystemSelectorUp = _RibbonPanelRbsSystem.CreatePushButton<CommandRbsSystemSelectorUp>(StringTable.Text230())
                .SetToolTip(StringTable.Text231())
                .SetLargeImage(StringTable.Text232())
                .SetShowText(false);

            var pushButtonRbsSystemSelectorDown = _RibbonPanelRbsSystem.CreatePushButton<CommandRbsSystemSelectorDown>(StringTable.Text233())
                .SetToolTip(StringTable.Text234())
                .SetLargeImage(StringTable.Text235())
                .SetShowText(false);

            // Both pairs are stacked with Up passed first, even though the right panel creates its
            // Down button before its Up button.
            _RibbonPanelRbsSystem.RowLargeStackedItems(pushButtonRbsSystemSelectorUp, pushButtonRbsSystemSelectorDown);
            _RibbonPanelRbsSystem.SetAllowInToolBar(false);

            //Apenas no painel Circuito
            _RbsSystemSelectorTabCreatePanelService = new RbsSystemSelectorTabCreatePanelService(_RibbonPanelRbsSystem, RbsSystemPanelType.CircuitSystemPanel);
            // Each circuit id the service reports is parsed and written into both static ElementId
            // fields. The two selector commands therefore target the same circuit and keep it
            // between clicks until the next report.
            _RbsSystemSelectorTabCreatePanelService.UpdatedCircuitId += (s) =>
            {
                CommandRbsSystemSelectorUp.ElementId = ElementId.InvalidElementId.Parse(s);
                CommandRbsSystemSelectorDown.ElementId = ElementId.InvalidElementId.Parse(s);
            };

            //Right
            _RibbonPanelMove = application.CreatePanel(StringTable.Text236());
            _RibbonPanelMove.Title = _RibbonPanelMove.Name.Split('.')[0];

            // The right buttons reuse the left buttons' label, tooltip and image strings, so Down
            // and Up look alike in both panels.
            var pushButtonCircuitDown = _RibbonPanelMove.CreatePushButton<CommandModifyMoveCircuitDown>(StringTable.Text233())
                .SetToolTip(StringTable.Text234())
                .SetLargeImage(StringTable.Text235())
                .SetShowText(false);

            var pushButtonCircuitUp = _RibbonPanelMove.CreatePushButton<CommandModifyMoveCircuitUp>(StringTable.Text230())
                .SetToolTip(StringTable.Text231())
                .SetLargeImage(StringTable.Text232())
                .SetShowText(false);

            _RibbonPanelMove.RowLargeStackedItems(pushButtonCircuitUp, pushButtonCircuitDown);
            _RibbonPanelMove.MoveToRibbonTab();
            _RibbonPanelMove.SetAllowInToolBar(false);

            _RibbonPanelMove.GetRibbonPanel().AutoVisibleWhenAnyRibbonAvailable();
            // In a Brazilian Portuguese session the labels and tooltips are replaced after
            // creation, and the same Up and Down pair of strings is applied to both panels.
            if (LanguageExtension.GetLanguageType() == Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
            {
                pushButtonRbsSystemSelectorUp.SetText(StringTable.Text237()).SetToolTip(StringTable.Text238());
                pushButtonRbsSystemSelectorDown.SetText(StringTable.Text239()).SetToolTip(StringTable.Text240());
                pushButtonCircuitUp.SetText(StringTable.Text237()).SetToolTip(StringTable.Text238());
                pushButtonCircuitDown.SetText(StringTable.Text239()).SetToolTip(StringTable.Text240());
            }
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Null-conditional calls let shutdown run even when startup stopped before these
            // fields were assigned.
            _RibbonPanelRbsSystem?.Remove();
            _RibbonPanelMove?.Remove();
            _RbsSystemSelectorTabCreatePanelService?.Dispose();
            return Result.Succeeded;
        }

        private const string Text_Left1 = "Move\rUp";
        private const string Text_Left2 = "Move\rDown";
        private const string Tooltip_Left_F1 = "Moves the selected circuit to the slot above.";
        private const string Tooltip_Left_F2 = "Moves the selected circuit to the slot below.";

        private const string Text_Right1 = "Mover\rAcima";
        private const string Text_Right2 = "Mover\rAbaixo";
        private const string Tooltip_Right_F1 = "Move o circuito selecionado para acima na tabela de painéis.";
        private const string Tooltip_Right_F2 = "Move o circuito selecionado para abaixo na tabela de painéis.";

        private RibbonPanel _RibbonPanelRbsSystem;
        private RibbonPanel _RibbonPanelMove;
        /// <summary>
        /// Static so the nested command classes, which Revit instantiates on its own, can reach the
        /// one service created in OnStartup. Each Execute disposes its Scope, and a command run
        /// before OnStartup would find this field null.
        /// </summary>
        private static RbsSystemSelectorTabCreatePanelService _RbsSystemSelectorTabCreatePanelService;

        /// <summary>
        /// Vertical Moves
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        public class CommandRbsSystemSelectorDown : IExternalCommand, IExternalCommandAvailability
        {
            /// <summary>
            /// Written only by the UpdatedCircuitId handler and shared by every instance of this
            /// command. It stays null until the first report, which keeps the command unavailable.
            /// </summary>
            public static ElementId ElementId;
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                var document = commandData.Application.ActiveUIDocument.Document;
                // The value returned by Scope is disposed when the move finishes or throws.
                using (_RbsSystemSelectorTabCreatePanelService.Scope)
                {
                    var panelScheduleController = new PanelScheduleMoveCircuitController();
                    panelScheduleController.MoveCircuitDown(document, ElementId);
                    return Result.Succeeded;
                }
            }

            /// <summary>
            /// Enabled only when a circuit id is stored, it resolves to an electrical system in the
            /// active document, and that system has base equipment. Unlike the Up command, there is
            /// no slot check here.
            /// </summary>
            public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
            {
                if (ElementId == null)
                    return false;
                Document document = applicationData.ActiveUIDocument.Document;
                var electricalSystem = ElementId.GetElement<ElectricalSystem>(document);
                if (electricalSystem == null)
                    return false;

                return electricalSystem.BaseEquipment != null;
            }
        }

        /// <summary>
        /// Vertical Moves
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        public class CommandRbsSystemSelectorUp : IExternalCommand, IExternalCommandAvailability
        {
            public static ElementId ElementId;
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                var document = commandData.Application.ActiveUIDocument.Document;
                var electricalSystem = ElementId.GetElement<ElectricalSystem>(document);
                using (_RbsSystemSelectorTabCreatePanelService.Scope)
                {
                    var panelScheduleController = new PanelScheduleMoveCircuitController();
                    panelScheduleController.MoveCircuitUp(document, ElementId);
                    return Result.Succeeded;
                }
            }

            /// <summary>
            /// Same checks as the Down command plus StartSlot above 1, so a circuit starting in
            /// slot 1 leaves the button disabled, while one starting in slot 3 enables it.
            /// </summary>
            public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
            {
                if (ElementId == null)
                    return false;

                Document document = applicationData.ActiveUIDocument.Document;

                var electricalSystem = ElementId.GetElement<ElectricalSystem>(document);
                if (electricalSystem == null)
                    return false;
                if (electricalSystem.BaseEquipment == null)
                    return false;
                return electricalSystem.StartSlot > 1;
            }
        }

        /// <summary>
        /// Modify
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        public class CommandModifyMoveCircuitDown : SingleElectricalSystemWithPanelAvailability, IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                var uiDocument = commandData.Application.ActiveUIDocument;
                var document = uiDocument.Document;
                // Only the first selected id is used, and any other selected elements are ignored.
                var elementId = uiDocument.Selection.GetElementIds().FirstOrDefault();

                using (_RbsSystemSelectorTabCreatePanelService.Scope)
                {
                    var panelScheduleController = new PanelScheduleMoveCircuitController();
                    panelScheduleController.MoveCircuitDown(document, elementId);
                    return Result.Succeeded;
                }
            }
        }

        /// <summary>
        /// Modify
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        public class CommandModifyMoveCircuitUp : SingleElectricalSystemWithPanelAvailability, IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                var uiDocument = commandData.Application.ActiveUIDocument;
                var document = uiDocument.Document;
                var elementId = uiDocument.Selection.GetElementIds().FirstOrDefault();

                using (_RbsSystemSelectorTabCreatePanelService.Scope)
                {
                    var panelScheduleController = new PanelScheduleMoveCircuitController();
                    panelScheduleController.MoveCircuitUp(document, elementId);
                    return Result.Succeeded;
                }
            }

            /// <summary>
            /// Adds the slot rule to the base availability. ElectricalSystem comes from the base
            /// class and is read only after the base check returns true, and a StartSlot of 1
            /// disables the button.
            /// </summary>
            public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
            {
                if (!base.IsCommandAvailable(applicationData, selectedCategories))
                    return false;
                return ElectricalSystem.StartSlot > 1;
            }
        }
    }
}
