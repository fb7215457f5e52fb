/*
 * Wraps the Revit panel schedule API to find templates and views, to rewrite body column
 * parameters and their formats, and to move circuits between slots. MoveCircuit and
 * UpdatePanelWhenEmpty go through InvokePanelScheduleView. That method builds a throwaway 256-slot
 * template and a view of the panel, deletes the template, runs an action on the view, and deletes
 * the view in a finally block. RebalanceLoads follows the same creation steps inline. Slot moves
 * use GetRowGroupValues to find the rows a circuit block spans, try a direct move, then fall back
 * to a swap through a free row inside a SubTransaction. The phase helpers count the ABC rotations
 * that put a circuit on phase A, and ElectricalSwitchPhases applies those rotations to a copy of
 * the circuit's loads.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using zalrator.Revit.Async;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public partial class PanelScheduleTemplateService
    {
        /// <summary>
        /// Used in three ways: as the slot count of the temporary templates, as the iteration cap
        /// in the slot searches, and as the "no row found" result of FindFreeRow.
        /// </summary>
        const int NUMBER_SLOTS_MAX = 256;
        const int NUMBER_SLOTS_MOVE = 2;
        const int COLUMN_NUMBER = 1;

        /// <summary>
        /// Returns a lazy query over template instances only, not element types, so each
        /// enumeration runs the collector again against the current document.
        /// </summary>
        public IEnumerable<PanelScheduleTemplate> Select(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(PanelScheduleTemplate))
                .Cast<PanelScheduleTemplate>();
        }
        /// <summary>
        /// Exact, case-sensitive name match; returns null when no template has that name, and the
        /// first one found when several do.
        /// </summary>
        public PanelScheduleTemplate Select(Document document, string name)
        {
            return Select(document).FirstOrDefault(e => e.Name == name);
        }

        /// <summary>
        /// For each template whose body has a column bound to oldParameterId, rebinds the first
        /// such column to newParameterId and regenerates the views built from that template. The
        /// result is true once any template has been rebound. Model changes here need an open
        /// transaction held by the caller.
        /// </summary>
        public bool ReplaceScheduleTemplateAndViewParameter(Document document, ElementId oldParameterId, ElementId newParameterId)
        {
            var panelScheduleTemplates = this.Select(document);
            bool any = false;
            foreach (var panelScheduleTemplate in panelScheduleTemplates)
            {
                // GetBodyParameterIds maps column number to parameter id, so this keeps only the
                // columns currently showing the old parameter.
                var key = GetBodyParameterIds(panelScheduleTemplate).Where(e => e.Value == oldParameterId);
                if (key.Any())
                {
                    var keyValuePair = key.FirstOrDefault();
                    // The |= keeps the result true after the first template that succeeds, even if
                    // later templates fail.
                    any |= SetBodyParameter(panelScheduleTemplate, keyValuePair.Key, newParameterId);
                    if(any)
                    {
                        GenerateInstanceFromTemplate(panelScheduleTemplate);
                    }
                }
            }
            return any;
        }

        /// <summary>
        /// Same lazy collector pattern as Select, but for panel schedule view instances.
        /// </summary>
        public IEnumerable<PanelScheduleView> SelectPanelScheduleView(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(PanelScheduleView))
                .Cast<PanelScheduleView>();
        }
        /// <summary>
        /// Returns null when no view has this exact name.
        /// </summary>
        public PanelScheduleView SelectPanelScheduleView(Document document, string name)
        {
            return SelectPanelScheduleView(document).FirstOrDefault(e => e.Name == name);
        }

        /// <summary>
        /// Moves one circuit in the panel's temporary schedule view. When moveDownOrUp is true it
        /// moves up, and falls back to moving across only when the circuit is past column 1. When
        /// false, a circuit in column 1 first tries to move across, then tries to move down. Each
        /// attempt returns on the first success, so at most one move happens per call.
        /// </summary>
        public void MoveCircuit(FamilyInstance panel, ElectricalSystem electricalSystem = null,bool moveDownOrUp = false)
        {
            // Panels for which the GetElectricalSystem extension yields nothing are left
            // untouched, and no temporary template or view is created.
            if (!(panel.GetElectricalSystem().Any()))
                return;

            InvokePanelScheduleView(panel, (panelScheduleView) =>
            {
                var table = panelScheduleView.GetElectricalSystemTable();
                // With no electricalSystem argument this takes the first table entry holding any
                // circuit; otherwise it takes the entry whose circuit id matches.
                var keyValuePair = table.FirstOrDefault(e => e.Value is ElectricalSystem value ? electricalSystem is null ? true : value.Id == electricalSystem?.Id : false);
                int nRow = keyValuePair.Key.Row;
                int nCol = keyValuePair.Key.Col;

                if (moveDownOrUp)
                {
                    if (MoveSlotUp(panelScheduleView, nRow, nCol))
                        return;
                    if (nCol > 1)
                        if (MoveSlotAcross(panelScheduleView, nRow, nCol))
                            return;
                }
                else
                {
                    if (nCol == 1)
                        if (MoveSlotAcross(panelScheduleView, nRow, nCol))
                            return;
                    if (MoveSlotDown(panelScheduleView, nRow, nCol))
                        return;
                }
            });
        }

        /// <summary>
        /// Returns the first row of the block containing (nRow, nCol) and reports the block's first
        /// and last rows. Grouped slots are matched by group number; otherwise rows holding the
        /// same circuit id, as with a multi-pole circuit, form the block. An empty, ungrouped slot
        /// gives a one-row block. Example: a circuit fills rows 5 to 7 and the call starts at row
        /// 6; the upward walk sets the start to 5, the downward walk from 5 sets the end to 6 and
        /// then 7, and row 8 stops it, so the method returns 5.
        /// </summary>
        private int GetRowGroupValues(PanelScheduleView panelScheduleView, int nRow, int nCol, out int nRowStart, out int nRowEnd)
        {
            int nGroupValue = panelScheduleView.IsSlotGrouped(nRow, nCol);
            nRowStart = nRow;
            nRowEnd = nRow;

            // A nonzero value from IsSlotGrouped is a group number shared by all slots of the
            // group.
            if (nGroupValue != 0)
            {
                // Walks upward while the slot above carries the same group number, leaving nRow on
                // the block's first row so the downward walk covers the whole block.
                while (panelScheduleView.IsSlotGrouped(nRow - 1, nCol) == nGroupValue)
                {
                    nRowStart = nRow - 1;
                    nRow = nRow - 1;
                }
                while (panelScheduleView.IsSlotGrouped(nRow + 1, nCol) == nGroupValue)
                {
                    nRowEnd = nRow + 1;
                    nRow = nRow + 1;
                }
                // Resets nRow so the value returned is the block's first row, not its last.
                nRow = nRowStart;
            }
            else
            {
                // Ungrouped slots fall back to comparing circuit ids. An empty cell yields
                // InvalidElementId and skips both walks.
                ElementId circuitId = panelScheduleView.GetCircuitIdByCell(nRow, nCol);

                if (circuitId != ElementId.InvalidElementId)
                {
                    while (panelScheduleView.GetCircuitIdByCell(nRow - 1, nCol) == circuitId)
                    {
                        nRowStart = nRow - 1;
                        nRow = nRow - 1;
                    }
                    while (panelScheduleView.GetCircuitIdByCell(nRow + 1, nCol) == circuitId)
                    {
                        nRowEnd = nRow + 1;
                        nRow = nRow + 1;
                    }
                    nRow = nRowStart;
                }
            }
            return nRow;
        }

        /// <summary>
        /// Moves the circuit block at (nRow, nCol) above the block just over it. It first tries a
        /// direct move. If that fails, it parks the neighbor block in a free row, moves the circuit
        /// into the neighbor's first row, and moves the neighbor to just below the circuit. Returns
        /// false for an empty cell, a locked block, or any failed step. The SubTransaction needs an
        /// enclosing transaction opened by the caller.
        /// </summary>
        private bool MoveSlotUp(PanelScheduleView panelScheduleView, int nRow, int nCol)
        {
            if (panelScheduleView.GetCircuitByCell(nRow, nCol) is null)
                return false;

            nRow = GetRowGroupValues(panelScheduleView, nRow, nCol, out int nRowStart, out int nRowEnd);

            if (panelScheduleView.IsSlotsLocked(nRowStart, nRowEnd, nCol))
                return false;

            // Finds the block that ends on the row directly above the circuit's first row.
            GetRowGroupValues(panelScheduleView, nRowStart - 1, nCol, out int nextRowStart, out int nextRowEnd);

            for (int iterations = 0; iterations < NUMBER_SLOTS_MAX; iterations++)
            {
                // Locked single-row neighbors are stepped over only while the circuit itself fills
                // one row. The loop ends on the first unlocked or multi-row neighbor, or after 256
                // steps.
                if ((nRowStart == nRowEnd) && (nextRowStart == nextRowEnd) && panelScheduleView.IsSlotsLocked(nextRowStart, nextRowEnd, nCol))
                    GetRowGroupValues(panelScheduleView, nextRowEnd - 1, nCol, out nextRowStart, out nextRowEnd);
                else
                    break;
            }

            // Targets the neighbor's last row, which is the row directly above when the neighbor
            // fills one row.
            if (panelScheduleView.TryMoveSlotTo(nRow, nCol, nextRowEnd, nCol))
                return true;

            // The free-row search looks below row 2 up to the circuit's first row, then after the
            // neighbor block.
            int nFreeRow = FindFreeRow(panelScheduleView, nRow, nCol, nextRowStart, nextRowEnd);

            // CanMoveSlotTo is checked before the sub-transaction opens, so a neighbor that cannot
            // be parked leaves the view untouched.
            if (panelScheduleView.CanMoveSlotTo(nextRowStart, nCol, nFreeRow, nCol))
            {
                using (var sub = new SubTransaction(panelScheduleView.Document))
                {
                    sub.Start();
                    panelScheduleView.MoveSlotTo(nextRowStart, nCol, nFreeRow, nCol);

                    // If either move fails, RollBack also undoes the parking of the neighbor, so
                    // the view returns to its state before the swap.
                    if (!panelScheduleView.TryMoveSlotTo(nRow, nCol, nextRowStart, nCol))
                    {
                        sub.RollBack();
                        return false;
                    }
                    // The neighbor lands right after the moved block. Example: the circuit fills
                    // rows 6 and 7 and the neighbor fills 4 and 5; the circuit moves to 4, and the
                    // neighbor goes to 4 + (7 - 6 + 1) = 6.
                    if (!panelScheduleView.TryMoveSlotTo(nFreeRow, nCol, nextRowStart + (nRowEnd - nRowStart + 1), nCol))
                    {
                        sub.RollBack();
                        return false;
                    }
                    sub.Commit();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirror of MoveSlotUp for the block just below the circuit. The direct move places the
        /// circuit so its last row lands on the neighbor's last row. The swap parks the neighbor in
        /// a free row, moves the circuit down, and puts the neighbor back at the circuit's old
        /// first row. It has the same false cases and the same transaction needs as MoveSlotUp.
        /// </summary>
        private bool MoveSlotDown(PanelScheduleView panelScheduleView, int nRow, int nCol)
        {
            if (panelScheduleView.GetCircuitByCell(nRow, nCol) is null)
                return false;

            nRow = GetRowGroupValues(panelScheduleView, nRow, nCol, out int nRowStart, out int nRowEnd);

            if (panelScheduleView.IsSlotsLocked(nRowStart, nRowEnd, nCol))
                return false;

            // Finds the block that starts on the row directly after the circuit's last row.
            GetRowGroupValues(panelScheduleView, nRowEnd + 1, nCol, out int nextRowStart, out int nextRowEnd);

            for (int iterations = 0; iterations < NUMBER_SLOTS_MAX; iterations++)
            {
                if ((nRowStart == nRowEnd) && (nextRowStart == nextRowEnd) && panelScheduleView.IsSlotsLocked(nextRowStart, nextRowEnd, nCol))
                    GetRowGroupValues(panelScheduleView, nextRowEnd + 1, nCol, out nextRowStart, out nextRowEnd);
                else
                    break;
            }

            // Example: the circuit fills rows 4 and 5 and the neighbor fills 6 and 7; the target
            // is 7 - (5 - 4) = 6, so the circuit then occupies rows 6 and 7.
            if (panelScheduleView.TryMoveSlotTo(nRow, nCol, nextRowEnd - (nRowEnd - nRowStart), nCol))
                return true;

            int nFreeRow = FindFreeRow(panelScheduleView, nRowStart, nCol, nextRowStart, nextRowEnd);

            if (panelScheduleView.CanMoveSlotTo(nextRowStart, nCol, nFreeRow, nCol))
            {
                using (var sub = new SubTransaction(panelScheduleView.Document))
                {
                    sub.Start();
                    panelScheduleView.MoveSlotTo(nextRowStart, nCol, nFreeRow, nCol);

                    if (!panelScheduleView.TryMoveSlotTo(nRow, nCol, nextRowEnd - (nRowEnd - nRowStart), nCol))
                    {
                        sub.RollBack();
                        return false;
                    }
                    // The neighbor returns to the circuit's old first row. In the example above,
                    // it moves from the free row to row 4.
                    if (!panelScheduleView.TryMoveSlotTo(nFreeRow, nCol, nRowStart, nCol))
                    {
                        sub.RollBack();
                        return false;
                    }
                    sub.Commit();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the circuit block to the same row in the opposite outer body column, in a single
        /// attempt with no swap fallback. It returns false for one-column panels, empty cells,
        /// locked blocks, or a rejected move.
        /// </summary>
        private bool MoveSlotAcross(PanelScheduleView panelScheduleView, int nRow, int nCol)
        {
            if (panelScheduleView.GetTableData().PanelConfiguration == PanelConfiguration.OneColumn)
                return false;

            if (panelScheduleView.GetCircuitByCell(nRow, nCol) is null)
                return false;

            nRow = GetRowGroupValues(panelScheduleView, nRow, nCol, out int nRowStart, out int nRowEnd);

            if (panelScheduleView.IsSlotsLocked(nRowStart, nRowEnd, nCol))
                return false;

            var sectionData = panelScheduleView.GetSectionData(SectionType.Body);

            int nColStart = sectionData.FirstColumnNumber;
            int nColEnd = sectionData.LastColumnNumber;
            // A block in the first body column goes to the last column, and a block in any other
            // column goes to the first.
            int nextColStart = nCol == nColStart ? nColEnd : nColStart;

            if (panelScheduleView.TryMoveSlotTo(nRow, nCol, nRow, nextColStart))
                return true;

            return false;
        }

        /// <summary>
        /// Looks for a start row from which as many consecutive rows as the neighbor block spans
        /// have no circuit in nCol. The first pass covers rows 2 up to but not including nRow; the
        /// second pass starts after the neighbor block. Returns 256 when neither pass finds such a
        /// row, and the callers then let CanMoveSlotTo judge that target. Example: for a two-row
        /// neighbor and nRow 6, row 2 is returned if rows 2 and 3 hold no circuit.
        /// </summary>
        private static int FindFreeRow(PanelScheduleView panelScheduleView, int nRow, int nCol, int nextRowStart, int nextRowEnd)
        {
            int nFreeRow = NUMBER_SLOTS_MAX;
            for (int i = 2; i < nRow; i++)
            {
                bool lockRow = false;
                // The window height is the neighbor's row count, so the whole neighbor block fits
                // when parked.
                for (int j = 0; j <= (nextRowEnd - nextRowStart); j++)
                {
                    if (panelScheduleView.GetCircuitByCell(i + j, nCol) != null)
                    {
                        lockRow = true;
                        break;
                    }
                }
                if (!lockRow)
                {
                    nFreeRow = i;
                    break;
                }
            }

            // The second pass runs only when the first pass left the sentinel in place.
            if (nFreeRow == NUMBER_SLOTS_MAX)
            {
                for (int i = nextRowEnd + 1; i < NUMBER_SLOTS_MAX; i++)
                {
                    bool lockRow = false;
                    for (int j = 0; j <= (nextRowEnd - nextRowStart); j++)
                    {
                        if (panelScheduleView.GetCircuitByCell(i + j, nCol) != null)
                        {
                            lockRow = true;
                            break;
                        }
                    }
                    if (!lockRow)
                    {
                        nFreeRow = i;
                        break;
                    }
                }
            }

            return nFreeRow;
        }

        /// <summary>
        /// Only panels mapped to the Switchboard schedule type are processed. Builds the same
        /// temporary 256-slot template and view as InvokePanelScheduleView, hands the view to the
        /// view-based overload, and then deletes the view. Model changes need a transaction opened
        /// by the caller.
        /// </summary>
        public void RebalanceLoads(FamilyInstance panel)
        {
            if (!CanPanelScheduleTypeRebalanceLoads(panel))
                return;

            var document = panel.Document;

            int numberSlots = NUMBER_SLOTS_MAX;

            var panelScheduleType = GetPanelScheduleType(panel);
            var panelConfiguration = GetPanelConfiguration(panel);

            var panelScheduleTemplate = Create(document, panelScheduleType, panelConfiguration, numberSlots);
            var panelScheduleView = CreatePanelScheduleView(document, panelScheduleTemplate, panel);

            // The template is removed as soon as the view exists; from here on only the view is
            // used.
            document.Delete(panelScheduleTemplate.Id);

            RebalanceLoads(panelScheduleView, numberSlots);

            document.Delete(panelScheduleView.Id);
        }

        /// <summary>
        /// Acts only on a panel that has no assigned circuits but does have its own electrical
        /// system. It adds and removes a spare at row 3 of column 1 in the temporary view, which
        /// also regenerates the document, and any error in that step is swallowed.
        /// </summary>
        public void UpdatePanelWhenEmpty(FamilyInstance panel)
        {
            if (panel.GetAssignedElectricalSystems().Any())
                return;

            if (!(panel.GetElectricalSystem().Any()))
                return;

            InvokePanelScheduleView(panel, (panelScheduleView) =>
            {
                AddRemoveSpare(panelScheduleView, 3);
            });
        }

        /// <summary>
        /// Shared setup for slot work: a 256-slot template of the panel's schedule type and
        /// configuration, plus a view of this panel. The template is deleted before the action
        /// runs. The finally block deletes the view even if the action throws. A null action only
        /// creates and deletes the elements.
        /// </summary>
        private void InvokePanelScheduleView(FamilyInstance panel, Action<PanelScheduleView> action)
        {
            var document = panel.Document;

            int numberSlots = NUMBER_SLOTS_MAX;

            var panelScheduleType = GetPanelScheduleType(panel);
            var panelConfiguration = GetPanelConfiguration(panel);

            var panelScheduleTemplate = Create(document, panelScheduleType, panelConfiguration, numberSlots);
            var panelScheduleView = CreatePanelScheduleView(document, panelScheduleTemplate, panel);

            document.Delete(panelScheduleTemplate.Id);
            try
            {
                action?.Invoke(panelScheduleView);
            }
            finally
            {
                document.Delete(panelScheduleView.Id);
            }
        }

        /// <summary>
        /// Re-applies the template to every view instance created from it, so changes made to the
        /// template show in those views. The view query is lazy and runs when the loop starts.
        /// </summary>
        public void GenerateInstanceFromTemplate(PanelScheduleTemplate panelScheduleTemplate)
        {
            var document = panelScheduleTemplate.Document;
            var views = SelectPanelScheduleView(document).Where(e => e.GetTemplate() == panelScheduleTemplate.Id);

            foreach (var item in views)
            {
                item.GenerateInstanceFromTemplate(panelScheduleTemplate.Id);
            }
        }

        /// <summary>
        /// Maps each body column number, from first to last inclusive, to the parameter id shown in
        /// that column. Column numbers are distinct, so Add never meets a duplicate key.
        /// </summary>
        public Dictionary<int, ElementId> GetBodyParameterIds(PanelScheduleTemplate panelScheduleTemplate)
        {
            Dictionary<int, ElementId> keys = new Dictionary<int, ElementId>();

            var body = panelScheduleTemplate.GetSectionData(SectionType.Body);
            int firstColumn = body.FirstColumnNumber;
            int lastColumn = body.LastColumnNumber;
            for (int i = firstColumn; i <= lastColumn; i++)
            {
                ElementId elementId = body.GetCellParamId(i);
                keys.Add(i, elementId);
            }
            return keys;
        }

        /// <summary>
        /// Same column walk as GetBodyParameterIds, but collects each column's calculated-value
        /// data.
        /// </summary>
        public Dictionary<int, TableCellCalculatedValueData> GetBodyCalculatedValues(PanelScheduleTemplate panelScheduleTemplate)
        {
            Dictionary<int, TableCellCalculatedValueData> keys = new Dictionary<int, TableCellCalculatedValueData>();

            var body = panelScheduleTemplate.GetSectionData(SectionType.Body);
            int firstColumn = body.FirstColumnNumber;
            int lastColumn = body.LastColumnNumber;
            for (int i = firstColumn; i <= lastColumn; i++)
            {
                var calculatedValues = body.GetCellCalculatedValue(i);
                keys.Add(i, calculatedValues);
            }
            return keys;
        }

        /// <summary>
        /// Rebinds body column nCol to paramId and returns true once that succeeds. The category
        /// defaults to the column's current one. The column's format options are read before the
        /// rebinding and written back to every formattable row afterwards. A column outside the
        /// body range, or an exception before the return, gives false. Failures on single rows are
        /// ignored.
        /// </summary>
        public bool SetBodyParameter(PanelScheduleTemplate panelScheduleTemplate, int nCol, ElementId paramId, ElementId categoryId = null)
        {
            var document = panelScheduleTemplate.Document;
            var body = panelScheduleTemplate.GetSectionData(SectionType.Body);
            int firstColumn = body.FirstColumnNumber;
            int lastColumn = body.LastColumnNumber;
            for (int i = firstColumn; i <= lastColumn; i++)
            {
                if (i == nCol)
                {
                    try
                    {
                        if (categoryId == null)
                            categoryId = body.GetCellCategoryId(nCol);

                        // Captured before SetCellParamIdAndCategoryId so the column's previous
                        // formatting can be reapplied once the parameter changes.
                        FormatOptions formatOptions = body.GetCellFormatOptions(nCol, document);

                        body.SetCellParamIdAndCategoryId(nCol, paramId, categoryId);
                        for (int j = 0; j <= body.LastRowNumber; j++)
                        {
                            try
                            {
                                if (!body.IsCellFormattable(j, nCol))
                                    continue;

                                body.SetCellFormatOptions(j, nCol, formatOptions);
                            }
                            catch (Exception ex)
                            {
                            }
                        }

                        return true;
                    }
                    catch (Exception ex)
                    {
                        // The loop cannot meet nCol again, so continue here makes the method end
                        // with false.
                        continue;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the options to every formattable row of the first body column bound to paramId,
        /// then returns true. Columns after the first match are not visited. Returns false when no
        /// body column shows the parameter. Errors on single rows are swallowed.
        /// </summary>
        public bool SetParamFormatOptions(PanelScheduleTemplate panelScheduleTemplate, ElementId paramId, FormatOptions options)
        {
            var document = panelScheduleTemplate.Document;
            var body = panelScheduleTemplate.GetSectionData(SectionType.Body);
            int firstColumn = body.FirstColumnNumber;
            int lastColumn = body.LastColumnNumber;
            for (int i = firstColumn; i <= lastColumn; i++)
            {
                var paramIdCell = body.GetCellParamId(i);
                if (paramIdCell != paramId)
                    continue;

                try
                {
                    for (int j = 0; j <= body.LastRowNumber; j++)
                    {
                        try
                        {
                            if (!body.IsCellFormattable(j, i))
                                continue;

                            body.SetCellFormatOptions(j, i, options);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    continue;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a template with numberSlots circuit slots, keeping its existing phase load type.
        /// Only the body section is left visible, body cell overrides are reset, and body rows are
        /// set to 18 pixels. The name joins the schedule type with the current tick count, so
        /// repeated calls get distinct names. A Switchboard schedule is always made one-column,
        /// whatever configuration is passed.
        /// </summary>
        public PanelScheduleTemplate Create(Document document, PanelScheduleType panelScheduleType, PanelConfiguration panelConfiguration, int numberSlots = 32)
        {
            string name = $"{panelScheduleType} {DateTime.Now.Ticks}";

            if (panelScheduleType == PanelScheduleType.Switchboard)
                panelConfiguration = PanelConfiguration.OneColumn;

            var panelScheduleTemplate = PanelScheduleTemplate.Create(document, panelScheduleType, panelConfiguration, name);

            PanelScheduleData panelScheduleData = panelScheduleTemplate.GetTableData();

            panelScheduleData.UpdateCircuitTableForTemplate(panelScheduleData.PhaseLoadType, numberSlots, false);
            panelScheduleData.UpdateIsSectionHidden(SectionType.Body, false);
            panelScheduleData.UpdateIsSectionHidden(SectionType.Header, true);
            panelScheduleData.UpdateIsSectionHidden(SectionType.Footer, true);
            panelScheduleData.UpdateIsSectionHidden(SectionType.None, true);
            panelScheduleData.UpdateIsSectionHidden(SectionType.Summary, true);
            // The edited table data takes effect only once it is written back with SetTableData.
            panelScheduleTemplate.SetTableData(panelScheduleData);

            var headerTable = panelScheduleTemplate.GetSectionData(SectionType.Header);
            var bodyTable = panelScheduleTemplate.GetSectionData(SectionType.Body);
            var footerTable = panelScheduleTemplate.GetSectionData(SectionType.Footer);
            var summaryTable = panelScheduleTemplate.GetSectionData(SectionType.Summary);
            var noneTable = panelScheduleTemplate.GetSectionData(SectionType.None);

            var table = bodyTable;
            {
                int nColStart = table.FirstColumnNumber;
                int nColEnd = table.LastColumnNumber;
                for (int nCol = nColStart; nCol <= nColEnd; nCol++)
                {
                    table.ResetCellOverride(nCol);
                    for (int nRow = table.FirstRowNumber; nRow <= table.LastRowNumber; nRow++)
                    {
                        table.SetRowHeightInPixels(nRow, 18);
                    }
                }
            }

            return panelScheduleTemplate;
        }

        /// <summary>
        /// Creates a schedule view instance for this panel from the given template; callers delete
        /// it when done.
        /// </summary>
        public PanelScheduleView CreatePanelScheduleView(Document document, PanelScheduleTemplate panelScheduleTemplate, FamilyInstance panel)
        {
            return PanelScheduleView.CreateInstanceView(document, panelScheduleTemplate.Id, panel.Id);
        }

        /// <summary>
        /// Walks column 1 over rows 2 through numberSlots + 1 and rotates each circuit's phases
        /// toward phase A. Phases are found by looking for the configured A, B and C names in the
        /// circuit's phase label. A single-pole circuit on B is switched twice and one on C once. A
        /// two-pole circuit without A is switched twice, and one with A but without B once. These
        /// counts match GetNumberSwitchPhasesToA for three-hot panels.
        /// </summary>
        private void SwitchPhasesToA(PanelScheduleView scheduleView, int numberSlots)
        {
            var document = scheduleView.Document;

            int nCol = 1;
            int nRowStart = 2;
            for (int n = nRowStart; n < (numberSlots + nRowStart); n++)
            {
                ElectricalSystem electricalSystem = scheduleView.GetCircuitByCell(n, nCol);

                if (electricalSystem is not null)
                {
                    var electrical = document.Settings.ElectricalSetting;

                    string circuitNamePhaseA = electrical.CircuitNamePhaseA;//A
                    string circuitNamePhaseB = electrical.CircuitNamePhaseB;//B
                    string circuitNamePhaseC = electrical.CircuitNamePhaseC;//C

                    string phaseLabel = electricalSystem.PhaseLabel;

                    int indexA = phaseLabel.IndexOf(circuitNamePhaseA);
                    int indexB = phaseLabel.IndexOf(circuitNamePhaseB);
                    int indexC = phaseLabel.IndexOf(circuitNamePhaseC);

                    if (electricalSystem.HotConductorsNumber == 1)
                    {
                        if (indexB != -1)
                        {
                            scheduleView.SwitchPhases(n, nCol);
                            scheduleView.SwitchPhases(n, nCol);
                        }
                        else if (indexC != -1)
                        {
                            scheduleView.SwitchPhases(n, nCol);
                        }
                    }
                    else
                    if (electricalSystem.HotConductorsNumber == 2)
                    {
                        if (indexA == -1)
                        {
                            scheduleView.SwitchPhases(n, nCol);
                            scheduleView.SwitchPhases(n, nCol);
                        }
                        else
                        if (indexB == -1)
                        {
                            scheduleView.SwitchPhases(n, nCol);
                        }
                    }

                    ElementId circuitId = scheduleView.GetCircuitIdByCell(n, nCol);
                    if (circuitId != ElementId.InvalidElementId)
                    {
                        // At least one circuit exists in the schedule view.
                    }
                }
            }
        }

        /// <summary>
        /// Counts the ABC rotations that ElectricalSwitchPhases.MoveToA applies, judged from the
        /// circuit's phase label and the panel's hot-wire count. On a three-hot panel: single-pole
        /// B gives 2, C gives 1, A gives 0; two-pole without A gives 2, with A but without B gives
        /// 1. On a two-hot panel, single-pole circuits depend on whether the feeding system's label
        /// contains A. A null circuit, and any other case, gives 0.
        /// </summary>
        private static int GetNumberSwitchPhasesToA(ElectricalSystem electricalSystem)
        {
            if (electricalSystem is null)
                return 0;

            var electrical = electricalSystem.Document.Settings.ElectricalSetting;

            string circuitNamePhaseA = electrical.CircuitNamePhaseA;//A
            string circuitNamePhaseB = electrical.CircuitNamePhaseB;//B
            string circuitNamePhaseC = electrical.CircuitNamePhaseC;//C

            string phaseLabel = electricalSystem.PhaseLabel;

            int indexA = phaseLabel.IndexOf(circuitNamePhaseA);
            int indexB = phaseLabel.IndexOf(circuitNamePhaseB);
            int indexC = phaseLabel.IndexOf(circuitNamePhaseC);

            int panelNumberHot = GetPanelNumberHotWires(electricalSystem);

            if (panelNumberHot == 3)
            {
                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (indexB != -1)
                    {
                        return 2;
                    }
                    else if (indexC != -1)
                    {
                        return 1;
                    }
                }
                else
                if (electricalSystem.HotConductorsNumber == 2)
                {
                    if (indexA == -1)
                    {
                        return 2;
                    }
                    else
                    if (indexB == -1)
                    {
                        return 1;
                    }
                }
            }

            if (panelNumberHot == 2)
            {
                // The phase label of the system feeding the base equipment decides the two-hot
                // case. When the equipment has no such system the count is 0.
                var panelA = GetBaseElectricalSystem(electricalSystem.BaseEquipment);
                if (panelA is null)
                    return 0;

                string panelALabel = panelA.PhaseLabel;
                int indexPanelA = panelALabel.IndexOf(circuitNamePhaseA);

                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (indexPanelA == -1)
                    {
                        if (indexB != -1)
                        {
                            return 2;
                        }
                        else if (indexC != -1)
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        // On a feed that contains A, a B circuit returns 5 and a C circuit returns
                        // 1.
                        if (indexB != -1 && indexPanelA != -1)
                        {
                            return 5;
                        }
                        else if (indexC != -1)
                        {
                            return 1;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Counts the extra rotations applied to locked circuits after MoveToA. On a three-hot
        /// panel: single-pole B gives 1, C gives 2; two-pole B and C gives 1, C and A gives 2. On a
        /// two-hot panel, a single-pole circuit gives 1 when it sits on B of an A/B feed, or on C
        /// of a B/C or C/A feed. Unlike GetNumberSwitchPhasesToA there is no null check, so the
        /// circuit must be non-null.
        /// </summary>
        private static int GetNumberSwitchPhases(ElectricalSystem electricalSystem)
        {
            int result = 0;
            var electrical = electricalSystem.Document.Settings.ElectricalSetting;

            string circuitNamePhaseA = electrical.CircuitNamePhaseA;//A
            string circuitNamePhaseB = electrical.CircuitNamePhaseB;//B
            string circuitNamePhaseC = electrical.CircuitNamePhaseC;//C

            string phaseLabel = electricalSystem.PhaseLabel;

            bool hasA = phaseLabel.IndexOf(circuitNamePhaseA) != -1;
            bool hasB = phaseLabel.IndexOf(circuitNamePhaseB) != -1;
            bool hasC = phaseLabel.IndexOf(circuitNamePhaseC) != -1;

            int panelNumberHot = GetPanelNumberHotWires(electricalSystem);

            if (panelNumberHot == 3)
            {
                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (hasB) return 1;
                    if (hasC) return 2;
                }
                else
                if (electricalSystem.HotConductorsNumber == 2)
                {
                    if (hasB && hasC) return 1;
                    if (hasC && hasA) return 2;
                }
            }
            else
            if (panelNumberHot == 2)
            {
                var panelA = GetBaseElectricalSystem(electricalSystem.BaseEquipment);
                if (panelA is null)
                    return 0;

                string panelALabel = panelA.PhaseLabel;

                bool panelHasA = panelALabel.IndexOf(circuitNamePhaseA) != -1;
                bool panelHasB = panelALabel.IndexOf(circuitNamePhaseB) != -1;
                bool panelHasC = panelALabel.IndexOf(circuitNamePhaseC) != -1;

                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (panelHasA && panelHasB)
                    {
                        if (hasB) return 1;
                    }
                    else
                    if (panelHasB && panelHasC)
                    {
                        if (hasC) return 1;
                    }
                    else
                    if (panelHasC && panelHasA)
                    {
                        if (hasC) return 1;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first system of the equipment whose base equipment is not the equipment
        /// itself, which includes systems with no base equipment. Returns null for null equipment.
        /// The equipment's MEPModel must be ElectricalEquipment, since the as cast feeds the call
        /// directly.
        /// </summary>
        private static ElectricalSystem GetBaseElectricalSystem(FamilyInstance baseEquipment)
        {
            if (baseEquipment is null)
                return null;
            return (baseEquipment.MEPModel as ElectricalEquipment).GetElectricalSystems().FirstOrDefault(e => e.BaseEquipment?.Id != baseEquipment.Id);
        }

        /// <summary>
        /// Takes the hot-wire count from the base equipment's distribution system. Without base
        /// equipment it falls back to the circuit's own hot conductor count.
        /// </summary>
        private static int GetPanelNumberHotWires(ElectricalSystem electricalSystem)
        {
            var baseEquipment = electricalSystem.BaseEquipment;
            if (baseEquipment != null)
                return GetNumHotWires(baseEquipment.MEPModel as ElectricalEquipment);

            return electricalSystem.HotConductorsNumber;
        }

        /// <summary>
        /// Any phase other than single-phase gives 3. Single-phase gives the wire count minus one
        /// for every configuration, since each switch case returns or falls through to the same
        /// value. Example: a single-phase three-wire system gives 2.
        /// </summary>
        static int GetNumHotWires(ElectricalEquipment electricalEquipment)
        {
            DistributionSysType distType = electricalEquipment.DistributionSystem;
            if (distType == null) return 1; // Safeguard
            int ret = distType.NumWires - 1; // Accounts for ground
            if (distType.ElectricalPhase != ElectricalPhase.SinglePhase)
                return 3;
            if (distType.ElectricalPhase == ElectricalPhase.SinglePhase)
            {
                switch (distType.ElectricalPhaseConfiguration)
                {
                    case ElectricalPhaseConfiguration.Undefined:
                        break;
                    case ElectricalPhaseConfiguration.Wye:
                        return ret;
                    case ElectricalPhaseConfiguration.Delta:
                        return ret; // Single phase delta
                }
            }
            return ret;
        }

        /// <summary>
        /// Maps each row from 2 through numberSlots + 1 in column 1 to its circuit, with null for
        /// empty slots. Example: 256 slots covers rows 2 to 257.
        /// </summary>
        private Dictionary<int, ElectricalSystem> GetElectricalSystem(PanelScheduleView scheduleView, int numberSlots)
        {
            Dictionary<int, ElectricalSystem> result = new Dictionary<int, ElectricalSystem>();
            int nCol = 1;
            int nRowStart = 2;
            for (int n = nRowStart; n < (numberSlots + nRowStart); n++)
            {
                ElectricalSystem electricalSystem = scheduleView.GetCircuitByCell(n, nCol);
                result.Add(n, electricalSystem);
            }
            return result;
        }

        /// <summary>
        /// Fixed to column 1, the column every row-based helper in this class reads.
        /// </summary>
        private bool IsSlotLocked(PanelScheduleView panelScheduleView, int nRow)
        {
            return panelScheduleView.IsSlotLocked(nRow, 1);
        }

        /// <summary>
        /// Rotates the phases of the circuit in column 1 of nRow one step. Empty rows, circuits
        /// without a wire type, and circuits with zero or three hot conductors are skipped.
        /// </summary>
        private void SwitchPhases(PanelScheduleView panelScheduleView, int nRow)
        {
            ElectricalSystem electrical = panelScheduleView.GetCircuitByCell(nRow, 1);
            if (electrical is not null)
            {
                if (IsWireTypeValid(electrical)) return;
                if (electrical.HotConductorsNumber == 0) return;
                if (electrical.HotConductorsNumber == 3) return;

                panelScheduleView.SwitchPhases(nRow, 1);
            }
        }

        /// <summary>
        /// Returns true exactly when the circuit has no wire type set.
        /// </summary>
        private bool IsWireTypeValid(ElectricalSystem electrical)
        {
            if (electrical.WireType is null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each circuit is updated in its own try block, so an exception on one circuit does not
        /// stop the others.
        /// </summary>
        private void UpdateWireTypeWhenIsNotValid(Document document, IEnumerable<ElectricalSystem> electricalSystems)
        {
            foreach (var electricalSystem in electricalSystems)
            {
                try
                {
                    electricalSystem.UpdateWireTypeWhenIsNotValid();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Adds and then removes a spare in column 1 of the given row, then regenerates the
        /// document. Any exception, including from regeneration, is swallowed, so a failure leaves
        /// no trace for the caller.
        /// </summary>
        private void AddRemoveSpare(PanelScheduleView panelScheduleView, int nRow)
        {
            try
            {
                panelScheduleView.AddSpare(nRow, 1);
                panelScheduleView.RemoveSpare(nRow, 1);
                panelScheduleView.Document.Regenerate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Converts a value given in volts to Revit internal units. If the unit conversion throws,
        /// it falls back to scaling by a fixed factor.
        /// </summary>
        static double ConvertToInternal_ElectricalPotential(double value)
        {
            try
            {
                return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.Volts);
            }
            catch (Exception ex)
            {
                return value * 10.7639104167097;
            }
        }

        /// <summary>
        /// A missing parameter reads as 0, which means not balanced. The method returns true in
        /// every case.
        /// </summary>
        private bool TryGetPanelLoadBalanced(FamilyInstance panel, out bool loadBalanced)
        {
            var get = panel.get_Parameter((BuiltInParameter)(-1140003))?.AsInteger() ?? 0;
            loadBalanced = (get) > 0;
            return true;
        }

        /// <summary>
        /// Copies load data from panelSourceLink onto the first electrical connector of panel;
        /// nothing happens when there is none. A balanced source writes the mean of the three phase
        /// loads into one parameter, otherwise each phase goes to its own parameter. Example: 3000,
        /// 2000 and 1000 give 2000. Voltage is written only when it is positive; the classification
        /// is always written when its parameter exists.
        /// </summary>
        internal void UpdatePanelApparentLoads(FamilyInstance panel, FamilyInstance panelSourceLink)
        {
            TryGetPanelApparentLoads(panelSourceLink, out var apparentLoadPhaseA, out var apparentLoadPhaseB, out var apparentLoadPhaseC);
            TryGetPanelVoltage(panelSourceLink, out var panelVoltage, out var panelLoadClassification);
            TryGetPanelLoadBalanced(panelSourceLink, out var loadBalanced);

            var conn = panel.GetConnectorSelect(Domain.DomainElectrical).FirstOrDefault();
            if (conn != null)
            {
                if (loadBalanced)
                {
                    var loadBalancedParam = conn.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140004));
                    loadBalancedParam?.Set((apparentLoadPhaseA + apparentLoadPhaseB + apparentLoadPhaseC) / 3);
                }
                else
                {
                    var apparentLoadPhaseAParam = conn.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140005));
                    apparentLoadPhaseAParam?.Set(apparentLoadPhaseA);

                    var apparentLoadPhaseBParam = conn.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140006));
                    apparentLoadPhaseBParam?.Set(apparentLoadPhaseB);

                    var apparentLoadPhaseCParam = conn.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140007));
                    apparentLoadPhaseCParam?.Set(apparentLoadPhaseC);
                }

                var panelVoltageParam = conn.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140002));
                if (panelVoltageParam != null)
                {
                    if (panelVoltage > 0)
                    {
                        panelVoltageParam.Set(panelVoltage);
                    }
                }

                var panelLoadClassificationParam = conn.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140001));
                panelLoadClassificationParam?.Set(panelLoadClassification);
            }
        }

        /// <summary>
        /// Replaces any spare at the row with a new one and fills in the new spare's name,
        /// comments, pole count and the three phase loads taken from panelSourceLink. Any exception
        /// is swallowed.
        /// </summary>
        [Obsolete("This method is not working correctly two phase panel")]
        private void UpdateSparePanel(PanelScheduleView panelScheduleView, int nRow, FamilyInstance panelSourceLink)
        {
            try
            {
                TryGetPanelApparentLoads(panelSourceLink, out var apparentLoadPhaseA, out var apparentLoadPhaseB, out var apparentLoadPhaseC);

                var panelScheduleview = panelScheduleView.Document.GetElement(panelScheduleView.GetPanel()) as FamilyInstance;
                var numHotWires = GetNumHotWires(panelScheduleview.MEPModel as ElectricalEquipment);

                if (panelScheduleView.IsSpare(nRow, 1))
                {
                    panelScheduleView.RemoveSpare(nRow, 1);
                }
                numHotWires = 3;

                panelScheduleView.AddSpare(nRow, 1);
                var electricalSystem = panelScheduleView.GetCircuitByCell(nRow, 1);

                var parameterName = electricalSystem.get_Parameter((BuiltInParameter)(-1140089));
                parameterName?.Set("Load Name!!!");

                var parameterComments = electricalSystem.get_Parameter((BuiltInParameter)(-1140156));
                parameterComments?.Set("Created by WireInConduit");

                var parameterNumOfPoles = electricalSystem.get_Parameter((BuiltInParameter)(-1140001));
                parameterNumOfPoles?.Set(numHotWires);

                var parameterApparentLoadPhaeA = electricalSystem.get_Parameter((BuiltInParameter)(-1140053));
                parameterApparentLoadPhaeA?.Set(apparentLoadPhaseA);

                var parameterApparentLoadPhaeB = electricalSystem.get_Parameter((BuiltInParameter)(-1140054));
                parameterApparentLoadPhaeB?.Set(apparentLoadPhaseB);

                var parameterApparentLoadPhaeC = electricalSystem.get_Parameter((BuiltInParameter)(-1140055));
                parameterApparentLoadPhaeC?.Set(apparentLoadPhaseC);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns the id of the first electrical equipment instance whose family part type is
        /// SwitchBoard, or InvalidElementId when there is none.
        /// </summary>
        private ElementId SelectPanelId(Document document)
        {
            return new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .FirstOrDefault(e => GetPartType(e) == PartType.SwitchBoard)?.Id ?? ElementId.InvalidElementId;
        }

        /// <summary>
        /// Reads the part type from an integer parameter of the instance's family. A null family
        /// gives -1, which GetPanelScheduleType maps to Unknown through its default branch.
        /// </summary>
        public PartType GetPartType(FamilyInstance familyInstance)
        {
            return (PartType)(familyInstance.Symbol.Family?.get_Parameter((BuiltInParameter)(-1114206)).AsInteger() ?? -1);
        }

        /// <summary>
        /// Reads the configuration stored on the family. A null family gives the enum member whose
        /// value is 0.
        /// </summary>
        public PanelConfiguration GetPanelConfiguration(FamilyInstance familyInstance)
        {
            return (PanelConfiguration)(familyInstance.Symbol.Family?.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_CONFIGURATION_PARAM).AsInteger() ?? 0);
        }

        /// <summary>
        /// Rebalancing is limited to panels whose part type maps to a Switchboard schedule.
        /// </summary>
        public bool CanPanelScheduleTypeRebalanceLoads(FamilyInstance familyInstance)
        {
            return GetPanelScheduleType(familyInstance) == PanelScheduleType.Switchboard;
        }

        /// <summary>
        /// PanelBoard maps to Branch, SwitchBoard to Switchboard and OtherPanel to Data.
        /// EquipmentSwitch and any other value map to Unknown.
        /// </summary>
        public PanelScheduleType GetPanelScheduleType(FamilyInstance familyInstance)
        {
            switch (GetPartType(familyInstance))
            {
                case PartType.PanelBoard:
                    return PanelScheduleType.Branch;
                case PartType.SwitchBoard:
                    return PanelScheduleType.Switchboard;
                case PartType.OtherPanel:
                    return PanelScheduleType.Data;
                case PartType.EquipmentSwitch:
                default:
                    return PanelScheduleType.Unknown;
            }
        }

        /// <summary>
        /// Finds the template with the literal name, or creates a one-column Switchboard template
        /// under that name and styles its body, footer and header. It then writes the name to the
        /// console and creates a view instance on the first switchboard panel, if one exists. It
        /// returns null only when the configuration is invalid. Each call that finds a switchboard
        /// panel adds another view instance.
        /// </summary>
        private PanelScheduleTemplate Create(Document document)
        {
            var name = "Teste";
            var panelScheduleTemplate = Select(document, name);

            PanelScheduleType panelType = PanelScheduleType.Switchboard;
            PanelConfiguration panelConfiguration = PanelConfiguration.OneColumn;

            var selects = Select(document).Where(e => e.IsDefault && e.IsSwitchboardSchedule).FirstOrDefault();

            if (panelScheduleTemplate is null)
            {
                if (PanelScheduleTemplate.IsValidPanelConfiguration(panelType, panelConfiguration) == false)
                    return null;

                panelScheduleTemplate = PanelScheduleTemplate.Create(document, panelType, panelConfiguration, name);
                var panelScheduleData = panelScheduleTemplate.GetTableData();

                var headerTable = panelScheduleTemplate.GetSectionData(SectionType.Header);
                var bodyTable = panelScheduleTemplate.GetSectionData(SectionType.Body);
                var footerTable = panelScheduleTemplate.GetSectionData(SectionType.Footer);
                var summaryTable = panelScheduleTemplate.GetSectionData(SectionType.Summary);
                var noneTable = panelScheduleTemplate.GetSectionData(SectionType.None);

                Show(headerTable);

                panelScheduleData.UpdateIsSectionHidden(SectionType.Summary, true);
                // The circuit table is set to 32 slots here, the same as the default of the public
                // Create.
                panelScheduleData.UpdateCircuitTableForTemplate((PanelSchedulePhaseLoadType)6, 32, false);
                panelScheduleTemplate.SetTableData(panelScheduleData);

                // Fetched again after SetTableData instead of reusing the bodyTable read earlier.
                bodyTable = panelScheduleTemplate.GetSectionData(SectionType.Body);
                SetTableCellStyle(document, bodyTable);

                SetTableCellStyle(document, panelScheduleTemplate.GetSectionData(SectionType.Footer));
                SetTableCellStyle(document, panelScheduleTemplate.GetSectionData(SectionType.Header));
            }
            System.Console.WriteLine(panelScheduleTemplate.Name);
            var panelId = SelectPanelId(document);

            if (panelId != ElementId.InvalidElementId)
                PanelScheduleView.CreateInstanceView(document, panelScheduleTemplate.Id, panelId);

            return panelScheduleTemplate;
        }

        /// <summary>
        /// Removes every column the section allows to be removed. The outer bound is re-read on
        /// each pass, so it shrinks as columns go. Repeated passes rescan columns whose numbers
        /// moved after an earlier removal in the same pass.
        /// </summary>
        private void Clear(TableSectionData table)
        {
            for (int i = 0; i < table.NumberOfRows + table.NumberOfColumns + 20; i++)
            {
                for (int column = table.FirstColumnNumber; column <= table.LastColumnNumber; column++)
                {
                    if (table.CanRemoveColumn(column))
                    {
                        table.RemoveColumn(column);
                    }
                }
            }
        }

        /// <summary>
        /// Sets every column to an equal share of the section's total width, and gives each cell an
        /// 18-pixel row, the same border style on all four sides, 9-point black text on white,
        /// centered text and no merge. Each cell also gets text showing its row, column, cell type
        /// and text size. Example: widths 0.1, 0.2 and 0.3 become 0.2 each. Errors on single cells
        /// are swallowed, and the section is refreshed once at the end.
        /// </summary>
        private void SetTableCellStyle(Document document, TableSectionData table)
        {
            ElementId graphicsStyle = new ElementId((BuiltInCategory)(-2000042));

            double tableWidth = 0;
            for (int column = table.FirstColumnNumber; column <= table.LastColumnNumber; column++)
            {
                tableWidth += table.GetColumnWidth(column);
            }

            for (int column = table.FirstColumnNumber; column <= table.LastColumnNumber; column++)
            {
                for (int row = table.FirstRowNumber; row <= table.LastRowNumber; row++)
                {
                    try
                    {
                        var widthC = table.GetColumnWidthInPixels(column);
                        table.SetColumnWidth(column, tableWidth / table.NumberOfColumns);

                        var heightR = table.GetRowHeightInPixels(row);
                        table.SetRowHeightInPixels(row, 18);

                        TableCellStyle tableCellStyle = table.GetTableCellStyle(row, column);
                        var cellType = table.GetCellType(row, column);

                        tableCellStyle.BorderBottomLineStyle = graphicsStyle;
                        tableCellStyle.BorderLeftLineStyle = graphicsStyle;
                        tableCellStyle.BorderRightLineStyle = graphicsStyle;
                        tableCellStyle.BorderTopLineStyle = graphicsStyle;

                        tableCellStyle.TextSize = 9;
                        tableCellStyle.TextColor = new Color(0, 0, 0);
                        tableCellStyle.BackgroundColor = new Color(255, 255, 255);

                        tableCellStyle.FontHorizontalAlignment = HorizontalAlignmentStyle.Center;
                        tableCellStyle.FontVerticalAlignment = VerticalAlignmentStyle.Middle;

                        var mergedCell = table.GetMergedCell(row, column);
                        // Writing an empty TableMergedCell clears any merge that covers this cell.
                        table.SetMergedCell(row, column, new TableMergedCell());

                        table.SetCellStyle(row, column, tableCellStyle);
                        table.SetCellText(row, column, $"({row},{column}) {cellType} {tableCellStyle.TextSize}");
                    }
                    catch
                    {
                    }
                }
            }

            table.RefreshData();
        }

        /// <summary>
        /// Inserts a leading row and column where the section allows it, sets the first row to 16
        /// pixels, and applies border styles taken from the first cell through the SetCellStyle
        /// overload that takes no cell coordinates.
        /// </summary>
        private void Add(Document document, TableSectionData table)
        {
            if (table.CanInsertRow(table.FirstRowNumber))
            {
                table.InsertRow(table.FirstRowNumber);
            }

            if (table.CanInsertColumn(table.FirstColumnNumber))
            {
                table.InsertColumn(table.FirstColumnNumber);
            }

            table.SetRowHeightInPixels(table.FirstRowNumber, 16);

            TableCellStyle tableCellStyle = table.GetTableCellStyle(table.FirstRowNumber, table.FirstColumnNumber);
            tableCellStyle.BorderBottomLineStyle = GetGraphicsStyle(document);
            tableCellStyle.BorderLeftLineStyle = GetGraphicsStyle(document);
            tableCellStyle.BorderRightLineStyle = GetGraphicsStyle(document);
            tableCellStyle.BorderTopLineStyle = GetGraphicsStyle(document);
            table.SetCellStyle(tableCellStyle);

            table.RefreshData();
        }

        /// <summary>
        /// Builds the same border style id that SetTableCellStyle uses; the document argument is
        /// not read.
        /// </summary>
        private ElementId GetGraphicsStyle(Document document)
        {
            return new ElementId((BuiltInCategory)(-2000042));
        }

        /// <summary>
        /// Writes the section's column and row bounds and counts to the console, followed by
        /// whether each column and each row can be removed.
        /// </summary>
        private void Show(TableSectionData table)
        {
            System.Console.WriteLine($"Column {table.FirstColumnNumber} {table.LastColumnNumber} {table.NumberOfColumns}");
            System.Console.WriteLine($"Row {table.FirstRowNumber} {table.LastRowNumber} {table.NumberOfRows}");

            for (int column = table.FirstColumnNumber; column <= table.LastColumnNumber; column++)
            {
                System.Console.WriteLine($"Remove Column {column} {table.CanRemoveColumn(column)}");
            }

            for (int row = table.FirstRowNumber; row <= table.LastRowNumber; row++)
            {
                System.Console.WriteLine($"Remove Row {row} {table.CanRemoveRow(row)}");
            }
        }

        /// <summary>
        /// Scans column 1 over rows 1 to 9 and returns the first row that holds a circuit, or the
        /// first empty row where adding and removing a spare both succeed. Returns 0 if no row
        /// qualifies.
        /// </summary>
        private int Get(PanelScheduleView panelScheduleView)
        {
            for (int i = 1; i < 10; i++)
            {
                var r = panelScheduleView.GetCircuitIdByCell(i, 1);
                if (r == ElementId.InvalidElementId)
                {
                    bool can = false;
                    try
                    {
                        panelScheduleView.AddSpare(i, 1);
                        panelScheduleView.RemoveSpare(i, 1);
                        can = true;
                    }
                    catch
                    {
                        continue;
                    }

                    if (can)
                        return (i);
                }
                else
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Holds a snapshot of a circuit's apparent loads and hot-wire counts that can be rotated
        /// without touching the model. Move counts the rotations or swaps applied, including those
        /// made in the constructor to bring the circuit to phase A.
        /// </summary>
        internal class ElectricalSwitchPhases
        {
            private readonly bool isLocked;
            private readonly ElectricalSystem electricalSystem;

            public ElectricalSwitchPhases(ElectricalSystem electricalSystem, bool isLock)
            {
                isLocked = isLock;
                this.electricalSystem = electricalSystem;
                Init();
            }

            public ElectricalSystem ElectricalSystem => electricalSystem;
            public bool IsLocked => isLocked;
            public double PhaseA { get; private set; }
            public double PhaseB { get; private set; }
            public double PhaseC { get; private set; }
            public double Load { get; private set; }
            public int Hot { get; private set; }
            public int Move { get; private set; }
            public int PanelNumberHot { get; private set; }

            /// <summary>
            /// The loads must be copied before MoveToA runs, because the rotations act on these
            /// copies. Move is reset first so that it equals the number of rotations applied.
            /// </summary>
            private void Init()
            {
                Load = electricalSystem.ApparentLoad;
                PhaseA = electricalSystem.ApparentLoadPhaseA;
                PhaseB = electricalSystem.ApparentLoadPhaseB;
                PhaseC = electricalSystem.ApparentLoadPhaseC;
                Hot = electricalSystem.HotConductorsNumber;
                Move = 0;
                PanelNumberHot = GetPanelNumberHotWires(electricalSystem);
                MoveToA();
            }

            /// <summary>
            /// Applies the phase-A rotations, plus, for a locked circuit, the extra count from
            /// GetNumberSwitchPhases. Example: a single-pole circuit on C of a three-hot panel with
            /// loads A 0, B 0, C 500 gets one rotation and ends with A 500, B 0, C 0, Move 1.
            /// </summary>
            private void MoveToA()
            {
                int numberSwitchPhasesToA = GetNumberSwitchPhasesToA(electricalSystem);
                for (int i = 0; i < numberSwitchPhasesToA; i++)
                {
                    SwitchPhasesABC();
                }

                if (IsLocked)
                {
                    int numberSwitchPhases = GetNumberSwitchPhases(electricalSystem);
                    for (int i = 0; i < numberSwitchPhases; i++)
                    {
                        SwitchPhasesABC();
                    }
                }
            }

            /// <summary>
            /// A three-hot panel rotates all three phases and a two-hot panel swaps A and B. Any
            /// other hot-wire count leaves the loads and Move unchanged.
            /// </summary>
            public void SwitchPhases()
            {
                if (PanelNumberHot == 3)
                {
                    SwitchPhasesABC();
                    return;
                }
                if (PanelNumberHot == 2)
                {
                    SwitchPhasesAB();
                }
            }

            /// <summary>
            /// Each load moves one phase along: C goes to A, A to B, and B to C. Example: A 1, B 2,
            /// C 3 becomes A 3, B 1, C 2.
            /// </summary>
            private void SwitchPhasesABC()
            {
                double phaseC = PhaseC;
                PhaseC = PhaseB;
                PhaseB = PhaseA;
                PhaseA = phaseC;
                Move++;
            }

            /// <summary>
            /// Swaps the A and B loads and leaves C as it is.
            /// </summary>
            private void SwitchPhasesAB()
            {
                double phaseB = PhaseB;
                PhaseB = PhaseA;
                PhaseA = phaseB;
                Move++;
            }
        }

    }
}
