/*
 * Builds two ribbon panels of move-up and move-down buttons for electrical circuits, plus a helper
 * that reorders the "zalrator" ribbon tab. One pair of commands moves the circuit most recently
 * reported by a selector service, which it reads from static ElementId fields; the other pair
 * moves the first selected element. All four commands pass the document and id to
 * PanelScheduleMoveCircuitController. Both up commands are disabled when the circuit starts at
 * slot 1 or lower. Portuguese texts replace the English ones when Revit runs in Brazilian
 * Portuguese.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zalrator.WireInConduit.Revit.RibbonControl;


using zalrator.WireInConduit.Revit.Services;
using zalrator.Revit.UI;
using zalrator.Revit.DB;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB;
using zalrator.Revit.Async;

namespace zalrator.WireInConduit.Revit
{
    /// <summary>
    /// Both panels are kept in fields so that OnShutdown can remove them. The selector service is
    /// kept so that OnShutdown can dispose it.
    /// </summary>
    public class AppMenuMoveCircuit : IExternalApplication
    {
        private const string TextMoveUp = "Move\rUp";
        private const string TextMoveDown = "Move\rDown";
        const string ToolTipMoveUp = "Moves the selected circuit to the slot above.";
        const string ToolTipMoveDown = "Moves the selected circuit to the slot below.";

        /// <summary>
        /// These Portuguese texts are used only when the language check at the end of OnStartup
        /// matches. Otherwise the English constants above stay in place.
        /// </summary>
        const string TextMoveUpBr = "Mover\rAcima";
        const string TextMoveDownBr = "Mover\rAbaixo";
        const string ToolTipMoveUpBr = "Move o circuito selecionado para acima na tabela de painéis.";
        const string ToolTipMoveDownBr = "Move o circuito selecionado para abaixo na tabela de painéis.";

        RibbonPanel rbsSystemSelectorRibbonPanel;
        RibbonPanel modifyRibbonPanel;
        RbsSystemSelectorTabCreatePanelService rbsSystemSelectorTabCreatePanelService;

        public Result OnStartup(UIControlledApplication application)
        {

            // Split('.')[0] below keeps the text before the first dot. For example, a name "A.B"
            // gives the title "A", and a name with no dot is used whole.
            rbsSystemSelectorRibbonPanel = application.CreatePanel("WireInConduit.RbsCircuit");
            // Use the first part of the name as the panel title
            rbsSystemSelectorRibbonPanel.Title = rbsSystemSelectorRibbonPanel.Name.Split('.')[0];

            // Buttons
            var rbsSystemSelectorRibbonPanelCommandUp = rbsSystemSelectorRibbonPanel.CreatePushButton<CommandRbsSystemSelectorUp>(TextMoveUp).SetToolTip(ToolTipMoveUp).SetLargeImage("/Resources/Icons/MoveUp_Light.tiff").SetShowText(false);
            var rbsSystemSelectorRibbonPanelCommandDown = rbsSystemSelectorRibbonPanel.CreatePushButton<CommandRbsSystemSelectorDown>(TextMoveDown).SetToolTip(ToolTipMoveDown).SetLargeImage("/Resources/Icons/MoveDown_Light.tiff").SetShowText(false);

            // Both buttons go into one stacked row with Up first. Their variables are kept because
            // the language block at the end of OnStartup retitles them.
            rbsSystemSelectorRibbonPanel.RowLargeStackedItems(rbsSystemSelectorRibbonPanelCommandUp, rbsSystemSelectorRibbonPanelCommandDown);

            // Not allowed in toolbar
            rbsSystemSelectorRibbonPanel.SetAllowInToolBar(false);

            // The service is bound to this panel and to circuit systems. Its UpdatedCircuitId
            // event is the only place where the selector commands learn which circuit to move.
            rbsSystemSelectorTabCreatePanelService = new RbsSystemSelectorTabCreatePanelService(rbsSystemSelectorRibbonPanel, RbsSystemPanelType.CircuitSystemPanel);
            // Each report writes the same id to both selector commands, so Up and Down always
            // target one circuit. Until the first report, both static fields are null and both
            // commands stay unavailable.
            rbsSystemSelectorTabCreatePanelService.UpdatedCircuitId += (id) =>
            {
                CommandRbsSystemSelectorUp.ElementId = Autodesk.Revit.DB.ElementId.InvalidElementId.Parse(id);
                CommandRbsSystemSelectorDown.ElementId = Autodesk.Revit.DB.ElementId.InvalidElementId.Parse(id);
            };

            // This second panel works from the current selection rather than from the service.
            modifyRibbonPanel = application.CreatePanel("WireInConduit.Circuit");
            // Use the first part of the name as the panel title
            modifyRibbonPanel.Title = modifyRibbonPanel.Name.Split('.')[0];

            // Buttons
            var modifyRibbonPanelMoveDown = modifyRibbonPanel.CreatePushButton<CommandModifyMoveCircuitDown>(TextMoveDown).SetToolTip(ToolTipMoveDown).SetLargeImage("/Resources/Icons/MoveDown_Light.tiff").SetShowText(false);
            var modifyRibbonPanelMoveUp = modifyRibbonPanel.CreatePushButton<CommandModifyMoveCircuitUp>(TextMoveUp).SetToolTip(ToolTipMoveUp).SetLargeImage("/Resources/Icons/MoveUp_Light.tiff").SetShowText(false);

            // Down is created before Up, but the row is filled Up first, the same order as the
            // selector panel.
            modifyRibbonPanel.RowLargeStackedItems(modifyRibbonPanelMoveUp, modifyRibbonPanelMoveDown);
            modifyRibbonPanel.MoveToRibbonTab();

            // Not allowed in toolbar
            modifyRibbonPanel.SetAllowInToolBar(false);

            modifyRibbonPanel.GetRibbonPanel().AutoVisibleWhenAnyRibbonAvailable();

            // This check runs after all four buttons exist, so it overrides the English text and
            // tooltip already set on each of them.
            if (LanguageExtension.GetLanguageType() == Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese)
            {
                rbsSystemSelectorRibbonPanelCommandUp.SetText(TextMoveUpBr).SetToolTip(ToolTipMoveUpBr);
                rbsSystemSelectorRibbonPanelCommandDown.SetText(TextMoveDownBr).SetToolTip(ToolTipMoveDownBr);

                modifyRibbonPanelMoveUp.SetText(TextMoveUpBr).SetToolTip(ToolTipMoveUpBr);
                modifyRibbonPanelMoveDown.SetText(TextMoveDownBr).SetToolTip(ToolTipMoveDownBr);
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// If OnStartup stopped before assigning a field, that field is still null, and the ?.
        /// operator skips it.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            rbsSystemSelectorRibbonPanel?.Remove();
            modifyRibbonPanel?.Remove();

            rbsSystemSelectorTabCreatePanelService?.Dispose();

            return Result.Succeeded;
        }

        #region Command

        /// <summary>
        /// Moves the circuit held in ElementId down. Its availability check has no slot rule, so
        /// any circuit that has base equipment enables it.
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        public class CommandRbsSystemSelectorDown : IExternalCommand, IExternalCommandAvailability
        {
            /// <summary>
            /// This static field is shared by every instance and is written by the service handler
            /// in OnStartup. While it is null, the command is unavailable.
            /// </summary>
            public static ElementId ElementId;
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                Document document = commandData.Application.ActiveUIDocument.Document;
                var panelScheduleMoveCircuitController = new PanelScheduleMoveCircuitController();
                panelScheduleMoveCircuitController.MoveCircuitDown(document, ElementId);
                return Result.Succeeded;
            }

            /// <summary>
            /// Returns true only when the id resolves to an ElectricalSystem in the active document
            /// that has BaseEquipment, meaning the circuit is connected to a panel.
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

                return true;
            }
        }

        /// <summary>
        /// Works like the Down command, with an extra slot check in its availability.
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        public class CommandRbsSystemSelectorUp : IExternalCommand, IExternalCommandAvailability
        {
            public static ElementId ElementId;
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                Document document = commandData.Application.ActiveUIDocument.Document;

                var electricalSystem = ElementId.GetElement<ElectricalSystem>(document);

                var panelScheduleMoveCircuitController = new PanelScheduleMoveCircuitController();
                panelScheduleMoveCircuitController.MoveCircuitUp(document, ElementId);

                return Result.Succeeded;
            }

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

                // A circuit starting at slot 1 or lower has no slot above it. For example,
                // StartSlot 1 disables Up, while StartSlot 3 leaves it enabled.
                if (electricalSystem.StartSlot <= 1)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// All of its availability comes from the base class.
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        public class CommandModifyMoveCircuitDown : SingleElectricalSystemWithPanelAvailability, IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                UIDocument activeUIDocument = commandData.Application.ActiveUIDocument;
                Document document = activeUIDocument.Document;
                // Only the first selected id is moved; any other selected elements are ignored.
                ElementId selected = activeUIDocument.Selection.GetElementIds().FirstOrDefault();
                var panelScheduleMoveCircuitController = new PanelScheduleMoveCircuitController();
                panelScheduleMoveCircuitController.MoveCircuitDown(document, selected);
                return Result.Succeeded;
            }
        }

        [Transaction(TransactionMode.Manual)]
        public class CommandModifyMoveCircuitUp : SingleElectricalSystemWithPanelAvailability, IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
            {
                UIDocument activeUIDocument = commandData.Application.ActiveUIDocument;
                Document document = activeUIDocument.Document;
                ElementId selected = activeUIDocument.Selection.GetElementIds().FirstOrDefault();
                var panelScheduleMoveCircuitController = new PanelScheduleMoveCircuitController();
                panelScheduleMoveCircuitController.MoveCircuitUp(document, selected);
                return Result.Succeeded;
            }

            /// <summary>
            /// The inherited check runs first, so the ElectricalSystem property is read only after
            /// that check has passed. Then the same slot rule as the selector Up command applies.
            /// </summary>
            public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
            {
                if (!base.IsCommandAvailable(applicationData, selectedCategories))
                    return false;

                if (this.ElectricalSystem.StartSlot <= 1)
                    return false;

                return true;
            }
        }

        #endregion
    }

    /// <summary>
    /// This class does not implement IExternalApplication. Its static OnStartup and OnShutdown take
    /// effect only when some caller invokes them.
    /// </summary>
    public class AppMenuOrder
    {
        /// <summary>
        /// The tab id and the title of the panel to move first are the same string.
        /// </summary>
        const string TabId = "zalrator";
        const string PanelMoveFirst = "zalrator";

        public static Result OnStartup(UIControlledApplication application)
        {
            // Waiting for ApplicationInitialized means panels that other startup code adds already
            // exist when the tab is ordered.
            application.ControlledApplication.ApplicationInitialized += ControlledApplication_ApplicationInitialized;
            return Result.Succeeded;
        }
        public static Result OnShutdown(UIControlledApplication application)
        {
            // Removes the same static handler, so the reordering is not repeated.
            application.ControlledApplication.ApplicationInitialized -= ControlledApplication_ApplicationInitialized;
            return Result.Succeeded;
        }
        private static void ControlledApplication_ApplicationInitialized(object sender, Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs e)
        {
            OrderPanelAndMove();
        }
        /// <summary>
        /// Sorts the tab's panels by title, then moves the panel titled "zalrator" to the front.
        /// For example, a sorted order Alpha, Beta, zalrator becomes zalrator, Alpha, Beta.
        /// </summary>
        public static void OrderPanelAndMove()
        {
            Autodesk.Windows.RibbonTab ribbonTab = TabId.GetRibbonTab();
            ribbonTab?.SetPanelsOrderByTitle();

            // The sort above is null-conditional, so a missing tab is caught here before the panel
            // lookup.
            if (ribbonTab is null) return;
            // The title must match exactly. If several panels match, only the first one in sorted
            // order is moved.
            var panel = ribbonTab.Panels.FirstOrDefault(e => e.Source.Title == PanelMoveFirst);
            if (panel is null) return;
            panel.MoveRibbonPanel(0);
        }
    }

}
