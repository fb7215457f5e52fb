/*
 * Builds a drafting view of generic-annotation instances, each holding one accumulated wire length
 * per type, size, panel and circuit, and then creates note-block schedules that read those
 * instances. There are two entry paths. One reads multi-category tags on host elements and decodes
 * each tag type name through WireJsonConfig. The other walks a SuperWires collection and derives
 * the phase letter, color and conductor count per wire. Both paths load or reuse the annotation
 * family, apply global parameters, clear the view, merge lengths in GroupWireLength and place one
 * instance per merged entry, each below the previous one along Y. The steps run in separate
 * transactions inside a TransactionGroup that is assimilated into a single undo step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit;
using zalrator.WireInConduit.Revit.Core.GlobalSetting;
using zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// Wire Length
    /// </summary>
    internal class WireInLength
    {
        /// <summary>
        /// Every method reads the active document from this field at call time instead of keeping a
        /// Document reference.
        /// </summary>
        private UIApplication uiapp;
        /// <summary>
        /// Starts at 0 and is decremented after each placement, so instances land at Y = 0, -1.25,
        /// -2.5 and so on. It is never reset, so a second run on the same object continues below
        /// where the previous run stopped.
        /// </summary>
        private int pointInstanceWireLength;

        public WireInLength(UIApplication _uiapp)
        {
            uiapp = _uiapp;
        }

        /// <summary>
        /// Command Family Name FIO
        /// </summary>
        public void CommandNewComFio()
        {
            // Both command entry points stop silently on family documents and whenever
            // Api.CheckIsNotFull is true.
            Document document = uiapp.ActiveUIDocument.Document;
            if (document.IsFamilyDocument) return;
            if (Api.CheckIsNotFull) return;

            WireLengthComFio(document);
        }

        /// <summary>
        /// Wire Length com Fio
        /// </summary>
        /// <param name="doc"></param>
        private void WireLengthComFio(Document doc)
        {
            // NameLength names the generic-annotation family that is placed and scheduled;
            // NameElement names the tag family whose types are read.
            var NameLength = WireInUtil.WireLength;
            var NameElement = WireInUtil.WireInConduit;

            // The group gathers the transactions below; Assimilate at the end merges them into one
            // undo entry, and RollBack on the missing-family path discards anything
            // GetOrLoadWireLengthFamily already committed.
            TransactionGroup transaction = new TransactionGroup(doc);
            transaction.Start("ViewWireLength");

            var filepath = Api.FileService.GetFilePath(NameLength + ".rfa");
            // A null result means the family had no usable types in the document and could not be
            // loaded from the resolved .rfa path.
            if (GetOrLoadWireLengthFamily(NameLength, filepath) == null)
            {
                Log.Show($"Family {NameLength} Not Found!", "https://vendor.example", false);
                transaction.RollBack();
                return;
            }

            GlobalSettingConfig.WireGlobalParameter(doc);

            // Creating or renaming the view changes the document, so it needs its own committed
            // transaction before instances can be placed in it.
            Transaction newTransactionView = new Transaction(doc);
            newTransactionView.Start("Create ViewDrafting");
            var viewDrafting = GetOrCreateViewDrafting(NameLength);
            newTransactionView.Commit();

            Transaction deleteTransaction = new Transaction(doc);
            deleteTransaction.Start("Delete All on View");
            // The deletion matches by category and family name across the whole document, so
            // earlier instances are removed wherever they were placed.
            this.WireLengthViewDeleteElements(viewDrafting);
            deleteTransaction.Commit();

            Transaction newTransactionComponents = new Transaction(doc);
            newTransactionComponents.Start("New ViewDrafting");

            // Returns host element ids mapped to the tags of the named tag family that annotate
            // each host.
            var wires = doc.GetIndependentTagDictionaryHostRunId(BuiltInCategory.OST_MultiCategoryTags, new List<string> { NameElement });

            var groupWireLength = new GroupWireLength();
            // The multiplier is stored once so that AddWireGroup scales every added length,
            // including lengths already multiplied by conductor counts.
            var multiply = GlobalSettingConfig.WireLength.Multiply(doc);
            groupWireLength.SetConfig(multiply);

            foreach (var pair in wires)
            {
                var id = pair.Key;
                var element = doc.GetElement(id);
                // Keeps one tag per distinct tag type name, so a host tagged twice with the same
                // type is counted once; different tag types on one host each add the host length.
                var tags = pair.Value.GroupBy(x => x.Name).Select(g => g.First()).ToList();
                foreach (var tag in tags)
                {
                    var tagName = tag.Name;
                    // The host's length is read from the element for each kept tag, and
                    // AddWireByTagName multiplies it by the counts encoded in the tag type name.
                    var length = element.GetElementParameterLength();
                    groupWireLength.AddWireByTagName(tagName, length);
                }
            }

            foreach (var wireLength in groupWireLength.GetWires())
            {
                // This overload names the annotation type "size type" and has a starts-with
                // fallback when no exact type exists.
                this.NewWireLengthInstance(viewDrafting,
                    wireLength.Type, wireLength.Size,
                    wireLength.Panel, wireLength.Circuit,
                    wireLength.Length, wireLength.Run);
            }

            newTransactionComponents.Commit();

            transaction.Assimilate();
        }

        public void WireLengthComFioSuperWires(SuperWires superWires)
        {
            Document document = uiapp.ActiveUIDocument.Document;
            // Holds the last schedule created; it is opened only after the transaction group has
            // closed.
            View result = null;

            var NameLength = WireInUtil.WireLength;
            var NameElement = WireInUtil.WireInConduit;

            // These checks return before any transaction starts, so a null, empty or all-null-type
            // collection leaves the document untouched.
            if (superWires == null)
                return;

            if (!superWires.SuperWireCollection.Any())
                return;

            // This filtered list is used only for the emptiness check and the progress total; the
            // grouping loop below walks superWires.SuperWireCollection itself.
            var wires = superWires.SuperWireCollection.Where(w => !w.IsTypeNull()).ToList();

            if (!wires.Any())
                return;

            using (TransactionGroup transaction = new TransactionGroup(document))
            {
                transaction.Start("ViewWireLength");

                var filepath = Api.FileService.GetFilePath(NameLength + ".rfa");
                if (GetOrLoadWireLengthFamily(NameLength, filepath) == null)
                {
                    Log.Show($"Family {NameLength} Not Found!", "https://vendor.example", false);
                    transaction.RollBack();
                    return;
                }

                GlobalSettingConfig.WireGlobalParameter(document);

                // Creates the drafting view and clears its generic annotations in a separate
                // committed transaction.
                var viewDrafting = GetViewDraftingClear(document, NameLength);

                using (var progress = new Extensions.UpdaterDisposable("Length", wires.Count))
                {
                    using (Transaction newTransactionComponents = new Transaction(document))
                    {
                        newTransactionComponents.Start("New ViewDrafting");

                        var wireInLength = new GroupWireLength();
                        var multiply = GlobalSettingConfig.WireLength.Multiply(document);
                        wireInLength.SetConfig(multiply);

                        // Wires are grouped by circuit id, and wires with no circuit share
                        // InvalidElementId; the group size is the divisor for [JOIN] lengths
                        // below.
                        foreach (var pair in superWires.SuperWireCollection.GroupBy(w => w.Circuit?.Id ?? ElementId.InvalidElementId).ToDictionary(f => f.Key, f => f.ToList()))
                        {
                            var id = pair.Key;
                            foreach (var superWire in pair.Value)
                            {
                                var electricalSystem = superWire.ElectricalSystem;
                                var tagName = superWire.TagName();
                                var sizeName = superWire.SizeNameString();
                                var panelName = superWire.GetPanelName();
                                var circuitName = superWire.GetName(true);
                                var length = superWire.Length();

                                var wireTypeName = superWire.WireTypeName();
                                var wireTypeDescription = superWire.WireTypeDescription();
                                var wireTypeManufacturer = superWire.WireTypeManufacturer();
                                var wireTypeCost = superWire.WireTypeCost();

                                var phase = superWire.Phase;

                                // A blank size skips the wire before aggregation and also before
                                // progress.Update, so the progress bar does not advance for it.
                                if (string.IsNullOrWhiteSpace(sizeName)) continue;

                                // A [JOIN] wire type that is not a return wire is counted as a
                                // phase A conductor, with its length shared evenly across the
                                // circuit group. For example, 30 in a group of 3 wires adds 10.
                                if (superWire.WireTypeComments().Contains("[JOIN]") && !superWire.IsTypeReturn())
                                {
                                    tagName = "F";
                                    phase = 0;
                                    length /= pair.Value.Count;
                                }

                                // Conductor multiplier that is passed on as the run count; it
                                // stays 1 for non-electrical wires.
                                var multiplyFixtureUnits = 1;
                                if (superWire.IsTypeElectrical())
                                {
                                    // 2x#14 - 2x#14+#14G
                                    if (sizeName.Contains("x"))
                                    {
                                        // "2x#14" splits into ["2", "#14"], giving 2 conductors,
                                        // size "#14" and a doubled length. For "2x#14+#14G" the
                                        // size becomes "#14+#14G". A non-numeric prefix keeps the
                                        // multiplier at 1 but still replaces the size with the
                                        // last segment.
                                        var aba = sizeName.Split('x');
                                        if (int.TryParse(aba[0], out var numberWires))
                                        {
                                            multiplyFixtureUnits *= numberWires;
                                        }
                                        sizeName = aba[aba.Length - 1];
                                    }
                                    length *= multiplyFixtureUnits;
                                }

                                var electricalSystemService = new ElectricalSystemService();
                                var isFeeder = electricalSystemService.IsFeeder(electricalSystem);
                                var isBranch = electricalSystemService.IsBranch(electricalSystem);

                                // Any system that is not a feeder is labeled "Branch", even when
                                // IsBranch is false.
                                var runLine = isFeeder ? "Feeder" : "Branch";

                                // "-" is the default color text; it stays when no color rule below
                                // matches, and the data schedule filter later excludes rows whose
                                // Wire Color is exactly "-".
                                var comments = $"-";
                                if (tagName == "F")
                                {
                                    // Reduces a non-negative phase modulo 3; phase 4 becomes 1 and
                                    // maps to "B". A negative phase matches no letter and tagName
                                    // stays "F".
                                    while (phase >= 3)
                                        phase -= 3;

                                    if (phase == 0) tagName = "A"; // A
                                    if (phase == 1) tagName = "B"; // B
                                    if (phase == 2) tagName = "C"; // C

                                    // When the feeder or branch color setting is on, the wire's
                                    // own PhaseLabel replaces the letter. A color is then found
                                    // only if that label is A, B or C; otherwise comments stays
                                    // "-".
                                    if (isFeeder && new WireColorFeeder().Get(document))
                                    {
                                        tagName = superWire.PhaseLabel;
                                    }
                                    if (isBranch && new WireColorBranch().Get(document))
                                    {
                                        tagName = superWire.PhaseLabel;
                                    }

                                    if (tagName == "A") comments = GlobalSettingConfig.WireColor.Fa(document);
                                    else if (tagName == "B") comments = GlobalSettingConfig.WireColor.Fb(document);
                                    else if (tagName == "C") comments = GlobalSettingConfig.WireColor.Fc(document);
                                }
                                else if (tagName == "T") comments = GlobalSettingConfig.WireColor.T(document);
                                else if (tagName == "N") comments = GlobalSettingConfig.WireColor.N(document);
                                else if (superWire.IsTypeReturn())
                                {
                                    comments = GlobalSettingConfig.WireColor.R(document);
                                    tagName = "R";
                                }

                                // By position, comments fills wireColor, runLine ("Feeder" or
                                // "Branch") fills the Comments field, and multiplyFixtureUnits
                                // fills run.
                                wireInLength.AddWireGroupDetail(tagName, sizeName,
                                    panelName, circuitName,
                                    length,
                                    wireTypeName, wireTypeDescription, wireTypeManufacturer, wireTypeCost, comments,
                                    runLine,
                                    multiplyFixtureUnits);

                                progress.Update();
                            }
                        }

                        // Only entries with a positive length remain after merging and scaling.
                        var wireLengths = wireInLength.GetWires();

                        using (var progress2 = new Extensions.UpdaterDisposable("Length", wireLengths.Count + 1, true))
                        {
                            foreach (var wireLength in wireLengths)
                            {
                                progress2.Update();

                                this.NewWireLengthInstance(viewDrafting, wireLength);
                            }
                        }

                        newTransactionComponents.Commit();
                    }
                }

                // A communication system produces the DataInConduit-named schedule, and a power
                // system produces the WireInConduit-named one. When both exist, result ends as the
                // power schedule, and that is the view opened.
                if (ContainCommunicationSystem(document))
                {
                    result = this.ViewScheduleCreateNoteBlock(document, "", true);
                }
                if (ContainPowerSystem(document))
                {
                    result = this.ViewScheduleCreateNoteBlock(document, "", false);
                }

                transaction.Assimilate();
            }

            if (result is not null)
                UtilView.OpenView(uiapp.ActiveUIDocument, result);
        }

        /// <summary>
        /// True when any non-type ElectricalSystem in the document has one of the communication
        /// system types listed in IsSystemCommunication.
        /// </summary>
        private bool ContainCommunicationSystem(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(ElectricalSystem))
                .Cast<ElectricalSystem>()
                .Where(e => IsSystemCommunication(e.SystemType))
                .Any();
        }

        /// <summary>
        /// True when any non-type ElectricalSystem has one of the three power system types.
        /// </summary>
        private bool ContainPowerSystem(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(ElectricalSystem))
                .Cast<ElectricalSystem>()
                .Where(e => IsSystemPower(e.SystemType))
                .Any();
        }

        private bool IsSystemPower(ElectricalSystemType systemType)
        {
            var powerSystem = new[]
            {
                ElectricalSystemType.PowerCircuit, ElectricalSystemType.PowerBalanced, ElectricalSystemType.PowerUnBalanced
            };
            return powerSystem.Contains(systemType);
        }

        private bool IsSystemCommunication(ElectricalSystemType systemType)
        {
            var communicationSystem = new[]
            {
                ElectricalSystemType.Data, ElectricalSystemType.Telephone, ElectricalSystemType.Security, ElectricalSystemType.FireAlarm, ElectricalSystemType.NurseCall, ElectricalSystemType.Controls, ElectricalSystemType.Communication
            };
            return communicationSystem.Contains(systemType);
        }

        /// <summary>
        /// Clearing the template lets the view's own category visibility apply. Generic annotations
        /// are unhidden, deleted through the DeleteAll extension and then hidden again, so the
        /// returned view ends with that category hidden.
        /// </summary>
        private View GetViewDraftingClear(Document doc, string nameLength)
        {
            Transaction newTransactionView = new Transaction(doc);
            newTransactionView.Start("Create ViewDrafting");
            var viewDrafting = UtilView.CreateViewDraftingElectrical(doc, nameLength);
            viewDrafting.ViewTemplateId = ElementId.InvalidElementId;
            viewDrafting.SetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericAnnotation), false);
            viewDrafting.DeleteAll(BuiltInCategory.OST_GenericAnnotation);
            viewDrafting.SetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericAnnotation), true);
            newTransactionView.Commit();
            return viewDrafting;
        }

        /// <summary>
        /// Finds or creates a non-itemized note-block schedule over the wire-length annotation
        /// family. It is named "{prefix} {wire category name}", with the panel appended when one is
        /// given, and it is filtered to that panel when one is given. It returns null when neither
        /// the schedule nor the family exists.
        /// </summary>
        public View ViewScheduleCreateNoteBlock(Document doc, string panel = "", bool powerOrData = false)
        {
            var NameLength = WireInUtil.WireLength;
            var noteBlockFamily = UtilFamily.GetFamily(doc, BuiltInCategory.OST_GenericAnnotation, NameLength);

            var unitType = UtilFamily.GetCategoryName(doc, BuiltInCategory.OST_Wire);

            var NameElement = WireInUtil.WireInConduit;
            // powerOrData true selects the DataInConduit prefix, and the data branch at the end of
            // this method; false keeps WireInConduit.
            if (powerOrData) NameElement = WireInUtil.DataInConduit;

            var tableName = $"{NameElement} {unitType}";
            // For example, prefix "P" with category name "Wires" and panel "L1" gives "P Wires
            // L1"; trimming happens only on this branch.
            if (panel != "")
            {
                tableName += $" {panel}";
                tableName = tableName.Trim();
            }

            var viewSchedule = new FilteredElementCollector(doc)
            .OfClass(typeof(ViewSchedule))
            .Cast<ViewSchedule>()
            .Where(e => e.Name.Equals(tableName))
            .FirstOrDefault();

            // An existing schedule is returned unchanged, so the field setup below applies only
            // when the schedule is first created.
            if (viewSchedule != null) return viewSchedule;

            double widthUnitType = 100;

            if (noteBlockFamily != null)
            {
                // The schedule is created in its own transaction, which commits inside whatever
                // transaction group the caller has open.
                Transaction newTransactionView = new Transaction(doc);
                newTransactionView.Start("Create schedule");

                var scheduleId = noteBlockFamily.Id;
                viewSchedule = ViewSchedule.CreateNoteBlock(doc, scheduleId);

                viewSchedule.SetViewParameters("zalrator", "zalrator");
                viewSchedule.Name = tableName;
                viewSchedule.SetTitle(unitType);

                var textTypeId = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
                // The document's default text type is applied to body and header only if the
                // schedule accepts it.
                if (viewSchedule.IsValidTextTypeId(textTypeId))
                {
                    viewSchedule.BodyTextTypeId = textTypeId;
                    viewSchedule.HeaderTextTypeId = textTypeId;
                }

                ScheduleDefinition tableDef = viewSchedule.Definition;

                // The count field and the element type field are hidden later; the type field is
                // the key for sorting and grouping.
                ScheduleField countField = tableDef.AddFieldName(ScheduleFieldType.Count, "");
                ScheduleField countFieldName = tableDef.AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ELEM_TYPE_PARAM), "");

                // The first type of the family supplies the type parameters, and each of its
                // ordered parameters becomes a field; the block below renames and hides them by
                // their family parameter names.
                var familyType = doc.GetElement(noteBlockFamily.GetFamilySymbolIds().FirstOrDefault());
                foreach (Parameter parameter in familyType.GetOrderedParameters())
                {
                    tableDef.AddFieldName(ScheduleFieldType.ElementType, parameter.Id, "");
                }

                var fieldWireType = tableDef.GetFieldByName("Wire Type");
                if (fieldWireType == null)
                { }
                else
                {
                    fieldWireType.SetColumnWidth(widthUnitType)
                        .SetName(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_TYPE_PARAM);
                }

                var fieldWireSize = tableDef.GetFieldByName("Wire Size");
                if (fieldWireSize == null)
                { }
                else
                {
                    fieldWireSize.SetName(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_SIZE_PARAM);
                }

                var fieldWireColor = tableDef.GetFieldByName("Wire Color");
                if (fieldWireColor == null)
                { }
                else
                {
                    fieldWireColor.SetName(BuiltInCategory.OST_Wire);
                }

                var fieldWireTypeComments = tableDef.GetFieldByName("Type Comments");
                if (fieldWireTypeComments == null)
                { }
                else
                {
                    // Type Comments, Manufacturer and Cost stay in the definition as hidden
                    // fields, so they exist in the schedule without showing as columns.
                    fieldWireTypeComments
                    .SetHidden()
                    .SetName(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS);
                }

                var fieldManufacturer = tableDef.GetFieldByName("Manufacturer");
                if (fieldManufacturer == null)
                { }
                else
                {
                    fieldManufacturer
                    .SetHidden()
                    .SetName(BuiltInParameter.ALL_MODEL_MANUFACTURER);
                }

                var fieldCost = tableDef.GetFieldByName("Cost");
                if (fieldCost == null)
                { }
                else
                {
                    fieldCost
                    .SetHidden()
                    .SetName(BuiltInParameter.ALL_MODEL_COST);
                }

                // Instance parameters can be added only from an existing instance. If none exists,
                // one is placed in a temporary drafting view with a GUID name, and deleting that
                // view removes the view-specific instance with it.
                var elementWireLength = doc.GetInstance(BuiltInCategory.OST_GenericAnnotation, NameLength);
                View temporaryView = null;
                if (elementWireLength == null)
                {
                    temporaryView = doc.CreateViewDraftingElectrical($"{NameLength}-{Guid.NewGuid()}");
                    elementWireLength = doc.Create.NewFamilyInstance(XYZ.Zero, familyType as FamilySymbol, temporaryView);
                }
                foreach (Parameter parameter in elementWireLength.GetOrderedParameters())
                {
                    tableDef.AddFieldName(ScheduleFieldType.Instance, parameter.Id, "");
                }
                if (temporaryView != null)
                {
                    doc.Delete(temporaryView.Id);
                }

                var fieldCircuit = tableDef.GetFieldByName("Circuit");
                if (fieldCircuit == null)
                { }
                else
                {
                    // Circuit and Panel both receive field order 2 through the extension, with
                    // Panel set last.
                    fieldCircuit.SetFieldOrder(2)
                        .SetName(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER);
                }

                var fieldPanel = tableDef.GetFieldByName("Panel");
                if (fieldPanel == null)
                { }
                else
                {
                    fieldPanel.SetFieldOrder(2)
                        .SetName(BuiltInParameter.RBS_ELEC_CIRCUIT_PANEL_PARAM);
                }

                var fieldLength = tableDef.GetFieldByName("Length");
                if (fieldLength == null)
                { }
                else
                {
                    // The length column is labeled with the circuit length parameter name and
                    // formatted in meters by the SetLengthMeter extension.
                    fieldLength.SetName(BuiltInParameter.RBS_ELEC_CIRCUIT_LENGTH_PARAM)
                    .SetLengthMeter();
                }

                var fieldRun = tableDef.GetFieldByName("Run");
                if (fieldRun == null)
                { }
                else
                {
                    fieldRun.SetHidden()
                        .SetName(BuiltInParameter.RBS_ELEC_NUMBER_OF_ELEMENTS_PARAM);
                }

                var fieldComments = tableDef.GetFieldByName("Comments");
                if (fieldComments == null)
                { }
                else
                {
                    fieldComments
                        .SetHidden()
                        .SetName(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                }

                if (countField != null)
                    countField.SetHidden();

                if (countFieldName != null)
                    countFieldName.SetHidden();

                // With itemizing off, instances that share the same sort and group values collapse
                // into one row.
                tableDef.IsItemized = false;

                if (panel != "")
                {
                    // The per-panel table sorts by Panel, then Circuit, then type, and keeps only
                    // rows whose Panel equals the given name.
                    var sortByPanelName = new ScheduleSortGroupField(tableDef.GetFieldByName("Panel").FieldId);
                    sortByPanelName.SortOrder = ScheduleSortOrder.Ascending;
                    tableDef.AddSortGroupField(sortByPanelName);

                    var sortByCircuitName = new ScheduleSortGroupField(tableDef.GetFieldByName("Circuit").FieldId);
                    sortByCircuitName.SortOrder = ScheduleSortOrder.Ascending;
                    tableDef.AddSortGroupField(sortByCircuitName);

                    var sortByType = new ScheduleSortGroupField(countFieldName.FieldId);
                    sortByType.SortOrder = ScheduleSortOrder.Ascending;
                    tableDef.AddSortGroupField(sortByType);

                    tableDef.AddFilter(
                        new ScheduleFilter(
                            tableDef.GetFieldByName("Panel").FieldId,
                            ScheduleFilterType.Equal,
                            panel
                            )
                        );

                    ScheduleSortGroupField sortTypeGroup = new ScheduleSortGroupField();
                    sortTypeGroup.FieldId = countFieldName.FieldId;
                    tableDef.AddSortGroupField(sortTypeGroup);
                }
                else
                {
                    // The general table sorts only by type and hides Circuit and Panel, so rows of
                    // one type merge across circuits and panels.
                    var sortByType = new ScheduleSortGroupField(countFieldName.FieldId);
                    sortByType.SortOrder = ScheduleSortOrder.Ascending;
                    tableDef.AddSortGroupField(sortByType);

                    var fieldCircuitN = tableDef.GetFieldByName("Circuit");
                    if (fieldCircuitN == null)
                    { }
                    else
                    {
                        fieldCircuitN.SetHidden();
                    }

                    var fieldPanelN = tableDef.GetFieldByName("Panel");
                    if (fieldPanelN == null)
                    { }
                    else
                    {
                        fieldPanelN.SetHidden();
                    }
                }

                // The power table keeps rows whose Wire Color compares at or above "-", including
                // the default "-". The data table keeps only values above "-" and hides the size
                // and color columns.
                if (powerOrData is false)
                {
                    tableDef.AddFilter(
                        new ScheduleFilter(
                            tableDef.GetFieldByName("Wire Color").FieldId,
                            ScheduleFilterType.GreaterThanOrEqual,
                            "-")
                        );
                }
                else
                {
                    tableDef.AddFilter(
                        new ScheduleFilter(
                            tableDef.GetFieldByName("Wire Color").FieldId,
                            ScheduleFilterType.GreaterThan,
                            "-")
                        );

                    var fieldWireSizeWT = tableDef.GetFieldByName("Wire Size");
                    if (fieldWireSizeWT == null)
                    { }
                    else
                    {
                        fieldWireSizeWT.SetHidden();
                    }

                    var fieldWireColorWT = tableDef.GetFieldByName("Wire Color");
                    if (fieldWireColorWT == null)
                    { }
                    else
                    {
                        fieldWireColorWT.SetHidden();
                    }
                }

                newTransactionView.Commit();
            }
            // Null when the note-block family was not found and no schedule of this name existed.
            return viewSchedule;
        }

        /// <summary>
        /// Wire Length Table Create All
        /// </summary>
        public void CommandTableCreateAll()
        {
            Document document = uiapp.ActiveUIDocument.Document;
            if (document.IsFamilyDocument) return;
            if (Api.CheckIsNotFull) return;

            TableCreateAll(document);
        }

        /// <summary>
        /// Table Create All
        /// </summary>
        /// <param name="doc"></param>
        private void TableCreateAll(Document doc)
        {
            // Rebuilds the drafting view first; its own group is assimilated before this group
            // starts.
            WireLengthComFio(doc);

            TransactionGroup transaction = new TransactionGroup(doc);
            transaction.Start("ViewWireLength");

            var NameLength = WireInUtil.WireLength;
            var NameElement = WireInUtil.WireInConduit;

            var paramGroups = new List<string>();

            foreach (var wires in UtilFamily.GetFamilySymbols(doc, BuiltInCategory.OST_MultiCategoryTags, NameElement))
            {
                // Tag types whose name equals the family name are skipped; every other tag type
                // name is decoded and its panel collected.
                if (wires.Name == wires.FamilyName) continue;

                var wireJson = new WireJsonConfig();
                wireJson.SetFamilyName(wires.Name);

                paramGroups.Add(wireJson.Panel);
            }

            // Repeated panels cause no duplicate schedules, because by the second request a
            // schedule with that name exists and is returned as is.
            this.ViewScheduleCreateNoteBlock(doc);
            foreach (var paramGroup in paramGroups)
            {
                this.ViewScheduleCreateNoteBlock(doc, paramGroup);
            }

            transaction.Assimilate();
        }

        /// <summary>
        /// New FIO
        /// </summary>
        private FamilyInstance NewWireLengthInstance(View view, string type, string size, string panel, string circuit, double length, int run = 1)
        {
            Document doc = uiapp.ActiveUIDocument.Document;

            var NameLength = WireInUtil.WireLength;

            var GroupBelow = UtilFamily.GetFamilySymbol(doc, BuiltInCategory.OST_GenericAnnotation, NameLength);

            // Returns null when the annotation family has no type in the document.
            if (GroupBelow == null)
                return null;

            string TAG = type;
            string FIO = $"{size} {type}";
            TAG = TAG.Trim();
            FIO = FIO.Trim();

            FamilySymbol wire = UtilFamily.GetFamilySymbol(doc, BuiltInCategory.OST_GenericAnnotation, NameLength, FIO);

            if (wire == null)
            {
                wire = UtilFamily.GetFamilySymbolStartWith(doc, BuiltInCategory.OST_GenericAnnotation, NameLength, TAG);
                if (wire == null)
                {
                    wire = GroupBelow;
                }
                wire = wire.Duplicate(FIO) as FamilySymbol;
                wire.LookupSetParameter("Wire Size", size);
            }

            XYZ point = XYZ.Zero;
            // Uses the shared counter, so each placement sits 1.25 view units below the previous
            // one.
            point += pointInstanceWireLength * 1.25 * XYZ.BasisY;
            pointInstanceWireLength--;
            FamilyInstance data = doc.Create.NewFamilyInstance(point, wire, view);
            // Parameters are set by their family parameter names through LookupSetParameter.
            data.LookupSetParameter("Length", length);
            data.LookupSetParameter("Circuit", circuit);
            data.LookupSetParameter("Panel", panel);
            data.LookupSetParameter("Run", run);

            return data;
        }

        /// <summary>
        /// Places one annotation instance for a SuperWires entry. The type name is "size type
        /// wireType", trimmed and cleaned; for example "#12 A THHN". With no starts-with fallback,
        /// a missing name is duplicated from the default type. Type parameters are written on every
        /// call, so a type shared by several entries keeps the last values written.
        /// </summary>
        private FamilyInstance NewWireLengthInstance(View view, GroupWireLength.ClassWireLength wireLength)
        {
            var type = wireLength.Type;
            var size = wireLength.Size;
            var panel = wireLength.Panel;
            var circuit = wireLength.Circuit;
            var length = wireLength.Length;
            var run = wireLength.Run;

            var wireType = wireLength.WireType;
            var wireTypeDescription = wireLength.WireTypeDescription;
            var wireTypeManufacturer = wireLength.WireTypeManufacturer;
            var wireTypeCost = wireLength.WireTypeCost;
            var wireColor = wireLength.WireColor;
            var comments = wireLength.Comments;

            Document doc = uiapp.ActiveUIDocument.Document;

            var NameLength = WireInUtil.WireLength;

            var GroupBelow = UtilFamily.GetFamilySymbol(doc, BuiltInCategory.OST_GenericAnnotation, NameLength);

            if (GroupBelow == null)
                return null;

            string FIO = $"{size} {type}";
            if (!string.IsNullOrEmpty(wireType))
            {
                FIO += $" {wireType}";
            }

            FIO = FIO.Trim();
            FIO = UtilString.RemoveNotAllowCharacter(FIO);

            FamilySymbol wire = UtilFamily.GetFamilySymbol(doc, BuiltInCategory.OST_GenericAnnotation, NameLength, FIO);

            if (wire == null)
            {
                wire = GroupBelow;
                wire = wire.Duplicate(FIO) as FamilySymbol;
                wire.LookupSetParameter("Wire Size", size);
            }

            // The wire type description replaces Wire Type only when it is not an empty string.
            if (wireTypeDescription != "")
                wire.LookupSetParameter("Wire Type", wireTypeDescription);
            wire.LookupSetParameter("Wire Color", wireColor);
            wire.LookupSetParameter("Manufacturer", wireTypeManufacturer);
            wire.LookupSetParameter("Cost", wireTypeCost);


            XYZ point = XYZ.Zero;
            point += pointInstanceWireLength * 1.25 * XYZ.BasisY;
            pointInstanceWireLength--;
            FamilyInstance data = doc.Create.NewFamilyInstance(point, wire, view);
            data.LookupSetParameter("Length", length);
            data.LookupSetParameter("Circuit", circuit);
            data.LookupSetParameter("Panel", panel);
            data.LookupSetParameter("Run", run);
            // Comments receives the "Feeder" or "Branch" text from the SuperWires path.
            data.LookupSetParameter("Comments", comments);


            return data;
        }

        /// <summary>
        /// Wire Length View Move Elements
        /// </summary>
        private void WireLengthViewMoveElements(View view)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            var NameLength = WireInUtil.WireLength;

            XYZ point = new XYZ();
            foreach (var element in doc.GetInstances(view, BuiltInCategory.OST_GenericAnnotation, NameLength))
            {
                BoundingBoxXYZ bounding = element.get_BoundingBox(view);
                point += bounding.Min.Y * XYZ.BasisY;
                ElementTransformUtils.MoveElement(doc, element.Id, point);
                point -= bounding.Max.Y * XYZ.BasisY;
            }
        }

        /// <summary>
        /// WireLengthViewMoveElementsBox
        /// </summary>
        /// <param name="view"></param>
        private void WireLengthViewMoveElementsBox(View view)
        {
            Document doc = uiapp.ActiveUIDocument.Document;

            var transform = view.CropBox.Transform;
            transform.Origin = new XYZ(0, 0, 0);
            transform = transform.ScaleBasis(view.Scale);

            var NameLength = WireInUtil.WireLength;

            XYZ point = new XYZ();
            foreach (var element in doc.GetInstances(view, BuiltInCategory.OST_GenericAnnotation, NameLength))
            {
                BoundingBoxXYZ bounding = element.get_BoundingBoxType(view);

                var location = XYZ.Zero;
                if (element.Location is LocationPoint locationPoint)
                {
                    location = locationPoint.Point;
                }

                point += transform.OfPoint(bounding.Min.Y * XYZ.BasisY);
                ElementTransformUtils.MoveElement(doc, element.Id, point - location);
                point -= transform.OfPoint(bounding.Max.Y * XYZ.BasisY);
            }
        }

        /// <summary>
        /// Wire Length View Delete Elements
        /// </summary>
        private void WireLengthViewDeleteElements(View view)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            var NameLength = WireInUtil.WireLength;

            foreach (var element in doc.GetInstances(BuiltInCategory.OST_GenericAnnotation, NameLength))
            {
                doc.Delete(element.Id);
            }
        }

        /// <summary>
        /// Get Or Load Wire Length Family
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private ElementId GetOrLoadWireLengthFamily(string name, string filename)
        {
            Document document = uiapp.ActiveUIDocument.Document;
            var family = UtilFamily.GetFamily(document, BuiltInCategory.OST_GenericAnnotation, name);
            if (family != null)
            {
                if (family.GetFamilySymbolIds().Count > 0)
                {
                    return family.Id;
                }
                else
                {
                    using Transaction transaction = new Transaction(document);
                    transaction.Start("Delete Family");
                    document.Delete(family.Id);
                    transaction.Commit();
                }
            }

            if (System.IO.File.Exists(filename))
            {
                Transaction transaction = new Transaction(document);
                transaction.Start("Load Family");
                try
                {
                    family = document.LoadFamilyOverWrite(filename);
                }
                catch (Exception)
                {
                }
                transaction.Commit();
                if (family != null)
                {
                    return family.Id;
                }
            }
            // Null when the family was unusable and the file does not exist.
            return null;
        }

        /// <summary>
        /// Get Or Create View Drafting
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public View GetOrCreateViewDrafting(string name)
        {
            Document document = uiapp.ActiveUIDocument.Document;
            var find = new FilteredElementCollector(document)
           .OfClass(typeof(ViewDrafting))
           .Cast<View>()
           .Where(e => e.Name.Equals(name));

            var element = find.FirstOrDefault();
            if (element == null)
            {
                element = NewCreateViewDraftingElectrical(document);
                element.Name = name;
            }

            return element;
        }

        /// <summary>
        /// Create View Drafting Electrical, Scale 50
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public View NewCreateViewDraftingElectrical(Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(ViewFamilyType));
            ViewFamilyType viewFamilyType = collector.Cast<ViewFamilyType>().First(vft => vft.ViewFamily == ViewFamily.Drafting);

            ViewDrafting viewDrafting = ViewDrafting.Create(doc, viewFamilyType.Id);
            viewDrafting.ViewTemplateId = ElementId.InvalidElementId;
            viewDrafting.Discipline = ViewDiscipline.Electrical;
            viewDrafting.Scale = 50;
            viewDrafting.DetailLevel = ViewDetailLevel.Coarse;

            BoundingBoxXYZ viewBox = new BoundingBoxXYZ
            {
                Max = new XYZ(100, 100, 50),
                Min = new XYZ(-100, -100, -50)
            };
            viewDrafting.CropBox = viewBox;

            return viewDrafting;
        }

        #region GroupWireLength

        /// <summary>
        /// GroupWireLength
        /// </summary>
        private class GroupWireLength
        {
            private List<ClassWireLength> classWireLengths;
            /// <summary>
            /// 1.0 leaves lengths unscaled when SetConfig is never called.
            /// </summary>
            private double length_multiply = 1.0;

            public GroupWireLength()
            {
                classWireLengths = new List<ClassWireLength>();
            }

            public void SetConfig(double multiply)
            {
                length_multiply = multiply;
            }

            /// <summary>
            /// Decodes a tag type name and adds its conductors; it returns without adding anything
            /// when SetFamilyName fails. T, N and R add length times their count, with that count
            /// as the run.
            /// </summary>
            public void AddWireByTagName(string name, double length)
            {
                WireJsonConfig wireJsonConfig = new WireJsonConfig();
                if (!wireJsonConfig.SetFamilyName(name)) return;

                var circuit = wireJsonConfig.Circuit.ToCircuitString();
                // When ToCircuitString yields an empty string, the raw circuit text is used.
                if (circuit == "") circuit = wireJsonConfig.Circuit;
                var size = wireJsonConfig.Size;
                var panel = wireJsonConfig.Panel;

                var t = wireJsonConfig.T.ToInt();
                if (t > 0) AddWireGroup("T", size, panel, circuit, length * t, t);

                var n = wireJsonConfig.N.ToInt();
                if (n > 0) AddWireGroup("N", size, panel, circuit, length * n, n);

                var r = wireJsonConfig.R.ToInt();
                if (r > 0) AddWireGroup("R", size, panel, circuit, length * r, r);

                // Phase conductors are added in sets of three. For F = 5, i = 0 adds A, B and C,
                // and i = 3 adds A and B. After merging, A and B each hold two lengths with run 2,
                // and C holds one length with run 1.
                for (int i = 0; i < wireJsonConfig.F.ToInt(); i += 3)
                {
                    var repeat = wireJsonConfig.F.ToInt() - i;
                    if (repeat > 0)
                        AddWireGroup("A", size, panel, circuit, length, 1);
                    if (repeat > 1)
                        AddWireGroup("B", size, panel, circuit, length, 1);
                    if (repeat > 2)
                        AddWireGroup("C", size, panel, circuit, length, 1);
                }
            }

            /// <summary>
            /// Returns the stored entry objects whose scaled length is positive, so entries with
            /// zero or negative lengths are dropped.
            /// </summary>
            public List<ClassWireLength> GetWires()
            {
                return classWireLengths
                    .Where(w => w.Length > 0)
                    .ToList();
            }

            /// <summary>
            /// AddWireGroup
            /// </summary>
            /// <param name="type"></param>
            /// <param name="size"></param>
            /// <param name="panel"></param>
            /// <param name="circuit"></param>
            /// <param name="length"></param>
            private void AddWireGroup(string type, string size, string panel, string circuit, double length, int run = 1)
            {
                var wTemp = new ClassWireLength
                {
                    Type = type,
                    Size = size,
                    Panel = panel,
                    Circuit = circuit,
                    Length = length,
                    Run = run,
                    WireType = string.Empty,
                    WireTypeDescription = string.Empty,
                    WireTypeManufacturer = string.Empty,
                    WireTypeCost = 0,
                    WireColor = string.Empty,
                };
                this.AddWireGroup(wTemp);
            }

            /// <summary>
            /// AddWireGroup
            /// </summary>
            /// <param name="type"></param>
            /// <param name="size"></param>
            /// <param name="panel"></param>
            /// <param name="circuit"></param>
            /// <param name="length"></param>
            public void AddWireGroupDetail(string type, string size, string panel, string circuit, double length,
                string wireType, string wireTypeDescription, string wireTypeManufacturer = "", double wireTypeCost = 0,
                string wireColor = "",
                string comments = "",
                int run = 1)
            {
                var wTemp = new ClassWireLength
                {
                    Type = type,
                    Size = size,
                    Panel = panel,
                    Circuit = circuit,
                    Length = length,
                    Run = run,
                    WireType = wireType,
                    WireTypeDescription = wireTypeDescription,
                    WireTypeManufacturer = wireTypeManufacturer,
                    WireTypeCost = wireTypeCost,
                    WireColor = wireColor,
                    Comments = comments,
                };
                this.AddWireGroup(wTemp);
            }

            /// <summary>
            /// The multiplier is applied before merging. For example, length 10 with t = 2 and
            /// multiplier 1.1 adds 22. A matching key adds Length and Run to the earlier entry and
            /// discards the detail fields of the new one.
            /// </summary>
            private void AddWireGroup(ClassWireLength wire)
            {
                wire.Length *= length_multiply;

                foreach (var w in classWireLengths)
                {
                    if (w.Key().Equals(wire.Key()))
                    {
                        w.Length += wire.Length;
                        w.Run += wire.Run;
                        return;
                    }
                }

                classWireLengths.Add(wire);
            }

            /// <summary>
            /// One schedule row source: a merged conductor total plus the wire-type details of the
            /// first entry added under its key.
            /// </summary>
            public class ClassWireLength
            {
                public string Type;
                public string Size;
                public string Panel;
                public string Circuit;
                public double Length;
                public int Run;

                public string WireType;
                public string WireTypeDescription;
                public string WireColor;
                public string WireTypeManufacturer;
                public double WireTypeCost;
                public string Comments;

                /// <summary>
                /// Merge key made of type, size, panel and circuit joined by spaces, for example "A
                /// #12 P1 5". Wire type, color and comments are not part of the key.
                /// </summary>
                public string Key() => $"{Type} {Size} {Panel} {Circuit}";
            }
        }

        #endregion
    }
}
