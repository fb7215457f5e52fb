/*
 * Finds panel schedule templates and views in a Revit document, rebinds body columns to other
 * parameters, and moves circuits between slots of a panel's schedule. Slot work follows one
 * pattern: ActionScheduleView builds a throwaway template with 256 slots, instantiates a view of
 * it for the panel, deletes the template, runs the move against the view, and deletes the view in
 * a finally block. The move helpers use GetRangeFromProgress to find the row span a grouped slot
 * or multi-pole circuit occupies, then TryMoveSlotTo, with a SubTransaction to undo multi-step
 * moves. The phase helpers compare circuit phase labels with the document's phase names to count
 * the load rotations CircuitPlacement applies. Elements are created and deleted, so callers need
 * an open Revit transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using App.ConnectorTools;
using Resources;

namespace zalrator.WireInConduit.Revit.Services
{
    public partial class PanelScheduleTemplateService
    {
        private const int MaxNumberOfRows = 256;
        /// <summary>
        /// Body row where circuit slots start; GetElectricalSystemTable begins its scan here, and
        /// the literal 2 in MoveSpareEmptyPosition and SwitchPhases marks the same row.
        /// </summary>
        private const int FirstBodyRow = 2;
        private const int FirstColumn = 1;

        /// <summary>
        /// Returns every PanelScheduleTemplate instance in the document, skipping element types.
        /// The query is lazy, so each enumeration runs the collector again.
        /// </summary>
        public IEnumerable<PanelScheduleTemplate> Select(Document document)
        {
            var collector = new FilteredElementCollector(document);
            return collector
                .WhereElementIsNotElementType()
                .OfClass(typeof(PanelScheduleTemplate))
                .Cast<PanelScheduleTemplate>();
        }
        /// <summary>
        /// Exact, case-sensitive match on Name; returns null when no template has that name.
        /// </summary>
        public PanelScheduleTemplate Select(Document document, string name)
        {
            return Select(document).FirstOrDefault(e => e.Name == name);
        }
        /// <summary>
        /// For each template, looks for a body column bound to oldParameterId, rebinds it to
        /// newParameterId, and regenerates the views that use that template. Returns true if any
        /// template was changed.
        /// </summary>
        public bool ReplaceScheduleTemplateAndViewParameter(Document document, ElementId oldParameterId, ElementId newParameterId)
        {
            var panelScheduleTemplates = Select(document);

            bool modified = false;
            foreach (var panelScheduleTemplate in panelScheduleTemplates)
            {
                var bodyParameterIds = GetBodyParameterIds(panelScheduleTemplate);
                // Only the first column found with the old parameter is rebound; any other column
                // in the same template bound to it keeps the old binding.
                var itens = bodyParameterIds.Where(e => e.Value == oldParameterId);
                if (itens.Any())
                {
                    var boby = itens.FirstOrDefault();
                    modified |= SetBodyParameter(panelScheduleTemplate, boby.Key, newParameterId);
                    // modified accumulates across templates with |=. Once one template has
                    // succeeded, every later template with a matching column is regenerated, even
                    // if its own SetBodyParameter returned false.
                    if (modified)
                    {
                        GenerateInstanceFromTemplate(panelScheduleTemplate);
                    }
                }
            }
            return modified;
        }
        /// <summary>
        /// Same lazy collector pattern as Select, but for PanelScheduleView instances, the
        /// per-panel schedules.
        /// </summary>
        public IEnumerable<PanelScheduleView> SelectPanelScheduleView(Document document)
        {
            var collector = new FilteredElementCollector(document);
            return collector
                .WhereElementIsNotElementType()
                .OfClass(typeof(PanelScheduleView))
                .Cast<PanelScheduleView>();
        }
        /// <summary>
        /// Exact name match; null when there is no such view.
        /// </summary>
        public PanelScheduleView SelectPanelScheduleView(Document document, string name)
        {
            return SelectPanelScheduleView(document).FirstOrDefault(e => e.Name == name);
        }

        /// <summary>
        /// Moves one circuit of the panel inside a temporary schedule view. With electricalSystem
        /// null, the first circuit in the table is moved. When moveDownOrUp is true, the circuit
        /// first tries to move up a span; if that fails and it is not in column 1, it moves to the
        /// other column. When false, a circuit in column 1 first tries to move to the other column,
        /// and otherwise moves down a span.
        /// </summary>
        public void MoveCircuit(FamilyInstance panel, ElectricalSystem electricalSystem = null, bool moveDownOrUp = false)
        {
            var circuits = panel.GetElectricalSystemsOfElement();
            if (!circuits.Any()) return;

            ActionScheduleView(panel, (e) =>
            {
                // Picks the first table entry holding an ElectricalSystem, filtered by Id when a
                // specific system was requested. Its key gives the row and column the move starts
                // from.
                var candidate = e.GetElectricalSystemTable()
                    .FirstOrDefault(c => c.Value is ElectricalSystem && (electricalSystem is null || c.Value.Id == electricalSystem?.Id));

                var row = candidate.Key.Row;
                var col = candidate.Key.Col;

                if (moveDownOrUp)
                {
                    if (SpareMoveUp(e, row, col)) return;
                    if (col > 1) CircuitMoveEmpty(e, row, col);
                }
                else
                {
                    if (col == 1 && CircuitMoveEmpty(e, row, col)) return;
                    SpareMoveDown(e, row, col);
                }
            });
        }
        /// <summary>
        /// Grows the row range around (row, col) that belongs together and returns its top row; the
        /// bounds come back in lef and right. A nonzero IsSlotGrouped value groups rows that share
        /// that value. Otherwise rows are joined while they hold the same circuit id. Example: a
        /// circuit in rows 5 to 7, called with row 6, gives lef=5, right=7 and returns 5.
        /// </summary>
        private int GetRangeFromProgress(PanelScheduleView panelScheduleView, int row, int col, out int lef, out int right)
        {
            int progress = panelScheduleView.IsSlotGrouped(row, col);
            lef = row;
            right = row;

            if (progress != 0)
            {
                while (true)
                {
                    // "Lower" here means a smaller row index, so this first loop walks up the
                    // table until the group value changes.
                    var rowLowwer = row - 1;
                    var progressRowLower = panelScheduleView.IsSlotGrouped(rowLowwer, col);
                    if (progressRowLower != progress) break;
                    lef = rowLowwer;
                    row = rowLowwer;
                }

                while (true)
                {
                    var rowHigher = row + 1;
                    var progressRowHigher = panelScheduleView.IsSlotGrouped(rowHigher, col);
                    if (progressRowHigher != progress) break;
                    right = rowHigher;
                    row = rowHigher;
                }
                // The upward walk left row at the top of the span and the downward walk moved it
                // to the bottom, so it is reset to the start before being returned.
                row = lef;
            }
            else
            {
                // Find a circuit
                var circuitId = panelScheduleView.GetCircuitIdByCell(row, col);
                // An empty cell, one without a valid circuit id, is not grown, so it comes back as
                // a one-row range with lef = right = row.
                if (circuitId != ElementId.InvalidElementId)
                {
                    while (true)
                    {
                        var rowLowwer = row - 1;
                        if (panelScheduleView.GetCircuitIdByCell(rowLowwer, col) != circuitId) break;
                        lef = rowLowwer;
                        row = rowLowwer;
                    }

                    while (true)
                    {
                        var rowHigher = row + 1;
                        if (panelScheduleView.GetCircuitIdByCell(rowHigher, col) != circuitId) break;
                        right = rowHigher;
                        row = rowHigher;
                    }
                    row = lef;
                }
            }

            return row;
        }

        /// <summary>
        /// Moves the circuit span at (row, col) below the span directly under it. It first tries a
        /// direct move. If that fails, it parks the lower span in an empty block, moves the circuit
        /// down, and brings the parked span into the vacated top rows, all inside one
        /// SubTransaction. Returns false for an empty cell, a locked span, or any step that cannot
        /// be done.
        /// </summary>
        private bool SpareMoveDown(PanelScheduleView panelScheduleView, int row, int col)
        {
            var circuit = panelScheduleView.GetCircuitByCell(row, col);

            if (circuit is null) return false;

            row = GetRangeFromProgress(panelScheduleView, row, col, out var lef, out var right);
            if (panelScheduleView.IsSlotsLocked(lef, right, col)) return false;

            // rowHigher is the top row of the span directly under the circuit; leftHigher and
            // rightHigher bound it.
            var rowHigher = GetRangeFromProgress(panelScheduleView, right + 1, col, out var leftHigher, out var rightHigher);

            const int maxRows = 256;
            // The bound of 256 matches the slot count ActionScheduleView gives the temporary
            // template, and caps the skip loop.
            for (int i = 0; i < maxRows; i++)
            {
                // Only a single-row circuit skips past the span below, and only while that span is
                // also single-row and locked. Each pass moves the target one span further down.
                if (!(lef == right && leftHigher == rightHigher && panelScheduleView.IsSlotsLocked(leftHigher, rightHigher, col))) break;

                rowHigher = GetRangeFromProgress(panelScheduleView, rightHigher + 1, col, out leftHigher, out rightHigher);
            }

            // The target start row puts the circuit's last row on the last row of the span below.
            // Example: circuit in rows 4 to 5, span below at row 6, gives a target of 6 - (5 - 4)
            // = 5.
            if (panelScheduleView.TryMoveSlotTo(row, col, rightHigher - (right - lef), col))
                return true;

            // Finds a free block as tall as the lower span to park it in. When none is found, the
            // result is the sentinel 256, and CanMoveSlotTo decides whether that works.
            var newLocation = MoveSpareEmptyPosition(panelScheduleView, lef, col, leftHigher, rightHigher);
            if (panelScheduleView.CanMoveSlotTo(rowHigher, col, newLocation, col))
            {
                // The three moves depend on one another: the lower span must be out of the way
                // before the circuit moves down, and it is then placed back at lef. Rolling back
                // on a failed later step undoes the parking move.
                using (var subTranasction = new SubTransaction(panelScheduleView.Document))
                {
                    subTranasction.Start();
                    panelScheduleView.MoveSlotTo(rowHigher, col, newLocation, col);
                    if (!panelScheduleView.TryMoveSlotTo(row, col, rightHigher - (right - lef), col))
                    {
                        subTranasction.RollBack();
                        return false;
                    }
                    if (!panelScheduleView.TryMoveSlotTo(newLocation, col, lef, col))
                    {
                        subTranasction.RollBack();
                        return false;
                    }
                    subTranasction.Commit();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirror of SpareMoveDown: moves the circuit span above the span directly over it. It
        /// tries a direct move first, then a parked three-step move inside a SubTransaction.
        /// Returns false for an empty cell, a locked span, or a failed step.
        /// </summary>
        private bool SpareMoveUp(PanelScheduleView panelScheduleView, int row, int col)
        {
            var circuit = panelScheduleView.GetCircuitByCell(row, col);

            if (circuit is null) return false;

            row = GetRangeFromProgress(panelScheduleView, row, col, out var lef, out var right);
            if (panelScheduleView.IsSlotsLocked(lef, right, col)) return false;


            // Only the out bounds of the span above are used; leftLower and rightLower delimit it.
            GetRangeFromProgress(panelScheduleView, lef - 1, col, out var leftLower, out var rightLower);

            const int maxRows = 256;
            for (int i = 0; i < maxRows; i++)
            {
                // As in SpareMoveDown, a single-row circuit skips past single-row locked spans.
                // Because they are single-row, rightLower - 1 is also the row just above the
                // skipped span.
                if (!(lef == right && leftLower == rightLower && panelScheduleView.IsSlotsLocked(leftLower, rightLower, col))) break;

                GetRangeFromProgress(panelScheduleView, rightLower - 1, col, out leftLower, out rightLower);
            }

            // Direct move targets the bottom row of the span above. Example: circuit at row 6,
            // span above in rows 4 to 5, gives a target of 5.
            if (panelScheduleView.TryMoveSlotTo(row, col, rightLower, col))
                return true;

            // The search limit here is the circuit's own top row, so free blocks above the circuit
            // are tried first.
            var newLocation = MoveSpareEmptyPosition(panelScheduleView, row, col, leftLower, rightLower);
            if (panelScheduleView.CanMoveSlotTo(leftLower, col, newLocation, col))
            {
                using (var subTranasction = new SubTransaction(panelScheduleView.Document))
                {
                    subTranasction.Start();
                    panelScheduleView.MoveSlotTo(leftLower, col, newLocation, col);
                    // The circuit takes the top of the range the upper span occupied. Example:
                    // circuit at row 7, span above in rows 5 to 6: the circuit moves to 5, and the
                    // parked span then goes to 5 + 1 = 6.
                    if (!panelScheduleView.TryMoveSlotTo(row, col, leftLower, col))
                    {
                        subTranasction.RollBack();
                        return false;
                    }
                    // Move Empty to Circuit to move everthing down
                    if (!panelScheduleView.TryMoveSlotTo(newLocation, col, leftLower + (right - lef + 1), col))
                    {
                        subTranasction.RollBack();
                        return false;
                    }
                    subTranasction.Commit();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves a circuit span to the same row in the opposite body column of a two-column panel.
        /// Returns false for one-column panels, empty cells, locked spans, or a refused move.
        /// </summary>
        private bool CircuitMoveEmpty(PanelScheduleView panelScheduleView, int row, int col)
        {
            if (panelScheduleView.GetTableData().PanelConfiguration == PanelConfiguration.OneColumn)
                return false;

            // Find Circuit
            var circuit = panelScheduleView.GetCircuitByCell(row, col);

            if (circuit is null) return false;

            row = GetRangeFromProgress(panelScheduleView, row, col, out var lef, out var right);

            if (panelScheduleView.IsSlotsLocked(lef, right, col)) return false;

            TableSectionData data = panelScheduleView.GetSectionData(SectionType.Body);
            int firstCol = data.FirstColumnNumber;
            int lastCol = data.LastColumnNumber;

            // The other column is the body's last column when the circuit is in the first, and the
            // first column in every other case.
            int other = col == firstCol ? lastCol : firstCol;

            if (panelScheduleView.TryMoveSlotTo(row, col, row, other))
                return true;

            return false;
        }

        /// <summary>
        /// Finds the first start row whose block of (right - left + 1) cells in col holds no
        /// circuit. It first searches from row 2 up to, but not including, row, then from right + 1
        /// up to 255. Returns 256 when neither search finds a block. Example: left=4, right=5,
        /// row=10 checks the two-cell blocks starting at 2, 3, and so on.
        /// </summary>
        private static int MoveSpareEmptyPosition(PanelScheduleView panelScheduleView, int row, int col, int left, int right)
        {
            int maxRows = 256;

            // Find Empty
            for (int i = 2; i < row; i++)
            {
                // vacio is set when an occupied cell is found, so a block is free when vacio stays
                // false.
                bool vacio = false;
                for (int j = 0; j <= right - left; j++)
                {
                    var circuit = panelScheduleView.GetCircuitByCell(i + j, col);
                    if (circuit is not null)
                    {
                        vacio = true;
                        break;
                    }
                }
                if (!vacio)
                {
                    maxRows = i;
                    break;
                }
            }

            // 256 doubles as the "not found" marker, so the second search runs only when the first
            // found nothing.
            if (maxRows == 256)
            {
                for (int i = right + 1; i < 256; i++)
                {
                    bool vacio = false;
                    for (int j = 0; j <= right - left; j++)
                    {
                        var circuit = panelScheduleView.GetCircuitByCell(i + j, col);
                        if (circuit is not null)
                        {
                            vacio = true;
                            break;
                        }
                    }
                    if (!vacio)
                    {
                        maxRows = i;
                        break;
                    }
                }
            }

            return maxRows;
        }
        /// <summary>
        /// Applies only to switchboard panels. It builds a temporary 256-slot template and view for
        /// the panel, deletes the template, runs the balancing on the view, then deletes the view.
        /// </summary>
        public void RebalanceLoads(FamilyInstance panel)
        {
            if (!CanPanelScheduleTypeRebalanceLoads(panel))
                return;

            var doc = panel.Document;

            const int numberOfRows = 256;

            var partType = GetPanelScheduleType(panel);
            var panelConfiguration = GetPanelConfiguration(panel);

            var panelSchedule = Create(doc, partType, panelConfiguration, numberOfRows);
            var panelScheduleView = CreatePanelScheduleView(doc, panelSchedule, panel);

            // The template is removed as soon as the view has been instantiated from it; the view
            // is still used afterwards.
            doc.Delete(panelSchedule.Id);

            ActionRepeatBalance(panelScheduleView, numberOfRows);

            doc.Delete(panelScheduleView.Id);
        }
        /// <summary>
        /// Works only on a panel with no circuits assigned to it that is itself connected to a
        /// circuit. It then adds and removes a spare at row 3 of a temporary view, which triggers a
        /// regeneration.
        /// </summary>
        public void UpdatePanelWhenEmpty(FamilyInstance panel)
        {
            var circuits = panel.GetAssignedElectricalSystems();
            if (circuits.Any()) return;

            var circuitIdsOfLoad = panel.GetElectricalSystemsOfElement();
            if (!circuitIdsOfLoad.Any()) return;

            ActionScheduleView(panel, (e) =>
            {
                ReAddSpare(e, 3);
            });
        }
        /// <summary>
        /// Gives the action a temporary 256-slot schedule view matching the panel's schedule type
        /// and configuration. The view is deleted in finally, so it is removed even when the action
        /// throws; a null action just creates and deletes the view.
        /// </summary>
        private void ActionScheduleView(FamilyInstance panel, Action<PanelScheduleView> action)
        {
            var doc = panel.Document;
            const int numberOfRows = 256;
            var partType = GetPanelScheduleType(panel);
            var panelConfiguration = GetPanelConfiguration(panel);
            var panelScheduleTemplate = Create(doc, partType, panelConfiguration, numberOfRows);
            var panelScheduleView = CreatePanelScheduleView(doc, panelScheduleTemplate, panel);

            doc.Delete(panelScheduleTemplate.Id);
            try
            {
                if (action is not null)
                {
                    action.Invoke(panelScheduleView);
                }
            }
            finally
            {
                doc.Delete(panelScheduleView.Id);
            }
        }

        /// <summary>
        /// Re-applies the template to each view in its document whose template id equals this
        /// template's id.
        /// </summary>
        public void GenerateInstanceFromTemplate(PanelScheduleTemplate panelScheduleTemplate)
        {
            var document = panelScheduleTemplate.Document;
            foreach (var panelScheduleView in SelectPanelScheduleView(document).Where(e => e.GetTemplate() == panelScheduleTemplate.Id))
            {
                panelScheduleView.GenerateInstanceFromTemplate(panelScheduleTemplate.Id);
            }
        }
        /// <summary>
        /// Maps each body column number, from first to last, to the parameter id bound to that
        /// column.
        /// </summary>
        public Dictionary<int, ElementId> GetBodyParameterIds(PanelScheduleTemplate panelScheduleTemplate)
        {
            Dictionary<int, ElementId> dictionary = new Dictionary<int, ElementId>();
            var bodySectionData = panelScheduleTemplate.GetSectionData(SectionType.Body);

            int firstColumnNumber = bodySectionData.FirstColumnNumber;
            int lastColumnNumber = bodySectionData.LastColumnNumber;
            int i = firstColumnNumber;
            while (i <= lastColumnNumber)
            {
                ElementId cellParamId = bodySectionData.GetCellParamId(i);
                dictionary.Add(i, cellParamId);
                i++;
            }
            return dictionary;
        }

        /// <summary>
        /// Same column walk as GetBodyParameterIds, but collects each column's calculated-value
        /// settings.
        /// </summary>
        public Dictionary<int, TableCellCalculatedValueData> GetBodyCalculatedValues(PanelScheduleTemplate panelScheduleTemplate)
        {
            Dictionary<int, TableCellCalculatedValueData> dictionary = new Dictionary<int, TableCellCalculatedValueData>();
            var bodySectionData = panelScheduleTemplate.GetSectionData(SectionType.Body);

            int firstColumnNumber = bodySectionData.FirstColumnNumber;
            int lastColumnNumber = bodySectionData.LastColumnNumber;
            int i = firstColumnNumber;
            while (i <= lastColumnNumber)
            {
                TableCellCalculatedValueData cellParamId = bodySectionData.GetCellCalculatedValue(i);
                dictionary.Add(i, cellParamId);
                i++;
            }
            return dictionary;
        }

        /// <summary>
        /// Rebinds body column nCol to paramId and reapplies the column's earlier format options to
        /// each of its formattable rows. With no categoryId, the column keeps its current category.
        /// Returns false when nCol is outside the body's column range or the rebinding throws;
        /// errors on single rows are ignored.
        /// </summary>
        public bool SetBodyParameter(PanelScheduleTemplate panelScheduleTemplate, int nCol, ElementId paramId, ElementId categoryId = null)
        {
            var document = panelScheduleTemplate.Document;
            var bodySectionData = panelScheduleTemplate.GetSectionData(SectionType.Body);
            int firstColumnNumber = bodySectionData.FirstColumnNumber;
            int lastColumnNumber = bodySectionData.LastColumnNumber;
            int i = firstColumnNumber;
            while (i <= lastColumnNumber)
            {
                // The loop acts as a range check: with columns 0 to 5 and nCol 7 it ends without a
                // match and returns false.
                if (i == nCol)
                {
                    try
                    {
                        if (categoryId is null)
                        {
                            categoryId = bodySectionData.GetCellCategoryId(nCol);
                        }
                        // Format options are read before SetCellParamIdAndCategoryId, so the loop
                        // below writes back the settings the column had under its old parameter.
                        var formatOptions = bodySectionData.GetCellFormatOptions(nCol, document);
                        bodySectionData.SetCellParamIdAndCategoryId(nCol, paramId, categoryId);

                        for (int j = 0; j <= bodySectionData.LastRowNumber; j++)
                        {
                            try
                            {
                                if (!bodySectionData.IsCellFormattable(j, nCol))
                                {
                                    continue; // Not allowed 
                                }
                                bodySectionData.SetCellFormatOptions(j, nCol, formatOptions);
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        }
                        return true;

                    }
                    catch (Exception)
                    {
                    }
                    break;
                }
                i++;
            }
            return false;
        }

        /// <summary>
        /// Applies options to every formattable row of the first body column bound to paramId.
        /// Returns true once that column is handled, and false when no column uses the parameter or
        /// the outer block throws.
        /// </summary>
        public bool SetParamFormatOptions(PanelScheduleTemplate panelScheduleTemplate, ElementId paramId, FormatOptions options)
        {
            var document = panelScheduleTemplate.Document;
            var bodySectionData = panelScheduleTemplate.GetSectionData(SectionType.Body);

            int firstColumnNumber = bodySectionData.FirstColumnNumber;
            int lastColumnNumber = bodySectionData.LastColumnNumber;
            int i = firstColumnNumber;
            while (i <= lastColumnNumber)
            {
                if (bodySectionData.GetCellParamId(i) == paramId)
                {
                    try
                    {
                        for (int j = 0; j <= bodySectionData.LastRowNumber; j++)
                        {
                            try
                            {
                                if (!bodySectionData.IsCellFormattable(j, i))
                                {
                                    continue; // Not allowed 
                                }
                                bodySectionData.SetCellFormatOptions(j, i, options);
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        }
                        return true;

                    }
                    catch (Exception)
                    {
                    }
                    break;
                }
                i++;
            }
            return false;
        }

        /// <summary>
        /// Creates a template with a name built from the type and the current tick count, sized to
        /// numberSlots circuit slots. Only the body is shown; header, footer, summary and the none
        /// section are hidden. Non-Branch types are forced to one column. ActionScheduleView and
        /// RebalanceLoads pass 256 slots in place of the default 32.
        /// </summary>
        public PanelScheduleTemplate Create(Document document, PanelScheduleType panelScheduleType, PanelConfiguration panelConfiguration, int numberSlots = 32)
        {
            var scheduleName = $"{panelScheduleType}_{DateTime.Now.Ticks}";
            if (panelScheduleType != PanelScheduleType.Branch) panelConfiguration = PanelConfiguration.OneColumn;
            var panelScheduleTemplate = PanelScheduleTemplate.Create(document, panelScheduleType, panelConfiguration, scheduleName);

            var panelScheduleData = panelScheduleTemplate.GetTableData();
            // Slot count and section visibility are changed on the table data object, and
            // SetTableData then writes them to the template.
            panelScheduleData.UpdateCircuitTableForTemplate(panelScheduleData.PhaseLoadType, numberSlots, false);
            panelScheduleData.UpdateIsSectionHidden(SectionType.Body, false);
            panelScheduleData.UpdateIsSectionHidden(SectionType.Header, true);
            panelScheduleData.UpdateIsSectionHidden(SectionType.Footer, true);
            panelScheduleData.UpdateIsSectionHidden(SectionType.None, true);
            panelScheduleData.UpdateIsSectionHidden(SectionType.Summary, true);
            panelScheduleTemplate.SetTableData(panelScheduleData);


            var header = panelScheduleTemplate.GetSectionData(SectionType.Header);
            var body = panelScheduleTemplate.GetSectionData(SectionType.Body);
            var footer = panelScheduleTemplate.GetSectionData(SectionType.Footer);
            var summary = panelScheduleTemplate.GetSectionData(SectionType.Summary);
            var none = panelScheduleTemplate.GetSectionData(SectionType.None);

            // Body
            var bodySectionData = body;

            // Each body column has its cell override reset.
            for (int i = bodySectionData.FirstColumnNumber; i <= bodySectionData.LastColumnNumber; i++)
            {
                bodySectionData.ResetCellOverride(i);

                for (int j = bodySectionData.FirstRowNumber; j <= bodySectionData.LastRowNumber; j++)
                {
                    bodySectionData.SetRowHeightInPixels(i, 18);
                }
            }

            return panelScheduleTemplate;
        }

        /// <summary>
        /// Creates a schedule view that shows the given panel laid out by the given template.
        /// </summary>
        public PanelScheduleView CreatePanelScheduleView(Document document, PanelScheduleTemplate panelScheduleTemplate, FamilyInstance panel)
        {
            return PanelScheduleView.CreateInstanceView(document, panelScheduleTemplate.Id, panel.Id);
        }
        /// <summary>
        /// Walks column-1 rows 2 to row + 1 and rotates the phases of each circuit by how its phase
        /// label matches the document's phase names. A single-pole circuit on B is switched twice
        /// and one on C once. A two-pole circuit without A is switched twice and one without B
        /// once. These counts match GetNumeberOfWire for three-wire bases.
        /// </summary>
        private void SwitchPhases(PanelScheduleView panelScheduleView, int row)
        {
            const int col = 1;
            var doc = panelScheduleView.Document;
            for (int i = 2; i < row + 2; i++)
            {
                var circuit = panelScheduleView.GetCircuitByCell(i, col);
                if (circuit is not null)
                {
                    var electricalSetting = doc.Settings.ElectricalSetting;
                    string phaseA = electricalSetting.CircuitNamePhaseA;
                    string phaseB = electricalSetting.CircuitNamePhaseB;
                    string phaseC = electricalSetting.CircuitNamePhaseC;
                    string label = circuit.PhaseLabel;
                    var containsA = label.IndexOf(phaseA);
                    var containsB = label.IndexOf(phaseB);
                    var containsC = label.IndexOf(phaseC);

                    if (circuit.HotConductorsNumber == 1)
                    {
                        if (containsB != -1)
                        {
                            panelScheduleView.SwitchPhases(i, col);
                            panelScheduleView.SwitchPhases(i, col);
                        }
                        else if (containsC != -1)
                        {
                            panelScheduleView.SwitchPhases(i, col);
                        }
                    }
                    else if (circuit.HotConductorsNumber == 2)
                    {
                        if (containsA == -1)
                        {
                            panelScheduleView.SwitchPhases(i, col);
                            panelScheduleView.SwitchPhases(i, col);
                        }
                        else if (containsB == -1)
                        {
                            panelScheduleView.SwitchPhases(i, col);
                        }
                    }

                    panelScheduleView.GetCircuitIdByCell(i, col);
                }
            }
        }

        /// <summary>
        /// Returns how many RotatePhases calls CircuitPlacement applies for this circuit, or 0 when
        /// no rule matches. With a three-wire base the count follows the circuit's own label. With
        /// a two-wire base it also depends on whether the label of the parent supply circuit
        /// contains phase A; in that case a single pole on B gives 5. Five rotations leave the
        /// loads in the same order as two, but add 5 to Slot.
        /// </summary>
        private static int GetNumeberOfWire(ElectricalSystem electricalSystem)
        {
            if (electricalSystem is null) return 0;

            var configuration = electricalSystem.Document.Settings.ElectricalSetting;
            string phaseA = configuration.CircuitNamePhaseA;
            string phaseB = configuration.CircuitNamePhaseB;
            string phaseC = configuration.CircuitNamePhaseC;
            var l = electricalSystem.PhaseLabel;
            var containsA = l.IndexOf(phaseA);
            var containsB = l.IndexOf(phaseB);
            var containsC = l.IndexOf(phaseC);

            var numberWire = GetNumberWireFromBase(electricalSystem);
            if (numberWire == 3)
            {
                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (containsB != -1)
                        return 2;
                    if (containsC != -1)
                        return 1;
                }
                else if (electricalSystem.HotConductorsNumber == 2)
                {
                    if (containsA == -1)
                        return 2;
                    if (containsB == -1)
                        return 1;
                }
            }
            if (numberWire == 2)
            {
                // For two-wire bases the answer needs the circuit feeding the base equipment.
                // Without one the result is 0.
                var circuitPanelParent = GetElectricalSystemFromBaseEquipment(electricalSystem.BaseEquipment);
                if (circuitPanelParent == null)
                    return 0;

                var circuitPanelParentLabel = circuitPanelParent.PhaseLabel;
                var circuitPanelParentContainsA = circuitPanelParentLabel.IndexOf(phaseA);

                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (circuitPanelParentContainsA == -1)
                    {
                        if (containsB != -1)
                            return 2;

                        if (containsC != -1)
                            return 1;
                    }
                    else
                    {
                        if (containsB != -1 && circuitPanelParentContainsA != -1)
                            return 5;

                        if (containsC != -1)
                            return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Extra rotations applied to multi-phase placements after GetNumeberOfWire's count. With a
        /// three-wire base a single pole on B gives 1 and on C gives 2; pole pairs B-C give 1 and
        /// C-A give 2. Example: a single pole on C with IsMultiPhase rotates 1 + 2 = 3 times, so
        /// its loads end where they began and Slot is 3.
        /// </summary>
        private static int GetNumberOfPhaseShifts(ElectricalSystem electricalSystem)
        {
            int shifts = 0;

            var configuration = electricalSystem.Document.Settings.ElectricalSetting;
            string phaseA = configuration.CircuitNamePhaseA;
            string phaseB = configuration.CircuitNamePhaseB;
            string phaseC = configuration.CircuitNamePhaseC;
            var label = electricalSystem.PhaseLabel;
            bool containsA = label.IndexOf(phaseA) != -1;
            bool containsB = label.IndexOf(phaseB) != -1;
            bool containsC = label.IndexOf(phaseC) != -1;

            var numberWire = GetNumberWireFromBase(electricalSystem);
            if (numberWire == 3)
            {
                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (containsB)
                        return 1;
                    if (containsC)
                        return 2;
                }
                else if (electricalSystem.HotConductorsNumber == 2)
                {
                    if (containsB && containsC)
                        return 1;
                    if (containsC && containsA)
                        return 2;
                }
            }
            else if (numberWire == 2)
            {
                // With a two-wire base the rule depends on which phase pair the parent circuit
                // carries. Every matching case gives one shift; the rest fall through to 0.
                var circuitPanelParent = GetElectricalSystemFromBaseEquipment(electricalSystem.BaseEquipment);
                if (circuitPanelParent == null)
                    return 0;

                var circuitPanelParentLabel = circuitPanelParent.PhaseLabel;
                bool parentContainsA = circuitPanelParentLabel.IndexOf(phaseA) != -1;
                bool parentContainsB = circuitPanelParentLabel.IndexOf(phaseB) != -1;
                bool parentContainsC = circuitPanelParentLabel.IndexOf(phaseC) != -1;

                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (parentContainsA && parentContainsB)
                    {
                        if (containsB)
                            return 1;
                    }
                    else if (parentContainsB && parentContainsC)
                    {
                        if (containsC)
                            return 1;
                    }
                    else if (parentContainsC && parentContainsA)
                    {
                        if (containsC)
                            return 1;
                    }
                }
            }
            return shifts;
        }

        /// <summary>
        /// Returns the first system connected to the panel's equipment whose base equipment is not
        /// the panel, so a circuit the panel is itself served by rather than one it serves. Returns
        /// null for a null panel or when no such system exists.
        /// </summary>
        private static ElectricalSystem GetElectricalSystemFromBaseEquipment(FamilyInstance panel)
        {
            if (panel is null)
                return null;
            var electricalEquipment = panel.MEPModel as ElectricalEquipment;
            return electricalEquipment
                .GetElectricalSystems()
                .FirstOrDefault(e => e.BaseEquipment?.Id != panel.Id);
        }

        /// <summary>
        /// Takes the wire count from the base equipment's distribution system when the circuit has
        /// a base. Otherwise it uses the circuit's hot conductor count.
        /// </summary>
        private static int GetNumberWireFromBase(ElectricalSystem electricalSystem)
        {
            var equipmentFamilyInstance = electricalSystem.BaseEquipment;
            if (equipmentFamilyInstance is object)
                return GetNumberWireFromBaseEquipment(equipmentFamilyInstance.MEPModel as ElectricalEquipment);

            return electricalSystem.HotConductorsNumber;
        }

        /// <summary>
        /// Returns 1 without a distribution system and 3 for any phase other than single phase. For
        /// single phase it returns NumWires - 1 in every configuration. Example: a single-phase
        /// three-wire system gives 2.
        /// </summary>
        private static int GetNumberWireFromBaseEquipment(ElectricalEquipment electricalEquipment)
        {
            var ds = electricalEquipment.DistributionSystem;
            if (ds == null)
                return 1;

            var electricalPhase = ds.ElectricalPhase;
            var configuration = ds.ElectricalPhaseConfiguration;

            var numWire = ds.NumWires - 1;

            if (electricalPhase != ElectricalPhase.SinglePhase)
                return 3;

            switch (electricalPhase)
            {
                case ElectricalPhase.SinglePhase:
                    {
                        switch (configuration)
                        {
                            case ElectricalPhaseConfiguration.Undefined:
                                break;
                            case ElectricalPhaseConfiguration.Wye:
                                return numWire;
                            case ElectricalPhaseConfiguration.Delta:
                                return numWire;
                        }
                    }
                    break;
            }
            return numWire;
        }

        /// <summary>
        /// Maps each row from FirstBodyRow to numberOfRows + FirstBodyRow - 1 to the column-1
        /// circuit in it, or null for an empty slot. Example: 256 rows gives keys 2 to 257.
        /// </summary>
        private Dictionary<int, ElectricalSystem> GetElectricalSystemTable(PanelScheduleView panelScheduleView, int numberOfRows)
        {
            Dictionary<int, ElectricalSystem> rows = new Dictionary<int, ElectricalSystem>();

            const int nCol = 1;
            const int row2 = FirstBodyRow;

            for (int nRow = row2; nRow < numberOfRows + row2; nRow++)
            {
                var circuit = panelScheduleView.GetCircuitByCell(nRow, nCol);

                rows.Add(nRow, circuit);
            }

            return rows;
        }

        /// <summary>
        /// Reports the lock state of the column-1 slot in the given row.
        /// </summary>
        private bool IsReadonlyColumn(PanelScheduleView panelScheduleView, int nRow)
        {
            const int nCol = 1;
            return panelScheduleView.IsSlotLocked(nRow, nCol);
        }

        /// <summary>
        /// Switches phases once for the column-1 circuit in nRow. A circuit without a wire type,
        /// with zero hot conductors, or with three is left alone.
        /// </summary>
        private void PhaseADefault(PanelScheduleView panelScheduleView, int nRow)
        {
            const int nCol = 1;
            var electricalSystem = panelScheduleView.GetCircuitByCell(nRow, nCol);

            if (electricalSystem is object)
            {
                if (IsReadonlyColumn(electricalSystem))
                    return;

                if (electricalSystem.HotConductorsNumber == 0)
                    return;

                if (electricalSystem.HotConductorsNumber == 3)
                    return;

                panelScheduleView.SwitchPhases(nRow, nCol);
            }
        }
        /// <summary>
        /// A circuit with no wire type counts as read-only, and PhaseADefault then leaves it
        /// unchanged.
        /// </summary>
        private bool IsReadonlyColumn(ElectricalSystem electricalSystem)
        {
            return electricalSystem.WireType == null;
        }
        /// <summary>
        /// Each circuit is handled in its own try, so one that rejects SetDefaultWireType does not
        /// stop the rest.
        /// </summary>
        private void SetDefaultWireTypes(Document document, IEnumerable<ElectricalSystem> circuits)
        {
            foreach (var circuit in circuits)
            {
                try
                {
                    circuit.SetDefaultWireType();
                }
                catch { }
            }
        }
        /// <summary>
        /// Adds and removes a spare in column 1 of nRow, then regenerates the document. An
        /// exception from any step, including Regenerate, is swallowed.
        /// </summary>
        private void ReAddSpare(PanelScheduleView panelScheduleView, int nRow)
        {
            try
            {
                const int nCol = 1;
                panelScheduleView.AddSpare(nRow, nCol);
                panelScheduleView.RemoveSpare(nRow, nCol);
                panelScheduleView.Document.Regenerate();
            }
            catch
            { }
        }
        /// <summary>
        /// Converts a volt value to Revit internal units. On any exception it falls back to
        /// multiplying by a fixed factor.
        /// </summary>
        private static double ConverterVolts(double value)
        {
            try
            {
                return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.Volts);
            }
            catch (Exception)
            {
                return value * 10.7639104167097;
            }
        }

        /// <summary>
        /// isThreePhase is true when the panel's integer parameter is positive. A missing parameter
        /// reads as 0, so false. Returns true in every case.
        /// </summary>
        private bool IsPanelWithAdvancedView(FamilyInstance panel, out bool isThreePhase)
        {
            isThreePhase = false;

            var threePhaseParameter = panel
                .get_Parameter((BuiltInParameter)(-1140003))?.AsInteger() ?? 0;

            isThreePhase = threePhaseParameter > 0;

            return true;
        }
        /// <summary>
        /// Copies the panel's phase loads, rating and pole count onto the first electrical
        /// connector of element; nothing happens without one. Three-phase panels get the average
        /// load in a single parameter, for example 300, 300 and 600 gives 400. Other panels get
        /// each phase load in its own parameter.
        /// </summary>
        internal void SetConnectorParameters(FamilyInstance element, FamilyInstance panel)
        {
            GetPhaseLoads(panel, out var phaseA, out var phaseB, out var phaseC);
            GetRatingAndPoles(panel, out var defaultRating, out var numberOfPoles);

            IsPanelWithAdvancedView(panel, out var threePhase);

            var connector = element
                .GetConnectorsInDomain(Domain.DomainElectrical)
                .FirstOrDefault();

            if (connector != null)
            {
                if (threePhase)
                {
                    connector
                        .GetEditableConnectorParameter((BuiltInParameter)(-1140004))?
                        .Set((phaseA + phaseB + phaseC) / 3);
                }
                else
                {
                    connector
                        .GetEditableConnectorParameter((BuiltInParameter)(-1140005))?
                        .Set(phaseA);

                    connector
                        .GetEditableConnectorParameter((BuiltInParameter)(-1140006))?
                        .Set(phaseB);

                    connector
                        .GetEditableConnectorParameter((BuiltInParameter)(-1140007))?
                        .Set(phaseC);
                }

                var rbsElecStartBreakerSlot = connector
                    .GetEditableConnectorParameter((BuiltInParameter)(-1140002));

                // The rating is written only when it is positive and the connector exposes the
                // parameter.
                if (rbsElecStartBreakerSlot != null && defaultRating > 0)
                    rbsElecStartBreakerSlot.Set(defaultRating);

                connector
                    .GetEditableConnectorParameter((BuiltInParameter)(-1140001))?
                    .Set(numberOfPoles);
            }
        }

        /// <summary>
        /// This method is not working correctly two phase panel
        /// </summary>
        [Obsolete("This method is not working correctly two phase panel")]
        private void ActionRepeatBalance(PanelScheduleView panelScheduleView, int row, FamilyInstance panel)
        {
            // Everything runs in one try with an empty catch, so a failure at any step silently
            // skips the writes after it.
            try
            {
                GetPhaseLoads(panel, out var phaseA, out var phaseB, out var phaseC);

                var doc = panelScheduleView.Document;
                var panelFamily = doc.GetElement(panelScheduleView.GetPanel()) as FamilyInstance;

                int number = GetNumberWireFromBaseEquipment(panelFamily.MEPModel as ElectricalEquipment);

                // An existing spare at the row is removed first, so AddSpare below starts from
                // that slot.
                if (panelScheduleView.IsSpare(row, 1))
                    panelScheduleView.RemoveSpare(row, 1);

                number = 3;

                // The spare's circuit then receives text from StringTable, the pole value and the
                // three phase loads. The ?. skips any parameter the circuit lacks.
                panelScheduleView.AddSpare(row, 1);
                var electricalSystem = panelScheduleView.GetCircuitByCell(row, 1);

                electricalSystem
                    .get_Parameter((BuiltInParameter)(-1140089))?
                    .Set(StringTable.Text326());

                electricalSystem
                    .get_Parameter((BuiltInParameter)(-1140156))?
                    .Set(StringTable.Text327());

                electricalSystem
                    .get_Parameter((BuiltInParameter)(-1140001))?
                    .Set(number);

                electricalSystem
                    .get_Parameter((BuiltInParameter)(-1140053))?
                    .Set(phaseA);

                electricalSystem
                    .get_Parameter((BuiltInParameter)(-1140054))?
                    .Set(phaseB);

                electricalSystem
                    .get_Parameter((BuiltInParameter)(-1140055))?
                    .Set(phaseC);
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Returns the id of the first electrical-equipment family instance whose part type is
        /// SwitchBoard, or InvalidElementId when there is none.
        /// </summary>
        private ElementId GetElementIdFindFirst(Document document)
        {
            return new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .FirstOrDefault(e => GetPartType(e) == PartType.SwitchBoard)
                ?.Id ?? ElementId.InvalidElementId;
        }

        /// <summary>
        /// Reads the family's part-type integer and casts it to PartType; a family-less instance
        /// gets the value cast from -1.
        /// </summary>
        public PartType GetPartType(FamilyInstance familyInstance)
        {
            var family = familyInstance.Symbol.Family;
            if (family is not null)
                return (PartType)family
                    .get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE)
                    .AsInteger();
            return (PartType)(-1);
        }

        /// <summary>
        /// Reads the configuration integer from a family parameter and casts it; OneColumn when the
        /// symbol has no family.
        /// </summary>
        public PanelConfiguration GetPanelConfiguration(FamilyInstance familyInstance)
        {
            var family = familyInstance.Symbol.Family;
            if (family is not null)
                return (PanelConfiguration)family
                    .get_Parameter((BuiltInParameter)(-1140170))
                    .AsInteger();
            return PanelConfiguration.OneColumn;
        }

        /// <summary>
        /// Rebalancing is allowed for switchboard-type panels.
        /// </summary>
        public bool CanPanelScheduleTypeRebalanceLoads(FamilyInstance familyInstance)
        {
            return GetPanelScheduleType(familyInstance) == PanelScheduleType.Switchboard;
        }

        /// <summary>
        /// PanelBoard maps to Branch, SwitchBoard to Switchboard, OtherPanel to Data, and any other
        /// part type to Unknown.
        /// </summary>
        public PanelScheduleType GetPanelScheduleType(FamilyInstance familyInstance)
        {
            var partType = GetPartType(familyInstance);
            if (partType == PartType.PanelBoard)
                return PanelScheduleType.Branch;
            else if (partType == PartType.SwitchBoard)
                return PanelScheduleType.Switchboard;
            else if (partType == PartType.OtherPanel)
                return PanelScheduleType.Data;
            return PanelScheduleType.Unknown;
        }

        /// <summary>
        /// Reuses the template named "Switchboard" when one exists. Otherwise it creates a
        /// one-column switchboard template, if that pairing is valid, with 32 slots, a hidden
        /// summary, and styled body, footer and header. On both paths it then creates a view for
        /// the first switchboard in the document, so each call can add another view.
        /// </summary>
        private PanelScheduleTemplate CreateSwitchboardTemplate(Document document)
        {
            var panelScheduleTemplateName = "Switchboard";
            var panelScheduleTemplate = Select(document, panelScheduleTemplateName);

            var panelScheduleType = PanelScheduleType.Switchboard;
            var panelConfiguration = PanelConfiguration.OneColumn;
            var panelScheduleTemplateSwitchboard = Select(document)
                .FirstOrDefault(e => e.IsDefault && e.IsSwitchboardSchedule);

            if (panelScheduleTemplate is null)
            {
                if (!PanelScheduleTemplate.IsValidPanelConfiguration(panelScheduleType, panelConfiguration))
                    return null;

                panelScheduleTemplate = PanelScheduleTemplate.Create(document, panelScheduleType, panelConfiguration, panelScheduleTemplateName);

                var panelScheduleData = panelScheduleTemplate.GetTableData();

                var header = panelScheduleTemplate.GetSectionData(SectionType.Header);
                var body = panelScheduleTemplate.GetSectionData(SectionType.Body);
                var footer = panelScheduleTemplate.GetSectionData(SectionType.Footer);
                var summary = panelScheduleTemplate.GetSectionData(SectionType.Summary);
                var none = panelScheduleTemplate.GetSectionData(SectionType.None);

                Debug(header);

                panelScheduleData.UpdateIsSectionHidden(SectionType.Summary, true);
                panelScheduleData.UpdateCircuitTableForTemplate((PanelSchedulePhaseLoadType)6, 32, false);
                panelScheduleTemplate.SetTableData(panelScheduleData);

                // The body is read again after SetTableData, so styling works on the 32-slot
                // layout rather than the section read before the update.
                body = panelScheduleTemplate.GetSectionData(SectionType.Body);
                ActionTemplateSectionData(document, body);
                ActionTemplateSectionData(document, panelScheduleTemplate.GetSectionData(SectionType.Footer));
                ActionTemplateSectionData(document, panelScheduleTemplate.GetSectionData(SectionType.Header));
            }


            Console.WriteLine(panelScheduleTemplate.Name);

            var elementIdPanel = GetElementIdFindFirst(document);
            if (elementIdPanel != ElementId.InvalidElementId)
                PanelScheduleView.CreateInstanceView(document, panelScheduleTemplate.Id, elementIdPanel);

            return panelScheduleTemplate;
        }

        /// <summary>
        /// Makes repeated passes, each removing every column that can be removed. A removal shifts
        /// later column numbers down, so a single pass can step over a column. The pass count (rows
        /// plus columns plus 20) is read again each pass, as removals shrink it.
        /// </summary>
        private void ActionFullClearColumns(TableSectionData sectionData)
        {
            for (int i = 0; i < sectionData.NumberOfRows + sectionData.NumberOfColumns + 2 * 10; i++)
            {
                for (int j = sectionData.FirstColumnNumber; j <= sectionData.LastColumnNumber; j++)
                {
                    if (sectionData.CanRemoveColumn(j))
                    {
                        sectionData.RemoveColumn(j);
                    }
                }
            }
        }
        /// <summary>
        /// Gives every column of the section an equal share of the summed width. For example,
        /// widths 1, 2 and 3 each become 2. Every cell gets the same border style, text size 9,
        /// black text on white, fixed alignments and no merging. Its text shows its row, column,
        /// cell type and text size. Errors on single cells are swallowed, and RefreshData runs once
        /// at the end.
        /// </summary>
        private void ActionTemplateSectionData(Document document, TableSectionData tableSectionData)
        {
            var styleCategory = new ElementId((BuiltInCategory)(-2000042));

            double width = 0;
            for (int i = tableSectionData.FirstColumnNumber; i <= tableSectionData.LastColumnNumber; i++)
            {
                width += tableSectionData.GetColumnWidth(i);
            }

            for (int i = tableSectionData.FirstColumnNumber; i <= tableSectionData.LastColumnNumber; i++)
            {
                for (int j = tableSectionData.FirstRowNumber; j <= tableSectionData.LastRowNumber; j++)
                {
                    try
                    {
                        var columnSizeInPixel = tableSectionData.GetColumnWidthInPixels(i);
                        tableSectionData.SetColumnWidth(i, width / tableSectionData.NumberOfColumns);
                        var rowSizeInPixel = tableSectionData.GetRowHeightInPixels(j);
                        tableSectionData.SetRowHeightInPixels(i, 18);

                        var tableCellStyle = tableSectionData.GetTableCellStyle(j, i);
                        var typeCell = tableSectionData.GetCellType(j, i);

                        tableCellStyle.BorderBottomLineStyle = styleCategory;
                        tableCellStyle.BorderLeftLineStyle = styleCategory;
                        tableCellStyle.BorderRightLineStyle = styleCategory;
                        tableCellStyle.BorderTopLineStyle = styleCategory;
                        tableCellStyle.TextSize = 9;
                        tableCellStyle.TextColor = new Autodesk.Revit.DB.Color(0, 0, 0);
                        tableCellStyle.BackgroundColor = new Autodesk.Revit.DB.Color(255, 255, 255);
                        tableCellStyle.FontHorizontalAlignment = (HorizontalAlignmentStyle)1;
                        tableCellStyle.FontVerticalAlignment = (VerticalAlignmentStyle)4;

                        var tableMergedCell = tableSectionData.GetMergedCell(j, i);
                        tableSectionData.SetMergedCell(j, i, new TableMergedCell());

                        tableSectionData.SetCellStyle(j, i, tableCellStyle);
                        tableSectionData.SetCellText(j, i, $"{j} {i} {typeCell} {tableCellStyle.TextSize}");
                    }
                    catch
                    { }
                }
            }
            tableSectionData.RefreshData();
        }

        /// <summary>
        /// Inserts a leading row and column when the section allows it and sets the first row to 16
        /// pixels. It then applies the fixed border style from GetElementId to all four borders of
        /// a style and refreshes the section.
        /// </summary>
        private void ActionTemplateSectionWhenBody(Document document, TableSectionData tableSectionData)
        {
            if (tableSectionData.CanInsertRow(tableSectionData.FirstRowNumber))
            {
                tableSectionData.InsertRow(tableSectionData.FirstRowNumber);
            }

            if (tableSectionData.CanInsertColumn(tableSectionData.FirstColumnNumber))
            {
                tableSectionData.InsertColumn(tableSectionData.FirstColumnNumber);
            }

            tableSectionData.SetRowHeightInPixels(tableSectionData.FirstRowNumber, 16);

            TableCellStyle tableCellStyle = tableSectionData.GetTableCellStyle(tableSectionData.FirstRowNumber, tableSectionData.FirstColumnNumber);
            tableCellStyle.BorderBottomLineStyle = GetElementId(document);
            tableCellStyle.BorderLeftLineStyle = GetElementId(document);
            tableCellStyle.BorderRightLineStyle = GetElementId(document);
            tableCellStyle.BorderTopLineStyle = GetElementId(document);
            tableSectionData.SetCellStyle(tableCellStyle);
            tableSectionData.RefreshData();
        }

        /// <summary>
        /// Returns an id built from the same fixed category cast used in ActionTemplateSectionData.
        /// </summary>
        private ElementId GetElementId(Document document)
        {
            return new ElementId((BuiltInCategory)(-2000042));
        }

        /// <summary>
        /// Prints the section's column and row ranges, and whether each column and row can be
        /// removed, to the console.
        /// </summary>
        private void Debug(TableSectionData tableSectionData)
        {
            Console.WriteLine($"Column {tableSectionData.FirstColumnNumber} -> {tableSectionData.LastColumnNumber} {tableSectionData.NumberOfColumns}");
            Console.WriteLine($"Row {tableSectionData.FirstRowNumber} -> {tableSectionData.LastRowNumber} {tableSectionData.NumberOfRows}");

            for (int i = tableSectionData.FirstColumnNumber; i <= tableSectionData.LastColumnNumber; i++)
            {
                Console.WriteLine($"Column {i} {tableSectionData.CanRemoveColumn(i)}");
            }

            for (int i = tableSectionData.FirstRowNumber; i <= tableSectionData.LastRowNumber; i++)
            {
                Console.WriteLine($"Row {i} {tableSectionData.CanRemoveRow(i)}");
            }
        }

        /// <summary>
        /// Scans column-1 rows 1 to 9. An occupied row ends the scan and is returned. An empty row
        /// is returned if a spare can be added and removed there; otherwise the scan moves on.
        /// Returns 0 only when every row is empty and rejects the spare.
        /// </summary>
        private int TryAddCircuit(PanelScheduleView panelScheduleView)
        {
            for (int i = 1; i < 10; i++)
            {
                if (panelScheduleView.GetCircuitIdByCell(i, 1) == ElementId.InvalidElementId)
                {
                    try
                    {
                        panelScheduleView.AddSpare(i, 1);
                        panelScheduleView.RemoveSpare(i, 1);
                        return i;
                    }
                    catch
                    {
                        continue;
                    }
                }
                return i;
            }
            return 0;
        }

        /// <summary>
        /// Snapshot of one circuit's per-phase loads with the phase rotation its placement needs.
        /// The constructor applies the rotations, so the phase loads are already shifted when the
        /// object is first read.
        /// </summary>
        internal class CircuitPlacement
        {
            public CircuitPlacement(ElectricalSystem circuit, bool isMultiPhase)
            {
                IsMultiPhase = isMultiPhase;
                Circuit = circuit;
                Initialize();
            }

            public ElectricalSystem Circuit { get; }
            public bool IsMultiPhase { get; }
            public double PhaseALoad { get; private set; }
            public double PhaseBLoad { get; private set; }
            public double PhaseCLoad { get; private set; }
            public double TotalLoad { get; private set; }
            public int HotConductors { get; private set; }
            /// <summary>
            /// Counts every rotate or swap since construction, including the ones done by
            /// ApplyPhaseShifts.
            /// </summary>
            public int Slot { get; private set; }
            /// <summary>
            /// Wire count of the circuit's base, from GetNumberWireFromBase. PlaceCircuit uses it
            /// to choose between rotating and swapping.
            /// </summary>
            public int PhaseType { get; private set; }

            private void Initialize()
            {
                // The loads are copied as doubles at construction, so later changes to the circuit
                // do not show here.
                TotalLoad = Circuit.ApparentLoad;
                PhaseALoad = Circuit.ApparentLoadPhaseA;
                PhaseBLoad = Circuit.ApparentLoadPhaseB;
                PhaseCLoad = Circuit.ApparentLoadPhaseC;
                HotConductors = Circuit.HotConductorsNumber;
                Slot = 0;
                PhaseType = GetNumberWireFromBase(Circuit);
                ApplyPhaseShifts();
            }

            /// <summary>
            /// Rotates by GetNumeberOfWire's count, then, for multi-phase placements, by
            /// GetNumberOfPhaseShifts's count as well.
            /// </summary>
            private void ApplyPhaseShifts()
            {
                int count = GetNumeberOfWire(Circuit);
                for (int i = 0; i < count; i++)
                {
                    RotatePhases();
                }
                if (IsMultiPhase)
                {
                    int shifts = GetNumberOfPhaseShifts(Circuit);
                    for (int i = 0; i < shifts; i++)
                    {
                        RotatePhases();
                    }
                }
            }

            /// <summary>
            /// A three-wire circuit rotates one phase and a two-wire circuit swaps A and B. Any
            /// other PhaseType leaves loads and Slot unchanged.
            /// </summary>
            public void PlaceCircuit()
            {
                if (PhaseType == 3)
                {
                    RotatePhases();
                    return;
                }
                if (PhaseType == 2)
                {
                    SwapPhases();
                }
            }

            /// <summary>
            /// Shifts each load one phase forward and adds 1 to Slot. Example: A=10, B=20, C=30
            /// becomes A=30, B=10, C=20; three calls restore the original order.
            /// </summary>
            private void RotatePhases()
            {
                double phaseC = PhaseCLoad;
                PhaseCLoad = PhaseBLoad;
                PhaseBLoad = PhaseALoad;
                PhaseALoad = phaseC;
                Slot = Slot + 1;
            }

            /// <summary>
            /// Exchanges the A and B loads, leaves C in place, and adds 1 to Slot.
            /// </summary>
            private void SwapPhases()
            {
                double phaseB = PhaseBLoad;
                PhaseBLoad = PhaseALoad;
                PhaseALoad = phaseB;
                Slot = Slot + 1;
            }
        }
    }
}
