/*
 * Registers two ribbon panels, each with a Move Up and a Move Down button, which shift an
 * electrical circuit one slot in its panel schedule through PanelScheduleMoveCircuitController.
 * One pair acts on the circuit id last reported by the UpdatedCircuitId event of
 * RbsSystemSelectorTabCreatePanelService; that id is stored in static fields of the two command
 * classes. The other pair acts on the first element in the current selection. All four commands
 * run the move inside the service's Scope, so OnStartup must create the service before any command
 * executes, and OnShutdown removes both panels and disposes the service.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.DB;
using zalrator.Revit.UI;
using zalrator.Revit.UI.ContextMenu;
using zalrator.WireInConduit.Revit.RibbonControl;
using zalrator.WireInConduit.Revit.Services;
using System.Linq;

namespace zalrator.WireInConduit.Revit
{
    /// <summary>
    /// Revit external application whose OnStartup builds both panels and wires the service event,
    /// and whose nested classes are the commands those panels invoke.
    /// </summary>
    public class AppMenuMoveCircuit : IExternalApplication
    {
        #region Constants
        /// <summary>
        /// The \r separates the two words of each label. The Br variants replace both labels and
        /// tooltips at startup when Revit runs in Brazilian Portuguese.
        /// </summary>
        private const string TextMoveUp = "Move\rUp";
        private const string TextMoveDown = "Move\rDown";
        private const string ToolTipMoveUp = "Moves the selected circuit to the slot above.";
        private const string ToolTipMoveDown = "Moves the selected circuit to the slot below.";
        private const string TextMoveUpBr = "Mover\rAcima";
        private const string TextMoveDownBr = "Mover\rAbaixo";
        private const string ToolTipMoveUpBr = "Move o circuito selecionado " +
            "para acima na tabela de painéis.";
        private const string ToolTipMoveDownBr = "Move o circuito selecionado " +
            "para abaixo na tabela de painéis.";
        #endregion

        public Result OnStartup(UIControlledApplication application)
        {
            rbsSystemSelectorRibbonPanel = application.CreatePanel("WireInConduit.RbsCircuit");
            // The title is the part of the panel name before the first dot, so
            // "WireInConduit.RbsCircuit" gives the title "WireInConduit".
            rbsSystemSelectorRibbonPanel.Title = rbsSystemSelectorRibbonPanel.Name.Split('.').First();
            // Each button is bound to its command type, gets an icon and hides its text, so only
            // the icon shows until text is set again.
            var pushButtonRibbonUp = rbsSystemSelectorRibbonPanel.CreatePushButton<CommandRbsSystemSelectorUp>(TextMoveUp)
                .SetToolTip(ToolTipMoveUp)
                .SetLargeImage("/Resources/Icons/MoveUp_Light.tiff")
                .SetShowText(false);

            var pushButtonRibbonDown = rbsSystemSelectorRibbonPanel.CreatePushButton<CommandRbsSystemSelectorDown>(TextMoveDown)
                .SetToolTip(ToolTipMoveDown)
                .SetLargeImage("/Resources/Icons/MoveDown_Light.tiff")
                .SetShowText(false);

            // Stacks both buttons in a single row, with Up placed first.
            rbsSystemSelectorRibbonPanel.RowLargeStackedItems(pushButtonRibbonUp, pushButtonRibbonDown);
            rbsSystemSelectorRibbonPanel.SetAllowInToolBar(false);

            // The service is tied to this panel and to circuit system panels. Its UpdatedCircuitId
            // event is what fills the static ElementId fields read by the selector commands below.
            rbsSystemSelectorTabCreatePanelService = new RbsSystemSelectorTabCreatePanelService(
                rbsSystemSelectorRibbonPanel,
                RbsSystemPanelType.CircuitSystemPanel);

            rbsSystemSelectorTabCreatePanelService.UpdatedCircuitId += (id =>
            {
                // Both command classes receive the same parsed id, so their availability checks
                // and Execute act on the circuit the service reported most recently.
                CommandRbsSystemSelectorUp.ElementId = zalrator.Revit.DB.ElementIdExtension.Parse(ElementId.InvalidElementId, id);
                CommandRbsSystemSelectorDown.ElementId = zalrator.Revit.DB.ElementIdExtension.Parse(ElementId.InvalidElementId, id);
            });

            // The second panel holds commands that act on the current selection rather than on the
            // id reported by the service.
            modifyRibbonPanel = application.CreatePanel("WireInConduit.Circuit");
            modifyRibbonPanel.Title = modifyRibbonPanel.Name.Split('.').First();

            var pushButtonModifyMoveDown = modifyRibbonPanel.CreatePushButton<CommandModifyMoveCircuitDown>(TextMoveDown)
                .SetToolTip(ToolTipMoveDown)
                .SetLargeImage("/Resources/Icons/MoveDown_Light.tiff")
                .SetShowText(false);
            var pushButtonModifyMoveUp = modifyRibbonPanel.CreatePushButton<CommandModifyMoveCircuitUp>(TextMoveUp)
                .SetToolTip(ToolTipMoveUp)
                .SetLargeImage("/Resources/Icons/MoveUp_Light.tiff")
                .SetShowText(false);
            // Down was created first, but the row lists Up first, matching the order of the first
            // panel.
            modifyRibbonPanel.RowLargeStackedItems(pushButtonModifyMoveUp, pushButtonModifyMoveDown);

            modifyRibbonPanel.MoveToRibbonTab();
            modifyRibbonPanel.SetAllowInToolBar(false);

            RibbonModifyUtils.AutoVisibleWhenAnyRibbonAvailable(modifyRibbonPanel.GetRibbonPanel());

            // Localization runs after every button exists and overwrites both text and tooltip on
            // all four buttons.
            if (LanguageExtension.GetLanguageType() == Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
            {
                pushButtonRibbonUp.SetText(TextMoveUpBr).SetToolTip(ToolTipMoveUpBr);
                pushButtonRibbonDown.SetText(TextMoveDownBr).SetToolTip(ToolTipMoveDownBr);

                pushButtonModifyMoveUp.SetText(TextMoveUpBr).SetToolTip(ToolTipMoveUpBr);
                pushButtonModifyMoveDown.SetText(TextMoveDownBr).SetToolTip(ToolTipMoveDownBr);
            }

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // The null-conditional calls turn shutdown into a no-op for any panel or service that
            // was never created.
            rbsSystemSelectorRibbonPanel?.Remove();
            modifyRibbonPanel?.Remove();

            rbsSystemSelectorTabCreatePanelService?.Dispose();
            return Result.Succeeded;
        }

        #region CommandRbsSystemSelector
        /// <summary>
        /// This field is static because the nested command classes have no instance of
        /// AppMenuMoveCircuit to reach; all four commands use its Scope.
        /// </summary>
        private static RbsSystemSelectorTabCreatePanelService rbsSystemSelectorTabCreatePanelService;
        private RibbonPanel rbsSystemSelectorRibbonPanel;

        /// <summary>
        /// Moves the circuit held in the static ElementId down one slot. It is available only when
        /// that id resolves to an ElectricalSystem that has a BaseEquipment.
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        public class CommandRbsSystemSelectorDown : IExternalCommand, IExternalCommandAvailability
        {
            /// <summary>
            /// The field starts as null, so IsCommandAvailable returns false until the service has
            /// raised UpdatedCircuitId at least once.
            /// </summary>
            public static ElementId ElementId = null;
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                var document = commandData.Application.ActiveUIDocument.Document;

                // The using block disposes the Scope after the move, including when
                // MoveCircuitDown throws.
                using (rbsSystemSelectorTabCreatePanelService.Scope)
                {
                    var panelScheduleMoveCircuitController = new PanelScheduleMoveCircuitController();
                    panelScheduleMoveCircuitController.MoveCircuitDown(document, ElementId);
                }

                return Result.Succeeded;
            }

            public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
            {
                // Each check returns false at the first gap: no id, no ElectricalSystem element
                // for the id, or no BaseEquipment to hold its slot.
                if (ElementId == null) return false;
                var document = applicationData.ActiveUIDocument.Document;
                var electricalSystem = ElementId.GetElement<ElectricalSystem>(document);
                if (electricalSystem == null) return false;
                if (electricalSystem.BaseEquipment == null) return false;
                return true;
            }
        }

        /// <summary>
        /// Same as the Down command, but it is also disabled when the circuit already sits in the
        /// first slot.
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        public class CommandRbsSystemSelectorUp : IExternalCommand, IExternalCommandAvailability
        {
            public static ElementId ElementId = null;
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                var document = commandData.Application.ActiveUIDocument.Document;
                var electricalSystem = ElementId.GetElement<ElectricalSystem>(document);

                using (rbsSystemSelectorTabCreatePanelService.Scope)
                {
                    var panelScheduleMoveCircuitController = new PanelScheduleMoveCircuitController();
                    panelScheduleMoveCircuitController.MoveCircuitUp(document, ElementId);
                }

                return Result.Succeeded;
            }

            public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
            {
                if (ElementId == null) return false;
                var document = applicationData.ActiveUIDocument.Document;
                var electricalSystem = ElementId.GetElement<ElectricalSystem>(document);
                if (electricalSystem == null) return false;
                if (electricalSystem.BaseEquipment == null) return false;
                // A StartSlot of 1 makes the command unavailable; a StartSlot of 3 passes and
                // allows a move toward slot 2.
                if (electricalSystem.StartSlot <= 1) return false; // Is first
                return true;
            }
        }
        #endregion

        #region CommandModifyMoveCircuit
        private RibbonPanel modifyRibbonPanel;

        /// <summary>
        /// Availability comes from the SingleElectricalSystemWithPanelAvailability base class;
        /// Execute moves the first selected element down.
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        public class CommandModifyMoveCircuitDown : SingleElectricalSystemWithPanelAvailability, IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                var uidocument = commandData.Application.ActiveUIDocument;
                var document = uidocument.Document;
                // FirstOrDefault returns null when the selection is empty.
                var elementId = uidocument.Selection.GetElementIds().FirstOrDefault();

                // Uses the static Scope of the selector service, so this command also depends on
                // OnStartup having created that service.
                using (rbsSystemSelectorTabCreatePanelService.Scope)
                {
                    var panelScheduleMoveCircuitController = new PanelScheduleMoveCircuitController();
                    panelScheduleMoveCircuitController.MoveCircuitDown(document, elementId);
                }

                return Result.Succeeded;
            }
        }

        [Transaction(TransactionMode.Manual)]
        public class CommandModifyMoveCircuitUp : SingleElectricalSystemWithPanelAvailability, IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                var uidocument = commandData.Application.ActiveUIDocument;
                var document = uidocument.Document;
                var elementId = uidocument.Selection.GetElementIds().FirstOrDefault();

                using (rbsSystemSelectorTabCreatePanelService.Scope)
                {
                    var panelScheduleMoveCircuitController = new PanelScheduleMoveCircuitController();
                    panelScheduleMoveCircuitController.MoveCircuitUp(document, elementId);
                }

                return Result.Succeeded;
            }
            /// <summary>
            /// Runs the base check first, so ElectricalSystem is read only after the base check
            /// passes. It then adds the same first-slot rule as CommandRbsSystemSelectorUp.
            /// </summary>
            public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
            {
                if (!base.IsCommandAvailable(applicationData, selectedCategories)) return false;
                if (ElectricalSystem.StartSlot <= 1) return false; // Is first
                return true;
            }
        }
        #endregion
    }
}
