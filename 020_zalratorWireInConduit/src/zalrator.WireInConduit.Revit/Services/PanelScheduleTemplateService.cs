/*
 * Manages Revit panel schedule templates and views for electrical panels: it looks them up by
 * name, swaps the parameter shown in a body column, and builds temporary templates and views for a
 * panel. The temporary flow always runs in the same order: create a template with NUMBER_SLOTS_MAX
 * slots, create a view for the panel from it, delete the template, work on the view, then delete
 * the view. The nested ElectricalSwitchPhases class and the static phase helpers read circuit
 * phase labels and the feeding panel's distribution system to count the phase rotations needed to
 * bring a circuit's load onto phase A. Methods that create, change or delete elements need an open
 * Revit transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// Used to Balance Panel schedule template from WireInConduit
    /// </summary>
    public partial class PanelScheduleTemplateService
    {
        /// <summary>
        /// Holds a snapshot of one circuit's total and per-phase apparent loads. The snapshot is
        /// rotated as phases are switched, and Move counts every rotation, including those applied
        /// in the constructor.
        /// </summary>
        internal class ElectricalSwitchPhases
        {
            private readonly bool isLocked;
            private readonly ElectricalSystem electricalSystem;
            /// <summary>
            /// Init runs inside the constructor, so the phase properties already reflect the
            /// alignment to A, and the extra locked rotations, once the object exists.
            /// </summary>
            public ElectricalSwitchPhases(ElectricalSystem electricalSystem, bool isLock)
            {
                this.isLocked = isLock;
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
            /// <summary>
            /// Counts rotations, not a net phase offset. For example, five three-way rotations
            /// leave the loads where two would, but Move is 5.
            /// </summary>
            public int Move { get; private set; }
            /// <summary>
            /// The hot wire count of the panel feeding the circuit, or the circuit's own count when
            /// it has no base equipment. SwitchPhases uses it to choose between the three-way
            /// rotation and the A/B swap.
            /// </summary>
            public int PanelNumberHot { get; private set; }
            private void Init()
            {
                this.Load = electricalSystem.ApparentLoad;
                this.PhaseA = electricalSystem.ApparentLoadPhaseA;
                this.PhaseB = electricalSystem.ApparentLoadPhaseB;
                this.PhaseC = electricalSystem.ApparentLoadPhaseC;
                this.Hot = electricalSystem.HotConductorsNumber;
                this.Move = 0;
                // The loads are copied before MoveToA runs. If the copy happened afterwards, it
                // would overwrite the rotated values and lose the alignment.
                this.PanelNumberHot = GetPanelNumberHotWires(electricalSystem);
                MoveToA();
            }
            /// <summary>
            /// Always uses the three-way rotation, even for two-hot panels. Example: a single-pole
            /// circuit on B of a three-hot panel gets 2 from GetNumberSwitchPhasesToA, so loads
            /// (0,5,0) become (0,0,5) and then (5,0,0), and Move is 2.
            /// </summary>
            private void MoveToA()
            {
                var numberSwitchToA = GetNumberSwitchPhasesToA(electricalSystem);
                for (int i = 0; i < numberSwitchToA; i++)
                {
                    this.SwitchPhasesABC();
                }
                // Locked circuits get further rotations from GetNumberSwitchPhases on top of the
                // alignment, and these also add to Move.
                if (IsLocked)
                {
                    var numberSwitch = GetNumberSwitchPhases(electricalSystem);
                    for (int i = 0; i < numberSwitch; i++)
                    {
                        this.SwitchPhasesABC();
                    }
                }
            }
            /// <summary>
            /// A panel with 3 hot wires rotates all three phases, and one with 2 swaps A and B. Any
            /// other count leaves the loads and Move unchanged.
            /// </summary>
            public void SwitchPhases()
            {
                if (PanelNumberHot == 3)
                {
                    this.SwitchPhasesABC();
                    return;
                }
                if (PanelNumberHot == 2)
                {
                    this.SwitchPhasesAB();
                    return;
                }
            }
            /// <summary>
            /// Rotates the phases so that A takes the old C, B takes the old A and C takes the old
            /// B. Example: (1,2,3) becomes (3,1,2), and three calls restore the original order.
            /// </summary>
            private void SwitchPhasesABC()
            {
                var C = PhaseC;
                this.PhaseC = PhaseB;
                this.PhaseB = PhaseA;
                this.PhaseA = C;
                this.Move++;
            }
            /// <summary>
            /// Exchanges A and B only. Phase C keeps its value, and two calls restore the original
            /// state.
            /// </summary>
            private void SwitchPhasesAB()
            {
                var A = PhaseB;
                this.PhaseB = PhaseA;
                this.PhaseA = A;
                this.Move++;
            }
        }
        /// <summary>
        /// The slot count given to every temporary template, which is also how many body rows the
        /// scanning helpers read, starting at row 2.
        /// </summary>
        private const int NUMBER_SLOTS_MAX = 256;
        private const int NUMBER_SLOTS_MOVE = 2;
        private const int COLUMN_NUMBER = 1;

        /// <summary>
        /// Select <see cref="PanelScheduleTemplate"/>
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public IEnumerable<PanelScheduleTemplate> Select(Document document)
        {
            // Returns template instances only, because element types are excluded. The Cast is
            // deferred, so the collector is walked when the caller enumerates the result.
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(PanelScheduleTemplate))
                .Cast<PanelScheduleTemplate>();
        }

        /// <summary>
        /// Select <see cref="PanelScheduleTemplate"/>
        /// </summary>
        /// <param name="document"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public PanelScheduleTemplate Select(Document document, string name)
        {
            // Matches the name exactly and case-sensitively, and returns null when no template has
            // that name.
            return this.Select(document)
                .FirstOrDefault(e => e.Name == name);
        }

        /// <summary>
        /// Replace <paramref name="oldParameterId"/> to <paramref name="newParameterId"/> in <see cref="PanelScheduleTemplate"/> and regenerate <see cref="PanelScheduleView"/>
        /// </summary>
        /// <param name="document"></param>
        /// <param name="oldParameterId"></param>
        /// <param name="newParameterId"></param>
        /// <returns></returns>
        public bool ReplaceScheduleTemplateAndViewParameter(Document document, ElementId oldParameterId, ElementId newParameterId)
        {
            // Goes through every template in the document. For each one that shows oldParameterId
            // in any body column, it replaces only the first such column and regenerates the views
            // that use the template. It returns true once any replacement has succeeded.
            var panelScheduleTemplates = this.Select(document);
            bool changed = false;

            foreach (var panelScheduleTemplate in panelScheduleTemplates)
            {
                var bodyParameterIds = this.GetBodyParameterIds(panelScheduleTemplate);

                // Works on the column-to-parameter map from GetBodyParameterIds, so the keys found
                // here are body column numbers that SetBodyParameter accepts.
                var oldParameters = bodyParameterIds.Where(e => e.Value == oldParameterId);

                if (oldParameters.Any())
                {
                    var oldParameter = oldParameters.FirstOrDefault();
                    changed |= SetBodyParameter(panelScheduleTemplate, oldParameter.Key, newParameterId);
                    if (changed)
                    {
                        // Views keep their own copy of the layout, so they are regenerated from
                        // the changed template to show the new column parameter.
                        this.GenerateInstanceFromTemplate(panelScheduleTemplate);
                    }
                }
            }

            return changed;
        }


        /// <summary>
        /// Select <see cref="PanelScheduleView"/>
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public IEnumerable<PanelScheduleView> SelectPanelScheduleView(Document document)
        {
            // Same filter as Select, but for panel schedule view instances.
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(PanelScheduleView))
                .Cast<PanelScheduleView>();
        }

        /// <summary>
        /// Select <see cref="PanelScheduleView"/>
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public PanelScheduleView SelectPanelScheduleView(Document document, string name)
        {
            // Matches the name exactly and returns null when no view has that name.
            return this.SelectPanelScheduleView(document)
                .FirstOrDefault(e => e.Name == name);
        }

        /// <summary>
        /// Rebalance Loads using a temporary <see cref="PanelScheduleView"/>
        /// </summary>
        /// <param name="panel"></param>
        public void RebalanceLoads(FamilyInstance panel)
        {
            // Only panels whose part type maps to Switchboard go on. For any other panel the
            // method returns without creating anything.
            if (!CanPanelScheduleTypeRebalanceLoads(panel))
                return;

            var document = panel.Document;
            var numberSlots = NUMBER_SLOTS_MAX;

            var panelPanelScheduleType = GetPanelScheduleType(panel);
            var panelConfiguration = GetPanelConfiguration(panel);

            // Builds a fresh template with 256 slots so that the temporary view has enough rows to
            // hold all of the panel's circuits during rebalancing.
            var panelScheduleTemplate = Create(document, panelPanelScheduleType, panelConfiguration, numberSlots);

            var panelScheduleView = CreatePanelScheduleView(document, panelScheduleTemplate, panel);

            // The template is deleted as soon as the view exists. The view stays in use until
            // rebalancing ends and is then deleted as well.
            document.Delete(panelScheduleTemplate.Id);

            RebalanceLoads(panelScheduleView, numberSlots);

            document.Delete(panelScheduleView.Id);
        }


        /// <summary>
        /// Update Panel When Empty
        /// </summary>
        /// <param name="panel"></param>
        public void UpdatePanelWhenEmpty(FamilyInstance panel)
        {
            
            // Acts only on a panel that has no circuits assigned to it but is itself fed by a
            // circuit. In every other case the method returns without creating a temporary view.
            var panelSystems = panel.GetAssignedElectricalSystems();
            if (panelSystems.Any() == true)
                return;

            var panelSource = panel.GetElectricalSystem();
            if (!panelSource.Any())
                return;

            this.InvokePanelScheduleView(panel, (panelScheduleView) =>
            {
                // Adds and removes a spare at row 3, column 1, of the temporary view and then
                // regenerates. Any failure in that step is swallowed by AddRemoveSpare.
                this.AddRemoveSpare(panelScheduleView, 3);
            });
        }

        /// <summary>
        /// Repeats the temporary template/view setup from RebalanceLoads without the switchboard
        /// check. The finally block deletes the view even when the action throws, and a null action
        /// simply creates and deletes the view.
        /// </summary>
        private void InvokePanelScheduleView(FamilyInstance panel, Action<PanelScheduleView> action)
        {
            var document = panel.Document;
            var numberSlots = NUMBER_SLOTS_MAX;

            var panelPanelScheduleType = GetPanelScheduleType(panel);
            var panelConfiguration = GetPanelConfiguration(panel);

            var panelScheduleTemplate = Create(document, panelPanelScheduleType, panelConfiguration, numberSlots);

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
        /// Generate PanelScheduleView from PanelScheduleTemplate
        /// </summary>
        /// <param name="panelScheduleTemplate"></param>
        public void GenerateInstanceFromTemplate(PanelScheduleTemplate panelScheduleTemplate)
        {
            // Regenerates every view whose template id equals this template's id. Views built from
            // other templates are not touched.
            var document = panelScheduleTemplate.Document;

            var panelScheduleViews = this.SelectPanelScheduleView(document).Where(e => e.GetTemplate() == panelScheduleTemplate.Id);
            foreach (var panelScheduleView in panelScheduleViews)
            {
                panelScheduleView.GenerateInstanceFromTemplate(panelScheduleTemplate.Id);
            }
        }

        /// <summary>
        /// Get Body ParameterIds
        /// </summary>
        /// <param name="panelScheduleTemplate"></param>
        /// <returns></returns>
        public Dictionary<int, ElementId> GetBodyParameterIds(PanelScheduleTemplate panelScheduleTemplate)
        {
            // Maps each body column number, from FirstColumnNumber to LastColumnNumber inclusive,
            // to the parameter id returned by GetCellParamId. For example, columns 0 to 3 give
            // four entries, and a column without a parameter still gets an entry.
            var bodyParameterIds = new Dictionary<int, ElementId>();

            var tableData = panelScheduleTemplate.GetSectionData(SectionType.Body);

            var firstColumn = tableData.FirstColumnNumber;
            var lastColumn = tableData.LastColumnNumber;
            for (int i = firstColumn; i <= lastColumn; i++)
            {
                var parameterId = tableData.GetCellParamId(i);
                bodyParameterIds.Add(i, parameterId);
            }

            return bodyParameterIds;
        }
        /// <summary>
        /// Get Body CalculatedValues
        /// </summary>
        /// <param name="panelScheduleTemplate"></param>
        /// <returns></returns>
        public Dictionary<int, TableCellCalculatedValueData> GetBodyCalculatedValues(PanelScheduleTemplate panelScheduleTemplate)
        {
            // Uses the same column walk as GetBodyParameterIds, but stores each column's
            // calculated-value data instead of its parameter id.
            var bodyCalculatedValues = new Dictionary<int, TableCellCalculatedValueData>();

            var tableData = panelScheduleTemplate.GetSectionData(SectionType.Body);

            var firstColumn = tableData.FirstColumnNumber;
            var lastColumn = tableData.LastColumnNumber;
            for (int i = firstColumn; i <= lastColumn; i++)
            {
                var calculatedValue = tableData.GetCellCalculatedValue(i);
                bodyCalculatedValues.Add(i, calculatedValue);
            }

            return bodyCalculatedValues;
        }

        /// <summary>
        /// Set <see cref="TableCellCalculatedValueData"/> to <paramref name="nCol"/> and <paramref name="paramId"/>
        /// </summary>
        /// <param name="panelScheduleTemplate"></param>
        /// <param name="nCol"></param>
        /// <param name="paramId"></param>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public bool SetBodyParameter(PanelScheduleTemplate panelScheduleTemplate, int nCol, ElementId paramId, ElementId categoryId = null)
        {
            // The loop only serves to check that nCol lies inside the body's column range. An
            // out-of-range nCol returns false without any change, and at most one pass through the
            // loop does any work.
            var document = panelScheduleTemplate.Document;
            var tableData = panelScheduleTemplate.GetSectionData(SectionType.Body);

            var firstColumn = tableData.FirstColumnNumber;
            var lastColumn = tableData.LastColumnNumber;

            for (int i = firstColumn; i <= lastColumn; i++)
            {
                if (i == nCol)
                {
                    try
                    {
                        // A null categoryId keeps the category the column already has, so only the
                        // parameter changes.
                        if (categoryId == null)
                        {
                            categoryId = tableData.GetCellCategoryId(nCol);
                        }
                        // The format options are read before the parameter is replaced and then
                        // written back to each formattable row, so the column keeps its earlier
                        // formatting under the new parameter.
                        var FormatOptions = tableData.GetCellFormatOptions(nCol, document);

                        tableData.SetCellParamIdAndCategoryId(nCol, paramId, categoryId);

                        // Rows run from 0 to LastRowNumber inclusive, not from FirstRowNumber. A
                        // failure on a single row is ignored and does not stop the other rows.
                        for (int j = 0; j <= tableData.LastRowNumber; j++)
                        {
                            try
                            {
                                if (tableData.IsCellFormattable(j, nCol) == false) { continue; }
                                // case LowercaseToggle is do not Lower then Parameter value is 0
                                // When Format Options is set to Do not Lower doesn't mean to do the lower Text
                                // non-zero value to enable the feature, like Capitalize Text
                                tableData.SetCellFormatOptions(j, nCol, FormatOptions);
                            }
                            catch (Exception)
                            {
                                // Not working it exception:
                                // CellFormat set failed, because the Cell has no Param Value or Is Static Value.");
                            }
                        }

                        return true;
                    }
                    catch (Exception)
                    {
                        // No other column can equal nCol, so a failure while reading or setting
                        // the column ends the loop and the method returns false.
                        continue;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Set <see cref="FormatOptions"/> to <paramref name="panelScheduleTemplate"/> and <paramref name="paramId"/>
        /// </summary>
        /// <param name="panelScheduleTemplate"></param>
        /// <param name="paramId"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public bool SetParamFormatOptions(PanelScheduleTemplate panelScheduleTemplate, ElementId paramId, FormatOptions options)
        {
            // Applies the options to every formattable row of the first body column that holds
            // paramId, then returns true. It returns false when no column holds the parameter, and
            // it moves on to the next matching column only if the whole attempt throws.
            var document = panelScheduleTemplate.Document;
            var tableData = panelScheduleTemplate.GetSectionData(SectionType.Body);

            var firstColumn = tableData.FirstColumnNumber;
            var lastColumn = tableData.LastColumnNumber;

            for (int i = firstColumn; i <= lastColumn; i++)
            {
                if (tableData.GetCellParamId(i) != paramId)
                    continue;

                try
                {
                    for (int j = 0; j <= tableData.LastRowNumber; j++)
                    {
                        try
                        {
                            if (tableData.IsCellFormattable(j, i) == false) { continue; }
                            // case LowercaseToggle is do not Lower then Parameter value is 0
                            // When Format Options is set to Do not Lower doesn't mean to do the lower Text
                            // non-zero value to enable the feature, like Capitalize Text
                            tableData.SetCellFormatOptions(j, i, options);
                        }
                        catch (Exception)
                        {
                            // Not working it exception:
                            // CellFormat set failed, because the Cell has no Param Value or Is Static Value.");
                        }
                    }

                    return true;
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return false;
        }

        /// <summary>
        /// Create <see cref="PanelScheduleTemplate"/>
        /// </summary>
        /// <param name="document"></param>
        /// <param name="panelScheduleType"></param>
        /// <param name="panelConfiguration"></param>
        /// <returns></returns>
        public PanelScheduleTemplate Create(Document document, PanelScheduleType panelScheduleType, PanelConfiguration panelConfiguration, int numberSlots = 32)
        {
            // Adding the current tick count gives each call a different template name in practice,
            // even when the same schedule type is requested again and again.
            var name = $"{panelScheduleType} {DateTime.Now.Ticks}";

            // Switchboard templates are always built with one column, whatever configuration the
            // caller passes.
            if (panelScheduleType == PanelScheduleType.Switchboard)
                panelConfiguration = PanelConfiguration.OneColumn;

            var panelScheduleTemplate = PanelScheduleTemplate.Create(document, panelScheduleType, panelConfiguration, name);

            var tableData = panelScheduleTemplate.GetTableData();

            // Resizes the circuit table to numberSlots rows and keeps the template's current phase
            // load type.
            tableData.UpdateCircuitTableForTemplate(tableData.PhaseLoadType, numberSlots, false);

            // Only the body section stays visible. The changed table data takes effect only once
            // it is written back with SetTableData.
            tableData.UpdateIsSectionHidden(SectionType.Body, false);
            tableData.UpdateIsSectionHidden(SectionType.Header, true);
            tableData.UpdateIsSectionHidden(SectionType.Footer, true);
            tableData.UpdateIsSectionHidden(SectionType.None, true);
            tableData.UpdateIsSectionHidden(SectionType.Summary, true);
            panelScheduleTemplate.SetTableData(tableData);

            var headerTable = panelScheduleTemplate.GetSectionData(SectionType.Header);
            var bodyTable = panelScheduleTemplate.GetSectionData(SectionType.Body);
            var footerTable = panelScheduleTemplate.GetSectionData(SectionType.Footer);
            var summaryTable = panelScheduleTemplate.GetSectionData(SectionType.Summary);
            var noneTable = panelScheduleTemplate.GetSectionData(SectionType.None);

            // Only the body section is reset and resized below.
            var table = bodyTable;

            // Clears each body column's overrides and sets every body row to 18 pixels.
            for (int i = table.FirstColumnNumber; i <= table.LastColumnNumber; i++)
            {
                table.ResetCellOverride(i);

                for (int j = table.FirstRowNumber; j <= table.LastRowNumber; j++)
                {
                    table.SetRowHeightInPixels(j, 18);
                }
            }

            return panelScheduleTemplate;
        }

        /// <summary>
        /// Create <see cref="PanelScheduleView"/> from <see cref="PanelScheduleTemplate"/> in <see cref="FamilyInstance"/> panel
        /// </summary>
        /// <param name="document"></param>
        /// <param name="panelScheduleTemplate"></param>
        /// <param name="panel"></param>
        /// <returns></returns>
        public PanelScheduleView CreatePanelScheduleView(Document document, PanelScheduleTemplate panelScheduleTemplate, FamilyInstance panel)
        {
            // Creates a panel schedule view for the panel from the given template. The template
            // must still exist at this point, which is why callers delete it only after this call.
            return PanelScheduleView.CreateInstanceView(document, panelScheduleTemplate.Id, panel.Id);
        }

        /// <summary>
        /// Scans rows 2 to numberSlots+1 of column 1, so 256 slots means rows 2 to 257. Each
        /// circuit found gets zero, one or two phase switches in the view, depending on which phase
        /// names appear in its phase label.
        /// </summary>
        private void SwitchPhasesToA(PanelScheduleView scheduleView, int numberSlots)
        {
            var document = scheduleView.Document;

            var firstColumn = 1;
            var firstRow = 2;

            for (int nRow = firstRow; nRow < (numberSlots + firstRow); nRow++)
            {
                var electricalSystem = scheduleView.GetCircuitByCell(nRow, firstColumn);

                if (electricalSystem is null)
                    continue;

                var settingPhase = document.Settings.ElectricalSetting;

                var phaseAName = settingPhase.CircuitNamePhaseA;
                var phaseBName = settingPhase.CircuitNamePhaseB;
                var phaseCName = settingPhase.CircuitNamePhaseC;

                var phaseLabel = electricalSystem.PhaseLabel;

                // IndexOf returns -1 when a phase name does not occur in the label. For example, a
                // label containing the B and C names but not the A name gives an A index of -1 and
                // B and C indexes of 0 or more.
                var phaseAIndex = phaseLabel.IndexOf(phaseAName);
                var phaseBIndex = phaseLabel.IndexOf(phaseBName);
                var phaseCIndex = phaseLabel.IndexOf(phaseCName);

                // Single-pole circuits: a circuit on B is switched twice and one on C once, while
                // one on A is left alone. B is tested first, so it wins if a label contains both
                // names.
                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (phaseBIndex != -1)
                    {
                        scheduleView.SwitchPhases(nRow, firstColumn);
                        scheduleView.SwitchPhases(nRow, firstColumn);
                        continue;
                    }
                    if (phaseCIndex != -1)
                    {
                        scheduleView.SwitchPhases(nRow, firstColumn);
                        continue;
                    }
                }

                // Two-pole circuits: one lacking A is switched twice, one that has A but lacks B
                // is switched once, and any other two-pole circuit is skipped.
                if (electricalSystem.HotConductorsNumber == 2)
                {
                    if (phaseAIndex == -1)
                    {
                        scheduleView.SwitchPhases(nRow, firstColumn);
                        scheduleView.SwitchPhases(nRow, firstColumn);
                        continue;
                    }

                    if (phaseBIndex == -1)
                    {
                        scheduleView.SwitchPhases(nRow, firstColumn);
                        continue;
                    }

                    continue;
                }

                if (scheduleView.GetCircuitIdByCell(nRow, firstColumn) == ElementId.InvalidElementId)
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Get NumberSwitchPhasesToA when has pure parent, panel to panel
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        private static int GetNumberSwitchPhasesToA(ElectricalSystem electricalSystem)
        {
            // Returns how many three-way rotations bring the circuit onto phase A. It returns 0
            // for a null system and for any combination not listed below.
            if (electricalSystem is null)
                return 0;

            var document = electricalSystem.Document;
            var settingPhase = document.Settings.ElectricalSetting;

            var phaseAName = settingPhase.CircuitNamePhaseA;
            var phaseBName = settingPhase.CircuitNamePhaseB;
            var phaseCName = settingPhase.CircuitNamePhaseC;

            var phaseLabel = electricalSystem.PhaseLabel;

            var phaseAIndex = phaseLabel.IndexOf(phaseAName);
            var phaseBIndex = phaseLabel.IndexOf(phaseBName);
            var phaseCIndex = phaseLabel.IndexOf(phaseCName);

            // The feeding panel's hot wire count selects the rule set: a three-hot panel uses the
            // circuit's own label only, and a two-hot panel also checks the label of the system
            // feeding that panel.
            var baseHot = GetPanelNumberHotWires(electricalSystem);

            // These counts match SwitchPhasesToA: a single pole on B gives 2 and one on C gives 1;
            // a two-pole circuit lacking A gives 2 and one lacking B gives 1.
            if (baseHot == 3)
            {
                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (phaseBIndex != -1) return 2;
                    if (phaseCIndex != -1) return 1;
                }

                if (electricalSystem.HotConductorsNumber == 2)
                {
                    if (phaseAIndex == -1) return 2;
                    if (phaseBIndex == -1) return 1;
                }
            }

            if (baseHot == 2)
            {
                // Without a system feeding the base panel there is no label to compare against, so
                // no rotation is counted.
                var baseElectricalSystem = GetBaseElectricalSystem(electricalSystem.BaseEquipment);
                if (baseElectricalSystem is null)
                    return 0;

                var basePhaseAIndex = baseElectricalSystem.PhaseLabel.IndexOf(phaseAName);

                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (basePhaseAIndex == -1)
                    {
                        if (phaseBIndex != -1) return 2;
                        if (phaseCIndex != -1) return 1;
                    }
                    else
                    {
                        // The three-way rotation repeats every 3 steps, so 2+3 leaves the loads
                        // where 2 would but raises Move by 3. For example, loads (0,5,0) end as
                        // (5,0,0) with Move at 5.
                        if ((phaseBIndex != -1) && (basePhaseAIndex != -1)) return 2 + 3;
                        if (phaseCIndex != -1) return 1;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Get Number SwitchPhases
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        private static int GetNumberSwitchPhases(ElectricalSystem electricalSystem)
        {
            // Counts the extra rotations applied only to locked circuits. The caller must pass a
            // non-null system, because Document is read without a check. Cases not matched fall
            // through to move, which stays 0.
            var move = 0;

            var document = electricalSystem.Document;
            var settingPhase = document.Settings.ElectricalSetting;

            var phaseAName = settingPhase.CircuitNamePhaseA;
            var phaseBName = settingPhase.CircuitNamePhaseB;
            var phaseCName = settingPhase.CircuitNamePhaseC;

            var phaseLabel = electricalSystem.PhaseLabel;

            var hasPhaseA = phaseLabel.IndexOf(phaseAName) != -1;
            var hasPhaseB = phaseLabel.IndexOf(phaseBName) != -1;
            var hasPhaseC = phaseLabel.IndexOf(phaseCName) != -1;

            var baseHot = GetPanelNumberHotWires(electricalSystem);

            // On a three-hot panel: a single pole on B gives 1 and one on C gives 2; a two-pole
            // circuit on B and C gives 1 and one on C and A gives 2.
            if (baseHot == 3)
            {
                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (hasPhaseB) return 1;
                    if (hasPhaseC) return 2;
                }
                if (electricalSystem.HotConductorsNumber == 2)
                {
                    if ((hasPhaseB) && (hasPhaseC)) return 1;
                    if ((hasPhaseC) && (hasPhaseA)) return 2;
                }
            }
            else
            if (baseHot == 2)
            {
                // On a two-hot panel, the phase pair in the feeding system's label chooses which
                // single-pole phase needs one rotation. The branches are tested in order, so an
                // A+B label wins over the later pairs.
                var baseElectricalSystem = GetBaseElectricalSystem(electricalSystem.BaseEquipment);
                if (baseElectricalSystem is null)
                    return 0;

                var phaseLabelBase = baseElectricalSystem.PhaseLabel;

                var hasPhaseAInBase = phaseLabelBase.IndexOf(phaseAName) != -1;
                var hasPhaseBInBase = phaseLabelBase.IndexOf(phaseBName) != -1;
                var hasPhaseCInBase = phaseLabelBase.IndexOf(phaseCName) != -1;

                if (electricalSystem.HotConductorsNumber == 1)
                {
                    if (hasPhaseAInBase && hasPhaseBInBase)
                    {
                        if (hasPhaseB) return 1;
                    }
                    else
                    if (hasPhaseBInBase && hasPhaseCInBase)
                    {
                        if (hasPhaseC) return 1;
                    }
                    else
                    if (hasPhaseCInBase && hasPhaseAInBase)
                    {
                        if (hasPhaseC) return 1;
                    }
                }

            }

            return move;
        }

        /// <summary>
        /// Get <see cref="ElectricalSystem"/> in <see cref="ElectricalEquipment"/>
        /// </summary>
        /// <param name="baseEquipment"></param>
        /// <returns></returns>
        private static ElectricalSystem GetBaseElectricalSystem(FamilyInstance baseEquipment)
        {
            // Returns the first system connected to the equipment whose base equipment is not the
            // equipment itself, which includes systems with no base equipment. It returns null
            // when baseEquipment is null or no system qualifies.
            if (baseEquipment is null)
                return null;
            var electricalSystems = (baseEquipment.MEPModel as ElectricalEquipment).GetElectricalSystems();
            var baseElectricalSystem = electricalSystems.FirstOrDefault(e => e.BaseEquipment?.Id != baseEquipment.Id);
            return baseElectricalSystem;
        }

        /// <summary>
        /// Get PanelNumberHotWires
        /// </summary>
        /// <param name="electricalSystem"></param>
        /// <returns></returns>
        private static int GetPanelNumberHotWires(ElectricalSystem electricalSystem)
        {
            // When the circuit has base equipment, its hot wire count comes from that panel's
            // distribution system rather than from the circuit.
            var panel = electricalSystem.BaseEquipment;
            if (panel is not null)
                return GetNumHotWires(panel.MEPModel as ElectricalEquipment);
            return electricalSystem.HotConductorsNumber;
        }

        /// <summary>
        /// Get Number of NumHotWires on <see cref="ElectricalEquipment"/>
        /// </summary>
        /// <param name="electricalEquipment"></param>
        private static int GetNumHotWires(ElectricalEquipment electricalEquipment)
        {
            // Gives 1 when there is no distribution system and 3 for any non-single phase system.
            // A single-phase system gives NumWires minus 1, so 3 wires give 2. Every branch of the
            // switch returns that same value.
            var distSyst = electricalEquipment.DistributionSystem;
            if (distSyst is null)
                return 1;

            var numberHotHireInPanel = distSyst.NumWires - 1;

            if (distSyst.ElectricalPhase != ElectricalPhase.Single)
                return 3;

            if (distSyst.ElectricalPhase == ElectricalPhase.Single)
            {
                switch (distSyst.ElectricalPhaseConfiguration)
                {
                    case ElectricalPhaseConfiguration.Undefined:
                        break;
                    case ElectricalPhaseConfiguration.Wye:
                        return numberHotHireInPanel;
                    case ElectricalPhaseConfiguration.Delta:
                        return numberHotHireInPanel;
                }
            }

            return numberHotHireInPanel;
        }

        /// <summary>
        /// Maps rows 2 to numberSlots+1 to the circuit in column 1. Empty rows are stored with a
        /// null value, so every row in the range has a key.
        /// </summary>
        private Dictionary<int, ElectricalSystem> GetElectricalSystem(PanelScheduleView scheduleView, int numberSlots)
        {
            var electricalSystems = new Dictionary<int, ElectricalSystem>();

            var firstColumn = 1;
            var firstRow = 2;

            for (int nRow = firstRow; nRow < (numberSlots + firstRow); nRow++)
            {
                var electricalSystem = scheduleView.GetCircuitByCell(nRow, firstColumn);
                electricalSystems.Add(nRow, electricalSystem);
            }
            return electricalSystems;
        }

        private bool IsSlotLocked(PanelScheduleView panelScheduleView, int nRow)
        {
            // Only column 1 is checked, matching the column the scanning helpers read.
            return panelScheduleView.IsSlotLocked(nRow, 1);
        }

        /// <summary>
        /// Switches phases once for the circuit in this row. It skips empty rows, circuits for
        /// which IsWireTypeValid returns true, and circuits with 0 or 3 hot conductors.
        /// </summary>
        private void SwitchPhases(PanelScheduleView panelScheduleView, int nRow)
        {
            var nCol = 1;
            var electricalSystem = panelScheduleView.GetCircuitByCell(nRow, nCol);

            if (electricalSystem is null)
                return;

            if (IsWireTypeValid(electricalSystem))
                return;

            if (electricalSystem.HotConductorsNumber == 0)
                return;

            if (electricalSystem.HotConductorsNumber == 3)
                return;

            panelScheduleView.SwitchPhases(nRow, nCol);
        }

        /// <summary>
        /// Returns true exactly when the circuit has no wire type, and false otherwise.
        /// </summary>
        private bool IsWireTypeValid(ElectricalSystem electrical)
        {
            var wireType = electrical.WireType;
            if (wireType == null)
                return true;
            return false;
        }
        /// <summary>
        /// Each system is updated separately, and exceptions are swallowed, so one failing system
        /// does not stop the rest.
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
        /// Adds a spare in column 1 at the given row, removes it again and regenerates the
        /// document. Any exception from these steps is swallowed, so the caller never sees a
        /// failure.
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
        /// Converts volts to Revit internal units. If the unit conversion throws, it falls back to
        /// multiplying by a fixed factor.
        /// </summary>
        private static double ConvertToInternal_ElectricalPotential(double value)
        {
            try
            {
                return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.Volts);
            }
            catch (Exception)
            {
                return value * 10.7639104167097;
            };
        }

        private bool TryGetPanelLoadBalanced(FamilyInstance panel, out bool loadBalanced)
        {
            // A missing parameter makes AsInteger null, and the lifted comparison then gives
            // false, so the flag is true only for a positive value. The method always returns
            // true.
            loadBalanced = panel.get_Parameter((BuiltInParameter)(-1140003))?.AsInteger() > 0;
            return true;
        }

        /// <summary>
        /// Copies phase loads, voltage and the balanced flag from panelSourceLink onto the first
        /// electrical connector of panel. Nothing is written when panel has no electrical
        /// connector.
        /// </summary>
        internal void UpdatePanelApparentLoads(FamilyInstance panel, FamilyInstance panelSourceLink)
        {
            this.TryGetPanelApparentLoads(panelSourceLink, out var ApparentLoadPhaseA, out var ApparentLoadPhaseB, out var ApparentLoadPhaseC);
            this.TryGetPanelVoltage(panelSourceLink, out double paramVoltage, out int paramVoltageUnang);
            this.TryGetPanelLoadBalanced(panelSourceLink, out bool PanelLoadBalanced);

            var connector = panel
                .GetConnectorSelect(Domain.DomainElectrical)
                .FirstOrDefault();

            if (connector is not null)
            {
                // A balanced source writes one value, the mean of the three phase loads: A=3000,
                // B=3000, C=6000 gives 4000. Otherwise each phase load is written to its own
                // parameter.
                if (PanelLoadBalanced)
                {
                    var paramApparentLoad = connector.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140004));
                    paramApparentLoad?.Set((ApparentLoadPhaseA + ApparentLoadPhaseB + ApparentLoadPhaseC) / 3);
                }
                else
                {
                    var paramApparentLoadPhaseA = connector.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140005));
                    paramApparentLoadPhaseA?.Set((ApparentLoadPhaseA));

                    var paramApparentLoadPhaseB = connector.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140006));
                    paramApparentLoadPhaseB?.Set((ApparentLoadPhaseB));

                    var paramApparentLoadPhaseC = connector.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140007));
                    paramApparentLoadPhaseC?.Set((ApparentLoadPhaseC));
                }

                var paramVoltageParam = connector.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140002));
                // The voltage is written only when the parameter exists and the value is positive.
                // The next value is written whenever its parameter exists, including when it is 0.
                if ((paramVoltageParam is not null) && (paramVoltage > 0))
                    paramVoltageParam.Set(paramVoltage);

                var paramVoltageUnangParam = connector.GetAssociatedParameterInstanceWrite((BuiltInParameter)(-1140001));
                paramVoltageUnangParam?.Set((paramVoltageUnang));
            }
        }

        [Obsolete("This method is not working correctly two phase panel")]
        private void UpdateSparePanel(PanelScheduleView panelScheduleView, int nRow, FamilyInstance panelSourceLink)
        {
            try
            {
                this.TryGetPanelApparentLoads(panelSourceLink, out var ApparentLoadPhaseA, out var ApparentLoadPhaseB, out var ApparentLoadPhaseC);
                var paramUnang = GetNumHotWires((panelScheduleView.Document.GetElement(panelScheduleView.GetPanel()) as FamilyInstance).MEPModel as ElectricalEquipment);

                if (panelScheduleView.IsSpare(nRow, 1))
                {
                    panelScheduleView.RemoveSpare(nRow, 1);
                }

                paramUnang = 3;
                panelScheduleView.AddSpare(nRow, 1);

                var electricalSystem = panelScheduleView.GetCircuitByCell(nRow, 1);
                electricalSystem.get_Parameter((BuiltInParameter)(-1140089))?.Set("Load Name!!!");
                electricalSystem.get_Parameter((BuiltInParameter)(-1140156))?.Set("Created by WireInConduit");
                electricalSystem.get_Parameter((BuiltInParameter)(-1140001))?.Set((paramUnang));
                electricalSystem.get_Parameter((BuiltInParameter)(-1140053))?.Set((ApparentLoadPhaseA));
                electricalSystem.get_Parameter((BuiltInParameter)(-1140054))?.Set((ApparentLoadPhaseB));
                electricalSystem.get_Parameter((BuiltInParameter)(-1140055))?.Set((ApparentLoadPhaseC));
            }
            catch (Exception)
            {
            }
        }

        private ElementId SelectPanelId(Document document)
        {
            // Returns the id of the first electrical equipment instance whose family part type is
            // SwitchBoard, or InvalidElementId when the document has none.
            return new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .FirstOrDefault(e => GetPartType(e) == PartType.SwitchBoard)
                ?.Id ?? ElementId.InvalidElementId;
        }

        public PartType GetPartType(FamilyInstance familyInstance)
        {
            // Reads the family's part type parameter as an integer. A null family gives the value
            // -1 cast to PartType.
            var family = familyInstance.Symbol.Family;
            if (family is not null)
                return (PartType)family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE).AsInteger();
            return (PartType)(-1);
        }

        public PanelConfiguration GetPanelConfiguration(FamilyInstance familyInstance)
        {
            // Reads the configuration from a family parameter and falls back to one column when
            // the symbol has no family.
            var family = familyInstance.Symbol.Family;
            if (family is not null)
                return (PanelConfiguration)family.get_Parameter((BuiltInParameter)(-1140170)).AsInteger();
            return PanelConfiguration.OneColumn;
        }

        public bool CanPanelScheduleTypeRebalanceLoads(FamilyInstance familyInstance)
        {
            // Only switchboards qualify, so RebalanceLoads does nothing for branch, data and
            // unknown panels.
            return GetPanelScheduleType(familyInstance) == PanelScheduleType.Switchboard;
        }

        public PanelScheduleType GetPanelScheduleType(FamilyInstance familyInstance)
        {
            // Maps PanelBoard to Branch, SwitchBoard to Switchboard and OtherPanel to Data. Every
            // other part type gives Unknown.
            switch (this.GetPartType(familyInstance))
            {
                case PartType.PanelBoard:
                    return PanelScheduleType.Branch;
                case PartType.SwitchBoard:
                    return PanelScheduleType.Switchboard;
                case PartType.OtherPanel:
                    return PanelScheduleType.Data;
            }
            return PanelScheduleType.Unknown;
        }

        /// <summary>
        /// Reuses the template with the fixed name if one exists; otherwise it builds a one-column
        /// switchboard template with 32 vertical slots and styled sections. Either way it creates a
        /// view for the first switchboard found, if there is one. It returns null only when the
        /// configuration is invalid.
        /// </summary>
        private PanelScheduleTemplate Create(Document document)
        {
            var name = "Teste";
            var panelScheduleTemplate = this.Select(document, name);

            var panelScheduleType = PanelScheduleType.Switchboard;
            var panelConfiguration = PanelConfiguration.OneColumn;

            var panelScheduleTemplateSwitchboard = this.Select(document).FirstOrDefault(e => e.IsDefault && e.IsSwitchboardSchedule);

            if (panelScheduleTemplate == null)
            {
                if (PanelScheduleTemplate.IsValidPanelConfiguration(panelScheduleType, panelConfiguration) == false)
                {
                    return null;
                }

                panelScheduleTemplate = PanelScheduleTemplate.Create(document, panelScheduleType, panelConfiguration, name);
                var tableData = panelScheduleTemplate.GetTableData();

                var headerTable = panelScheduleTemplate.GetSectionData(SectionType.Header);
                var bodyTable = panelScheduleTemplate.GetSectionData(SectionType.Body);
                var footerTable = panelScheduleTemplate.GetSectionData(SectionType.Footer);
                var summaryTable = panelScheduleTemplate.GetSectionData(SectionType.Summary);
                var noneTable = panelScheduleTemplate.GetSectionData(SectionType.None);

                this.Show(headerTable);
                tableData.UpdateIsSectionHidden(SectionType.Summary, true);


                // The summary is hidden and the circuit table resized in the same table data,
                // which is then written back once.
                tableData.UpdateCircuitTableForTemplate(PanelSchedulePhaseLoadType.Vertical, 32, false);
                panelScheduleTemplate.SetTableData(tableData);

                // The body section is read again after SetTableData so that the styling works on
                // the resized table rather than the earlier copy.
                bodyTable = panelScheduleTemplate.GetSectionData(SectionType.Body);

                SetTableCellStyle(document, bodyTable);

                SetTableCellStyle(document, panelScheduleTemplate.GetSectionData(SectionType.Footer));
                SetTableCellStyle(document, panelScheduleTemplate.GetSectionData(SectionType.Header));
            }

            Console.WriteLine(panelScheduleTemplate.Name);

            var panelId = this.SelectPanelId(document);
            if (panelId != ElementId.InvalidElementId)
                PanelScheduleView.CreateInstanceView(document, panelScheduleTemplate.Id, panelId);

            return panelScheduleTemplate;
        }

        /// <summary>
        /// Removing a column shifts the ones after it to lower indexes, so a single pass can skip
        /// columns. Repeating the pass rows+columns+20 times removes every column that
        /// CanRemoveColumn allows.
        /// </summary>
        private void Clear(TableSectionData table)
        {
            for (int r = 0; r < table.NumberOfRows + table.NumberOfColumns + 20; r++)
            {
                for (int i = table.FirstColumnNumber; i <= table.LastColumnNumber; i++)
                {
                    if (table.CanRemoveColumn(i))
                    {
                        table.RemoveColumn(i);
                    }
                }
            }
        }


        /// <summary>
        /// Gives every column the average of the original column widths; for example, widths 1, 2
        /// and 3 total 6, so each becomes 2. It then sets each cell to an 18-pixel row, fixed
        /// borders, 9-point black text on white, centred, and unmerged. It also writes each cell's
        /// row, column, type and text size into it as text.
        /// </summary>
        private void SetTableCellStyle(Document document, TableSectionData table)
        {
            var lineStyle = new ElementId((BuiltInCategory)(-2000042));

            // The total is taken before any width changes, so the average is based on the original
            // widths.
            var totalWidth = 0d;
            for (int i = table.FirstColumnNumber; i <= table.LastColumnNumber; i++)
            {
                totalWidth += table.GetColumnWidth(i);
            }

            for (int i = table.FirstColumnNumber; i <= table.LastColumnNumber; i++)
            {
                for (int j = table.FirstRowNumber; j <= table.LastRowNumber; j++)
                {
                    try
                    {
                        var v1 = table.GetColumnWidthInPixels(i);
                        var columns = table.NumberOfColumns ;
                        table.SetColumnWidth(i, totalWidth / columns);


                        var v2 = table.GetRowHeightInPixels(j);
                        table.SetRowHeightInPixels(j, 18);

                        var style = table.GetTableCellStyle(j, i);
                        var cellType = table.GetCellType(j, i);

                        style.BorderBottomLineStyle = lineStyle;
                        style.BorderLeftLineStyle = lineStyle;
                        style.BorderRightLineStyle = lineStyle;
                        style.BorderTopLineStyle = lineStyle;

                        style.TextSize = 9;

                        var color = new Color(0, 0, 0);
                        style.TextColor = color;

                        var nomeColor = new Color(255, 255, 255);
                        style.BackgroundColor = nomeColor;

                        style.FontHorizontalAlignment = HorizontalAlignmentStyle.Center;
                        style.FontVerticalAlignment = VerticalAlignmentStyle.Middle;

                        var mergedCell = table.GetMergedCell(j, i);
                        // An empty TableMergedCell replaces whatever merge covered this cell, so
                        // each cell ends up standing alone.
                        table.SetMergedCell(j, i, new TableMergedCell() { });

                        table.SetCellStyle(j, i, style);

                        table.SetCellText(j, i, $"({j},{i}) {cellType} {style.TextSize}");
                    }
                    catch
                    {
                    }
                }
            }
            // RefreshData runs once at the end, after every cell has been changed.
            table.RefreshData();
        }


        /// <summary>
        /// Inserts a row and a column at the start when the section allows it. It then sets the
        /// first row to 16 pixels and applies a border style through the SetCellStyle overload that
        /// takes no cell position.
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

            var style = table.GetTableCellStyle(table.FirstRowNumber, table.FirstColumnNumber);

            style.BorderBottomLineStyle = this.GetGraphicsStyle(document);
            style.BorderLeftLineStyle = this.GetGraphicsStyle(document);
            style.BorderRightLineStyle = this.GetGraphicsStyle(document);
            style.BorderTopLineStyle = this.GetGraphicsStyle(document);
            table.SetCellStyle(style);



            table.RefreshData();
        }

        /// <summary>
        /// Returns the same fixed category-based id that SetTableCellStyle uses for its borders.
        /// The document argument does not affect the result.
        /// </summary>
        private ElementId GetGraphicsStyle(Document document)
        {
            return new ElementId((BuiltInCategory)(-2000042));
        }

        /// <summary>
        /// Writes the section's row and column ranges, and whether each row and column can be
        /// removed, to the console.
        /// </summary>
        private void Show(TableSectionData table)
        {
            Console.WriteLine($"Column {table.FirstColumnNumber} {table.LastColumnNumber} {table.NumberOfColumns}");
            Console.WriteLine($"Row {table.FirstRowNumber} {table.LastRowNumber} {table.NumberOfRows}");

            for (int i = table.FirstColumnNumber; i <= table.LastColumnNumber; i++)
            {
                Console.WriteLine($"Remove Column {i} {table.CanRemoveColumn(i)}");
            }

            for (int i = table.FirstRowNumber; i <= table.LastRowNumber; i++)
            {
                Console.WriteLine($"Remove Row {i} {table.CanRemoveRow(i)}");
            }
        }

        /// <summary>
        /// Returns the first row from 1 to 9 that either already holds a circuit in column 1 or
        /// accepts a spare. A probing spare is removed again at once. It returns 0 when no row in
        /// that range qualifies.
        /// </summary>
        private int Get(PanelScheduleView panelScheduleView)
        {
            for (int i = 1; i < 10; i++)
            {
                if (panelScheduleView.GetCircuitIdByCell(i, 1) != ElementId.InvalidElementId)
                    return i;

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
            return 0;
        }
    }
}
