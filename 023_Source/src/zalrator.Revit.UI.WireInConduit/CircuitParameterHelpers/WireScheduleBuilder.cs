/*
 * Builds wire quantity schedules in a Revit project by placing one generic annotation instance per
 * aggregated wire row in a drafting view, then creating note-block schedules over that annotation
 * family. Rows come from two paths: GenerateFromFamilyTags decodes the type names of
 * multi-category tags through WireJsonConfig, and GenerateFromWires derives rows from SuperWire
 * objects, classifying each by phase, return status and cable markers and choosing a color value.
 * Both paths feed the nested WireRowCollector, which scales lengths and merges rows sharing type,
 * size, panel and circuit. PlaceTag then finds or duplicates an annotation type per row and stacks
 * instances down the view using the shared tagRow counter. GetOrCreateSchedule builds or reuses
 * schedules whose color-parameter filter splits low-voltage rows from power rows, and model
 * changes run inside assimilated TransactionGroups, so each group becomes one undo step.
 */
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Resources;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.GlobalSetting;
using zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CircuitParameterHelpers
{
    internal class WireScheduleBuilder
    {
        /// <summary>
        /// Kept only to reach the active document; every method reads ActiveUIDocument.Document
        /// again at call time instead of caching it.
        /// </summary>
        private UIApplication uiApplication;
        /// <summary>
        /// Vertical slot counter for placed annotations. It starts at 0 and each PlaceTag call uses
        /// it and then decrements it, so instances fall 1.25 units apart going down. Nothing resets
        /// it, so a later call on the same builder keeps going below the earlier tags.
        /// </summary>
        private int tagRow;

        public WireScheduleBuilder(UIApplication uiApplication)
        {
            this.uiApplication = uiApplication;
        }

        /// <summary>
        /// Stops on family documents, and runs the family-tag path only when
        /// LicenseChecker.IsUnlicensed returns false.
        /// </summary>
        public void Run()
        {
            Document document = this.uiApplication.ActiveUIDocument.Document;
            if (document.IsFamilyDocument)
            {
                return;
            }
            if (!LicenseChecker.IsUnlicensed())
            {
                this.GenerateFromFamilyTags(document);
            }
        }

        /// <summary>
        /// Runs several transactions in order inside one group: load the annotation family, set
        /// global parameters, get or create the drafting view, clear old tags, then collect rows
        /// and place new tags. If loading fails, the group is rolled back before returning, so
        /// nothing from this run stays in the model.
        /// </summary>
        private void GenerateFromFamilyTags(Document document)
        {
            string familyName = TextResources.GetLabelTwo();
            TextResources.GetLabelOne();
            using (TransactionGroup transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start(StringTable.Text125());
                FamilyLoadService familyLoadService = new FamilyLoadService();
                if (familyLoadService.LoadFamily(document, familyName, false) == null)
                {
                    zalrator.WireInConduit.Log.Show(StringTable.Text121() + familyName + StringTable.Text122(), StringTable.Text48(), false);
                    transactionGroup.RollBack();
                    return;
                }
                // Called after the family load succeeds and before the view transaction; any
                // transactions it opens fall inside the group as well.
                GlobalSettingConfig.WireGlobalParameter(document);
                Transaction transaction = new Transaction(document);
                transaction.Start(StringTable.Text126());
                // The view is named after the annotation family name. GetOrCreateDraftingView
                // reuses a drafting view with exactly that name, or creates one.
                View view = this.GetOrCreateDraftingView(familyName);
                transaction.Commit();
                Transaction transaction2 = new Transaction(document);
                transaction2.Start(StringTable.Text127());
                // Runs in its own committed transaction before any new tags are placed, so only
                // this run's instances are left for the schedules to count.
                this.DeleteTags(view);
                transaction2.Commit();
                Transaction transaction3 = new Transaction(document);
                transaction3.Start(StringTable.Text128());
                // The filter list holds the name from GetLabelOne, the same name
                // CreateFamilyTagSchedules uses with the multi-category tag category. Each
                // dictionary entry pairs an element id with a list of tags.
                Dictionary<ElementId, List<IndependentTag>> tagsByElement = document.GroupTagsByElement(BuiltInCategory.OST_MultiCategoryTags, new List<string> { TextResources.GetLabelOne() });
                WireRowCollector collector = new WireRowCollector();
                // The multiplier must be set before any row is added, because WireRowCollector
                // applies it once, when a row is first added or merged.
                double lengthMultiplier = GlobalSettingConfig.WireLength.Multiply(document);
                collector.SetLengthMultiplier(lengthMultiplier);
                foreach (KeyValuePair<ElementId, List<IndependentTag>> item in tagsByElement)
                {
                    // For one element, tags with the same Name are cut down to the first one. An
                    // element tagged twice with the same tag type therefore counts once, and every
                    // remaining tag uses the same length read from the element.
                    ElementId key = item.Key;
                    Element element = document.GetElement(key);
                    using IEnumerator<IndependentTag> tagEnumerator = (from x in item.Value
                                                                      group x by x.Name into x
                                                                      select x.First()).ToList().GetEnumerator();
                    while (tagEnumerator.MoveNext())
                    {
                        IndependentTag tag = tagEnumerator.Current;
                        string tagName = tag.Name;
                        // The length comes from the tagged element, not from the tag. If the
                        // element has no usable length and this yields 0, the resulting rows are
                        // dropped by GetRows.
                        double length = ConduitExtensions.ReadDoubleParameter(element);
                        collector.AddFamilyWires(tagName, length);
                    }
                }
                using (List<WireRowCollector.WireRow>.Enumerator rowEnumerator = collector.GetRows().GetEnumerator())
                {
                    while (rowEnumerator.MoveNext())
                    {
                        WireRowCollector.WireRow row = rowEnumerator.Current;
                        // Uses the positional overload, which writes only type name, size, length,
                        // circuit, panel and quantity. Wire type, color and phase fields are not
                        // set on this path.
                        this.PlaceTag(view, row.RowType, row.Size, row.Panel, row.Circuit, row.Length, row.Quantity);
                    }
                }
                transaction3.Commit();
                // Assimilate merges the three committed transactions into a single undo entry.
                transactionGroup.Assimilate();
            }
        }

        /// <summary>
        /// Public entry for SuperWire input. A null or empty collection, or one in which every wire
        /// has a null type, returns without opening a transaction.
        /// </summary>
        public void GenerateFromWires(SuperWires superWires)
        {
            Document document = this.uiApplication.ActiveUIDocument.Document;
            string familyName = TextResources.GetLabelTwo();
            TextResources.GetLabelOne();
            if (superWires != null && superWires.SuperWireCollection.Any())
            {
                // This filtered list only sets the empty check and the first progress total. The
                // grouping loop below reads the full collection.
                List<SuperWire> list = superWires.SuperWireCollection.Where((SuperWire x) => !x.IsTypeNull()).ToList();
                if (!list.Any())
                {
                    return;
                }
                // Declared outside the group so the schedule is activated only after the group has
                // been assimilated and disposed.
                View scheduleToActivate = null;
                using (TransactionGroup transactionGroup = new TransactionGroup(document))
                {
                    transactionGroup.Start(StringTable.Text125());
                    FamilyLoadService familyLoadService = new FamilyLoadService();
                    if (familyLoadService.LoadFamily(document, familyName, false) == null)
                    {
                        zalrator.WireInConduit.Log.Show(StringTable.Text121() + familyName + StringTable.Text122(), StringTable.Text48(), false);
                        transactionGroup.RollBack();
                    }
                    else
                    {
                        GlobalSettingConfig.WireGlobalParameter(document);
                        // PrepareTagView commits its own transaction, which clears generic
                        // annotations from the view before new ones are added.
                        View view = this.PrepareTagView(document, familyName);
                        // The progress total is list.Count, and the bar advances once for each
                        // wire that produces a row.
                        using (UpdaterDisposable progress = new UpdaterDisposable(StringTable.Text129(), list.Count, false))
                        {
                            using Transaction transaction = new Transaction(document);
                            // A single transaction covers both collecting and placing, because
                            // PlaceTag duplicates types and creates instances, and both need an
                            // open transaction.
                            transaction.Start(StringTable.Text128());
                            WireRowCollector collector = new WireRowCollector();
                            double lengthMultiplier = GlobalSettingConfig.WireLength.Multiply(document);
                            collector.SetLengthMultiplier(lengthMultiplier);
                            // Wires are grouped by circuit id. Wires with no Circuit all share
                            // InvalidElementId, so they form one group, and the cable length
                            // division and size summary below treat them as one circuit.
                            foreach (KeyValuePair<ElementId, List<SuperWire>> item in superWires.SuperWireCollection.GroupBy((SuperWire x) => x.Circuit?.Id ?? ElementId.InvalidElementId).ToDictionary((IGrouping<ElementId, SuperWire> x) => x.Key, (IGrouping<ElementId, SuperWire> x) => x.ToList()))
                            {
                                foreach (SuperWire superWire in item.Value)
                                {
                                    ElectricalSystem electricalSystem = superWire.ElectricalSystem;
                                    string rowType = superWire.TagName();
                                    string sizeName = superWire.SizeNameString();
                                    string panelName = superWire.GetPanelName();
                                    string tagCircuit = superWire.GetName(true);
                                    double length = superWire.Length();
                                    string mark = superWire.WireTypeName();
                                    string description = superWire.WireTypeDescription();
                                    string manufacturer = superWire.WireTypeManufacturer();
                                    double cost = superWire.WireTypeCost();
                                    int phase = superWire.Phase;
                                    // Wires with a blank size name produce no row and no progress
                                    // update.
                                    if (!string.IsNullOrWhiteSpace(sizeName))
                                    {
                                        bool parseRuns = true;
                                        bool isCable = false;
                                        string comments = superWire.WireTypeComments();
                                        // A wire counts as a cable if its type comments contain
                                        // either marker string, in any letter case.
                                        if (comments.IndexOf(StringTable.Text130(), StringComparison.InvariantCultureIgnoreCase) != -1)
                                        {
                                            isCable = true;
                                        }
                                        if (comments.IndexOf(StringTable.Text131(), StringComparison.InvariantCultureIgnoreCase) != -1)
                                        {
                                            isCable = true;
                                        }
                                        // Cable rewriting applies only to non-return electrical
                                        // wires. Return wires in a cable circuit keep the normal
                                        // path below.
                                        if (isCable && !superWire.IsTypeReturn() && superWire.IsTypeElectrical())
                                        {
                                            rowType = StringTable.Text108();
                                            phase = 0;
                                            // The circuit's length is shared across its wires so
                                            // that merged rows add back up. Example: 3 wires of 30
                                            // give 10 each, and because they share the same key
                                            // they merge into one row of 30 times the multiplier,
                                            // with quantity 3.
                                            length /= (double)item.Value.Count;
                                            parseRuns = false;
                                            // The size becomes a summary of the circuit's
                                            // non-return wires, grouped by size name, with each
                                            // group formatted by RunsCableUtils.Format from its
                                            // count and size and then joined with the Text132
                                            // separator.
                                            IEnumerable<string> values = from x in (from x in item.Value
                                                                                    where !x.IsTypeReturn()
                                                                                    group x by x.SizeNameString() into x
                                                                                    select x).ToDictionary((IGrouping<string, SuperWire> x) => x.Key, (IGrouping<string, SuperWire> x) => x.ToList())
                                                                         select RunsCableUtils.Format(x.Value.Count, x.Key);
                                            sizeName = string.Join(StringTable.Text132(), values);
                                        }
                                        int multiplier = 1;
                                        // Only non-cable electrical wires are parsed for a run
                                        // count. Example: if TryParse yields count 2 and a size, a
                                        // length of 12 becomes 24, while the row quantity stays 1.
                                        if (parseRuns && superWire.IsTypeElectrical() && RunsCableUtils.TryParse(sizeName, out var count, out var size))
                                        {
                                            sizeName = size;
                                            length *= (double)count;
                                        }
                                        ElectricalSystemService electricalSystemService = new ElectricalSystemService();
                                        // The feeder and branch results choose the system label,
                                        // which is stored as the row's PhaseLabel. They also
                                        // decide whether the color-per-phase settings below apply.
                                        bool isFeeder = electricalSystemService.IsFeeder(electricalSystem);
                                        bool isBranch = electricalSystemService.IsBranch(electricalSystem);
                                        string systemLabel = (isFeeder ? StringTable.Text134() : StringTable.Text133());
                                        // Rows that keep this default color are the ones the
                                        // low-voltage schedule keeps, with filter Equal Text97,
                                        // and the power schedule drops, with filter NotEqual
                                        // Text97.
                                        string defaultWireType = StringTable.Text97();
                                        if (rowType == StringTable.Text108())
                                        {
                                            // Brings a non-negative phase into the range 0 to 2,
                                            // for example 5 becomes 2 and gives Text110. A
                                            // negative phase matches no case, so rowType stays
                                            // Text108.
                                            while (phase >= 3)
                                            {
                                                phase -= 3;
                                            }
                                            switch (phase)
                                            {
                                                case 0:
                                                    rowType = StringTable.Text135();
                                                    break;
                                                case 1:
                                                    rowType = StringTable.Text136();
                                                    break;
                                                case 2:
                                                    rowType = StringTable.Text110();
                                                    break;
                                            }
                                            // These overrides run in order, so a later one wins.
                                            // If the feeder or branch color setting is on, the
                                            // wire's own PhaseLabel replaces the phase type, and a
                                            // cable always ends as Text135.
                                            if (isFeeder && new WireColorFeeder().Get(document))
                                            {
                                                rowType = superWire.PhaseLabel;
                                            }
                                            if (isBranch && new WireColorBranch().Get(document))
                                            {
                                                rowType = superWire.PhaseLabel;
                                            }
                                            if (isCable)
                                            {
                                                rowType = StringTable.Text135();
                                            }
                                            // The color lookup uses the type after the overrides.
                                            // A PhaseLabel that matches none of the three phase
                                            // types keeps the Text97 default.
                                            if (rowType == StringTable.Text135())
                                            {
                                                defaultWireType = GlobalSettingConfig.WireColor.Fa(document);
                                            }
                                            else if (rowType == StringTable.Text136())
                                            {
                                                defaultWireType = GlobalSettingConfig.WireColor.Fb(document);
                                            }
                                            else if (rowType == StringTable.Text110())
                                            {
                                                defaultWireType = GlobalSettingConfig.WireColor.Fc(document);
                                            }
                                        }
                                        else if (rowType == StringTable.Text113())
                                        {
                                            defaultWireType = GlobalSettingConfig.WireColor.T(document);
                                        }
                                        else if (rowType == StringTable.Text112())
                                        {
                                            defaultWireType = GlobalSettingConfig.WireColor.N(document);
                                        }
                                        else if (superWire.IsTypeReturn())
                                        {
                                            defaultWireType = GlobalSettingConfig.WireColor.R(document);
                                            rowType = StringTable.Text111();
                                        }
                                        // The arguments follow the parameter order, so
                                        // defaultWireType fills ColorName, systemLabel fills
                                        // PhaseLabel and multiplier, always 1, fills Quantity.
                                        collector.AddDetailedRow(rowType, sizeName, panelName, tagCircuit, length, mark, description, manufacturer, cost, defaultWireType, systemLabel, multiplier);
                                        progress.Update();
                                    }
                                }
                            }
                            // GetRows leaves out rows whose total length is 0 or less, so they get
                            // no annotation instance.
                            List<WireRowCollector.WireRow> rows = collector.GetRows();
                            using (UpdaterDisposable placeProgress = new UpdaterDisposable(StringTable.Text129(), rows.Count + 1, true))
                            {
                                foreach (WireRowCollector.WireRow row in rows)
                                {
                                    placeProgress.Update();
                                    // Uses the detailed overload, which also writes wire type,
                                    // color and phase values.
                                    this.PlaceTag(view, row);
                                }
                            }
                            transaction.Commit();
                        }
                        // Both checks run and both schedules are created when both kinds of system
                        // exist. The power schedule is assigned last, so it is the one activated.
                        if (this.HasLowVoltageSystems(document))
                        {
                            scheduleToActivate = this.GetOrCreateSchedule(document, StringTable.Text9(), true);
                        }
                        if (this.HasPowerSystems(document))
                        {
                            scheduleToActivate = this.GetOrCreateSchedule(document, StringTable.Text9(), false);
                        }
                        transactionGroup.Assimilate();
                    }
                }
                if (scheduleToActivate != null)
                {
                    ViewHelpers.SetActiveView(this.uiApplication.ActiveUIDocument, scheduleToActivate);
                }
            }
        }

        /// <summary>
        /// True if the project has any electrical system whose type is in the low-voltage set in
        /// IsLowVoltageType.
        /// </summary>
        private bool HasLowVoltageSystems(Document document)
        {
            return new FilteredElementCollector(document).WhereElementIsNotElementType().OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>()
                .Where(IsLowVoltageSystem)
                .Any();
        }

        private bool HasPowerSystems(Document document)
        {
            return new FilteredElementCollector(document).WhereElementIsNotElementType().OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>()
                .Where(IsPowerSystem)
                .Any();
        }

        /// <summary>
        /// Power covers the three power circuit system types and nothing else.
        /// </summary>
        private bool IsPowerType(ElectricalSystemType systemType)
        {
            if (systemType == ElectricalSystemType.PowerCircuit || systemType == ElectricalSystemType.PowerBalanced || systemType == ElectricalSystemType.PowerUnBalanced)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Low voltage means data, telephone, security, fire alarm, nurse call, controls or
        /// communication. Other system types are neither power nor low voltage.
        /// </summary>
        private bool IsLowVoltageType(ElectricalSystemType systemType)
        {
            if (systemType == ElectricalSystemType.Data
                || systemType == ElectricalSystemType.Telephone
                || systemType == ElectricalSystemType.Security
                || systemType == ElectricalSystemType.FireAlarm
                || systemType == ElectricalSystemType.NurseCall
                || systemType == ElectricalSystemType.Controls
                || systemType == ElectricalSystemType.Communication)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets or creates the named drafting view, removes its view template, and deletes its
        /// existing generic annotations in one committed transaction. The category is made visible
        /// only around the deletion and hidden again afterwards.
        /// </summary>
        private View PrepareTagView(Document document, string viewName)
        {
            Transaction transaction = new Transaction(document);
            transaction.Start(StringTable.Text126());
            View view = ViewHelpers.GetOrCreateDraftingView(document, viewName);
            view.ViewTemplateId = ElementId.InvalidElementId;
            view.SetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericAnnotation), false);
            ViewHelpers.DeleteElementsOfCategory(view, BuiltInCategory.OST_GenericAnnotation);
            view.SetCategoryHidden(new ElementId(BuiltInCategory.OST_GenericAnnotation), true);
            transaction.Commit();
            return view;
        }

        /// <summary>
        /// Returns an existing schedule with the exact computed name unchanged. Otherwise it builds
        /// a note-block schedule over the annotation family. When the family is not found and no
        /// schedule exists, it returns null. The panelName and lowVoltage arguments set the name,
        /// the filters and which columns stay visible.
        /// </summary>
        public View GetOrCreateSchedule(Document document, string panelName = "", bool lowVoltage = false)
        {
            string familyName = TextResources.GetLabelTwo();
            Family family = PartTypeResolver.B(document, BuiltInCategory.OST_GenericAnnotation, familyName);
            string categoryName = PartTypeResolver.A(document, BuiltInCategory.OST_Wire);
            string prefix = TextResources.GetLabelOne();
            if (lowVoltage)
            {
                prefix = TextResources.GetLabelThree();
            }
            // The name is the prefix, a separator and the wire category name. Low-voltage
            // schedules use the GetLabelThree prefix, so both kinds can exist side by side.
            string scheduleName = prefix + StringTable.Text30() + categoryName;
            // A panel name other than Text9 is appended, giving a separate schedule for each
            // panel.
            if (panelName != StringTable.Text9())
            {
                scheduleName = scheduleName + StringTable.Text30() + panelName;
                scheduleName = scheduleName.Trim();
            }
            ViewSchedule viewSchedule = new FilteredElementCollector(document).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
                .Where((ViewSchedule x) => x.Name.Equals(scheduleName))
                .FirstOrDefault();
            if (viewSchedule != null)
            {
                return viewSchedule;
            }
            double columnWidth = 100.0;
            if (family != null)
            {
                Transaction transaction = new Transaction(document);
                transaction.Start(StringTable.Text137());
                // Opens its own transaction, so callers must not have a transaction open when a
                // new schedule is needed. GenerateFromWires calls this only after committing its
                // transaction.
                viewSchedule = ViewSchedule.CreateNoteBlock(document, family.Id);
                ViewHelpers.SetViewTextParameters(viewSchedule, StringTable.Text49(), StringTable.Text49());
                viewSchedule.Name = scheduleName;
                ScheduleHelpers.SetTitleText(viewSchedule, categoryName);
                ElementId defaultElementTypeId = document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
                // The document's default text note type is applied to body and header only when
                // the schedule accepts it.
                if (viewSchedule.IsValidTextTypeId(defaultElementTypeId))
                {
                    viewSchedule.BodyTextTypeId = defaultElementTypeId;
                    viewSchedule.HeaderTextTypeId = defaultElementTypeId;
                }
                ScheduleDefinition definition = viewSchedule.Definition;
                // Count and type fields are added first because they are sorted on and hidden
                // later. Every type parameter of the first family symbol is then added as an
                // element-type field.
                ScheduleField countField = ScheduleHelpers.AddFieldWithHeading(definition, ScheduleFieldType.Count, StringTable.Text9());
                ScheduleField typeField = ScheduleHelpers.AddFieldWithParameter(definition, ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ELEM_TYPE_PARAM), StringTable.Text9());
                ElementId symbolId = family.GetFamilySymbolIds().FirstOrDefault();
                Element symbol = document.GetElement(symbolId);
                foreach (Parameter parameter in symbol.GetOrderedParameters())
                {
                    ScheduleHelpers.AddFieldWithParameter(definition, ScheduleFieldType.ElementType, parameter.Id, StringTable.Text9());
                }
                // Each named field found is given a heading, and some are hidden. A name that does
                // not match any field is skipped without error.
                ScheduleField descriptionField = ScheduleHelpers.FindFieldByName(definition, StringTable.Text138());
                if (descriptionField != null)
                {
                    ScheduleHelpers.SetHeadingFromParameter(ScheduleHelpers.SetColumnWidthMm(descriptionField, columnWidth), (BuiltInParameter)(-1140036));
                }
                ScheduleField sizeField = ScheduleHelpers.FindFieldByName(definition, StringTable.Text139());
                if (sizeField != null)
                {
                    ScheduleHelpers.SetHeadingFromParameter(sizeField, (BuiltInParameter)(-1140037));
                }
                ScheduleField colorField = ScheduleHelpers.FindFieldByName(definition, StringTable.Text140());
                if (colorField != null)
                {
                    ScheduleHelpers.SetHeadingFromCategory(colorField, BuiltInCategory.OST_Wire);
                }
                ScheduleField hiddenField1 = ScheduleHelpers.FindFieldByName(definition, StringTable.Text141());
                if (hiddenField1 != null)
                {
                    ScheduleHelpers.SetHeadingFromParameter(ScheduleHelpers.HideField(hiddenField1), (BuiltInParameter)(-1010105));
                }
                ScheduleField manufacturerField = ScheduleHelpers.FindFieldByName(definition, StringTable.Text142());
                if (manufacturerField != null)
                {
                    ScheduleHelpers.SetHeadingFromParameter(ScheduleHelpers.HideField(manufacturerField), (BuiltInParameter)(-1010108));
                }
                ScheduleField costField = ScheduleHelpers.FindFieldByName(definition, StringTable.Text143());
                if (costField != null)
                {
                    ScheduleHelpers.SetHeadingFromParameter(ScheduleHelpers.HideField(costField), (BuiltInParameter)(-1001205));
                }
                // Instance parameters can only be read from a placed instance. If none is found, a
                // throwaway drafting view with a Guid in its name holds a new instance, and
                // deleting that view also removes the instance.
                Element templateInstance = PartTypeResolver.A(document, BuiltInCategory.OST_GenericAnnotation, familyName);
                View temporaryView = null;
                if (templateInstance == null)
                {
                    temporaryView = ViewHelpers.GetOrCreateDraftingView(document, $"{familyName}{StringTable.Text97()}{Guid.NewGuid()}");
                    templateInstance = document.Create.NewFamilyInstance(XYZ.Zero, symbol as FamilySymbol, temporaryView);
                }
                if (templateInstance != null)
                {
                    foreach (Parameter parameter in templateInstance.GetOrderedParameters())
                    {
                        ScheduleHelpers.AddFieldWithParameter(definition, ScheduleFieldType.Instance, parameter.Id, StringTable.Text9());
                    }
                }
                if (temporaryView != null)
                {
                    document.Delete(temporaryView.Id);
                }
                ScheduleField circuitField = ScheduleHelpers.FindFieldByName(definition, StringTable.Text118());
                if (circuitField != null)
                {
                    // Circuit is moved to index 2 first and panel second, so the final column
                    // order depends on the order of these two calls.
                    ScheduleHelpers.SetHeadingFromParameter(ScheduleHelpers.MoveFieldToIndex(circuitField, 2), (BuiltInParameter)(-1140103));
                }
                ScheduleField panelField = ScheduleHelpers.FindFieldByName(definition, StringTable.Text62());
                if (panelField != null)
                {
                    ScheduleHelpers.SetHeadingFromParameter(ScheduleHelpers.MoveFieldToIndex(panelField, 2), (BuiltInParameter)(-1140104));
                }
                ScheduleField lengthField = ScheduleHelpers.FindFieldByName(definition, StringTable.Text129());
                if (lengthField != null)
                {
                    ScheduleHelpers.KeepField(ScheduleHelpers.SetHeadingFromParameter(lengthField, (BuiltInParameter)(-1140039)));
                }
                ScheduleField quantityField = ScheduleHelpers.FindFieldByName(definition, StringTable.Text144());
                if (quantityField != null)
                {
                    ScheduleHelpers.SetHeadingFromParameter(ScheduleHelpers.HideField(quantityField), (BuiltInParameter)(-1140101));
                }
                ScheduleField labelField = ScheduleHelpers.FindFieldByName(definition, StringTable.Text145());
                if (labelField != null)
                {
                    ScheduleHelpers.SetHeadingFromParameter(ScheduleHelpers.HideField(labelField), (BuiltInParameter)(-1010106));
                }
                if (countField != null)
                {
                    ScheduleHelpers.HideField(countField);
                }
                if (typeField != null)
                {
                    ScheduleHelpers.HideField(typeField);
                }
                // With itemizing off, rows with the same sort and group values collapse into one
                // line with summed values.
                definition.IsItemized = false;
                // A per-panel schedule sorts by panel, circuit and type, keeps only rows whose
                // panel field equals panelName, and groups by type again. This assumes the panel
                // and circuit fields were found.
                if (panelName != StringTable.Text9())
                {
                    ScheduleSortGroupField panelSort = new ScheduleSortGroupField(ScheduleHelpers.FindFieldByName(definition, StringTable.Text62()).FieldId);
                    panelSort.SortOrder = ScheduleSortOrder.Ascending;
                    definition.AddSortGroupField(panelSort);
                    ScheduleSortGroupField circuitSort = new ScheduleSortGroupField(ScheduleHelpers.FindFieldByName(definition, StringTable.Text118()).FieldId);
                    circuitSort.SortOrder = ScheduleSortOrder.Ascending;
                    definition.AddSortGroupField(circuitSort);
                    ScheduleSortGroupField typeSort = new ScheduleSortGroupField(typeField.FieldId);
                    typeSort.SortOrder = ScheduleSortOrder.Ascending;
                    definition.AddSortGroupField(typeSort);
                    definition.AddFilter(new ScheduleFilter(ScheduleHelpers.FindFieldByName(definition, StringTable.Text62()).FieldId, ScheduleFilterType.Equal, panelName));
                    ScheduleSortGroupField typeGroup = new ScheduleSortGroupField
                    {
                        FieldId = typeField.FieldId
                    };
                    definition.AddSortGroupField(typeGroup);
                }
                else
                {
                    // The overall schedule sorts only by type and hides the circuit and panel
                    // columns, so rows merge across circuits.
                    ScheduleSortGroupField typeSort = new ScheduleSortGroupField(typeField.FieldId)
                    {
                        SortOrder = ScheduleSortOrder.Ascending
                    };
                    definition.AddSortGroupField(typeSort);
                    ScheduleField circuitColumn = ScheduleHelpers.FindFieldByName(definition, StringTable.Text118());
                    if (circuitColumn != null)
                    {
                        ScheduleHelpers.HideField(circuitColumn);
                    }
                    ScheduleField panelColumn = ScheduleHelpers.FindFieldByName(definition, StringTable.Text62());
                    if (panelColumn != null)
                    {
                        ScheduleHelpers.HideField(panelColumn);
                    }
                }
                // Tells the two kinds apart by the color field: power schedules drop rows whose
                // color is Text97, and low-voltage schedules keep only those rows and hide the
                // size and color columns.
                if (!lowVoltage)
                {
                    definition.AddFilter(new ScheduleFilter(ScheduleHelpers.FindFieldByName(definition, StringTable.Text140()).FieldId, ScheduleFilterType.NotEqual, StringTable.Text97()));
                }
                else
                {
                    definition.AddFilter(new ScheduleFilter(ScheduleHelpers.FindFieldByName(definition, StringTable.Text140()).FieldId, ScheduleFilterType.Equal, StringTable.Text97()));
                    ScheduleField sizeColumn = ScheduleHelpers.FindFieldByName(definition, StringTable.Text139());
                    if (sizeColumn != null)
                    {
                        ScheduleHelpers.HideField(sizeColumn);
                    }
                    ScheduleField colorColumn = ScheduleHelpers.FindFieldByName(definition, StringTable.Text140());
                    if (colorColumn != null)
                    {
                        ScheduleHelpers.HideField(colorColumn);
                    }
                }
                transaction.Commit();
            }
            return viewSchedule;
        }

        /// <summary>
        /// Same document-kind and license checks as Run, but it also builds the overall schedule
        /// and one schedule per panel.
        /// </summary>
        public void RunFamilyTags()
        {
            Document document = this.uiApplication.ActiveUIDocument.Document;
            if (!document.IsFamilyDocument && !LicenseChecker.IsUnlicensed())
            {
                this.CreateFamilyTagSchedules(document);
            }
        }

        /// <summary>
        /// First regenerates the annotation rows in their own group, then opens a second group for
        /// the schedules. The name from GetLabelOne is the one used with the multi-category tag
        /// category.
        /// </summary>
        private void CreateFamilyTagSchedules(Document document)
        {
            this.GenerateFromFamilyTags(document);
            TransactionGroup transactionGroup = new TransactionGroup(document);
            transactionGroup.Start(StringTable.Text125());
            TextResources.GetLabelTwo();
            string familyName = TextResources.GetLabelOne();
            List<string> panels = new List<string>();
            foreach (Element item in PartTypeResolver.C(document, BuiltInCategory.OST_MultiCategoryTags, familyName))
            {
                FamilySymbol familySymbol = item as FamilySymbol;
                // Types named the same as their family are skipped. Every other type name is
                // decoded by WireJsonConfig, and its Panel value is collected.
                if (!(item.Name == familySymbol.FamilyName))
                {
                    zalrator.WireInConduit.Models.WireJsonConfig wireJsonConfig = new zalrator.WireInConduit.Models.WireJsonConfig();
                    wireJsonConfig.SetFamilyName(item.Name);
                    panels.Add(wireJsonConfig.Panel);
                }
            }
            this.GetOrCreateSchedule(document, StringTable.Text9(), false);
            // Panels may repeat, but a repeated name finds the schedule already created by the
            // earlier call and makes nothing new.
            foreach (string panel in panels)
            {
                this.GetOrCreateSchedule(document, panel, false);
            }
            transactionGroup.Assimilate();
        }

        /// <summary>
        /// Needs an open transaction because it may duplicate a type and always creates an
        /// instance. If the base annotation symbol is not found, it places nothing and returns
        /// null.
        /// </summary>
        private FamilyInstance PlaceTag(View view, string rowType, string size, string panel, string circuit, double length, int quantity = 1)
        {
            Document document = this.uiApplication.ActiveUIDocument.Document;
            string familyName = TextResources.GetLabelTwo();
            FamilySymbol baseSymbol = PartTypeResolver.b(document, BuiltInCategory.OST_GenericAnnotation, familyName);
            if (baseSymbol == null)
            {
                return null;
            }
            string baseTypeName = rowType;
            // The type name is the trimmed size, separator and row type. A new type is copied from
            // the type named after the row type, or from the base symbol if that is missing, and
            // the size is set only on new types.
            string typeName = size + StringTable.Text30() + rowType;
            baseTypeName = baseTypeName.Trim();
            typeName = typeName.Trim();
            FamilySymbol symbol = PartTypeResolver.A(document, BuiltInCategory.OST_GenericAnnotation, familyName, typeName);
            if (symbol == null)
            {
                symbol = PartTypeResolver.a(document, BuiltInCategory.OST_GenericAnnotation, familyName, baseTypeName) ?? baseSymbol;
                symbol = symbol.Duplicate(typeName) as FamilySymbol;
                ParameterExtensions.SetParameterValue(symbol, StringTable.Text139(), size);
            }
            // Example: with tagRow at -3, the instance goes at Y = -3.75 and the next one at Y =
            // -5.0.
            XYZ location = XYZ.Zero + ((double)tagRow * 1.25) * XYZ.BasisY;
            tagRow--;
            FamilyInstance familyInstance = document.Create.NewFamilyInstance(location, symbol, view);
            ParameterExtensions.SetParameterValue(familyInstance, StringTable.Text129(), length);
            ParameterExtensions.SetParameterValue(familyInstance, StringTable.Text118(), circuit);
            ParameterExtensions.SetParameterValue(familyInstance, StringTable.Text62(), panel);
            ParameterExtensions.SetParameterValue(familyInstance, StringTable.Text144(), quantity);
            return familyInstance;
        }

        /// <summary>
        /// Works like the other overload, but the type name also carries the wire type name unless
        /// that equals Text9. Forbidden characters are removed so Duplicate can accept the name.
        /// </summary>
        private FamilyInstance PlaceTag(View view, WireRowCollector.WireRow row)
        {
            string rowType = row.RowType;
            string size = row.Size;
            string panel = row.Panel;
            string circuit = row.Circuit;
            double length = row.Length;
            int quantity = row.Quantity;
            string wireTypeName = row.WireTypeName;
            string wireTypeDescription = row.WireTypeDescription;
            string wireTypeManufacturer = row.WireTypeManufacturer;
            double wireTypeCost = row.WireTypeCost;
            string colorName = row.ColorName;
            string phaseLabel = row.PhaseLabel;
            Document document = this.uiApplication.ActiveUIDocument.Document;
            string familyName = TextResources.GetLabelTwo();
            FamilySymbol baseSymbol = PartTypeResolver.b(document, BuiltInCategory.OST_GenericAnnotation, familyName);
            if (baseSymbol == null)
            {
                return null;
            }
            string typeName = size + StringTable.Text30() + rowType;
            if (wireTypeName != StringTable.Text9())
            {
                typeName = typeName + StringTable.Text30() + wireTypeName;
            }
            typeName = typeName.Trim();
            typeName = StringExtensions.RemoveForbiddenChars(typeName);
            FamilySymbol symbol = PartTypeResolver.A(document, BuiltInCategory.OST_GenericAnnotation, familyName, typeName);
            if (symbol == null)
            {
                // New types here are always copied from the base symbol, not from a type named
                // after the row type.
                symbol = baseSymbol;
                symbol = symbol.Duplicate(typeName) as FamilySymbol;
                ParameterExtensions.SetParameterValue(symbol, StringTable.Text139(), size);
            }
            // These type parameters are written on every call. Rows that share a type leave the
            // last row's description, color, manufacturer and cost on it.
            if (wireTypeDescription != StringTable.Text9())
            {
                ParameterExtensions.SetParameterValue(symbol, StringTable.Text138(), wireTypeDescription);
            }
            ParameterExtensions.SetParameterValue(symbol, StringTable.Text140(), colorName);
            ParameterExtensions.SetParameterValue(symbol, StringTable.Text142(), wireTypeManufacturer);
            ParameterExtensions.SetParameterValue(symbol, StringTable.Text143(), wireTypeCost);
            XYZ location = XYZ.Zero + ((double)tagRow * 1.25) * XYZ.BasisY;
            tagRow--;
            FamilyInstance familyInstance = document.Create.NewFamilyInstance(location, symbol, view);
            ParameterExtensions.SetParameterValue(familyInstance, StringTable.Text129(), length);
            ParameterExtensions.SetParameterValue(familyInstance, StringTable.Text118(), circuit);
            ParameterExtensions.SetParameterValue(familyInstance, StringTable.Text62(), panel);
            ParameterExtensions.SetParameterValue(familyInstance, StringTable.Text144(), quantity);
            ParameterExtensions.SetParameterValue(familyInstance, StringTable.Text145(), phaseLabel);
            return familyInstance;
        }

        /// <summary>
        /// The result is copied with ToList before anything is deleted, so no live collection is
        /// changed while it is being read. The view argument is not read.
        /// </summary>
        private void DeleteTags(View view)
        {
            Document document = this.uiApplication.ActiveUIDocument.Document;
            string familyName = TextResources.GetLabelTwo();
            foreach (Element item in PartTypeResolver.a(document, BuiltInCategory.OST_GenericAnnotation, familyName).ToList())
            {
                document.Delete(item.Id);
            }
        }

        /// <summary>
        /// Looks only among drafting views with an exactly equal name. A new view is created and
        /// then renamed to viewName, so this must run inside a transaction.
        /// </summary>
        public View GetOrCreateDraftingView(string viewName)
        {
            Document document = this.uiApplication.ActiveUIDocument.Document;
            View view = new FilteredElementCollector(document).OfClass(typeof(ViewDrafting)).Cast<View>()
                .Where((View x) => x.Name.Equals(viewName))
                .FirstOrDefault();
            if (view == null)
            {
                view = this.CreateDraftingView(document);
                view.Name = viewName;
            }
            return view;
        }

        public View CreateDraftingView(Document document)
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);
            filteredElementCollector.OfClass(typeof(ViewFamilyType));
            // First throws if the document has no drafting view family type.
            ViewFamilyType viewFamilyType = filteredElementCollector.Cast<ViewFamilyType>().First((ViewFamilyType x) => x.ViewFamily == ViewFamily.Drafting);
            ViewDrafting viewDrafting = ViewDrafting.Create(document, viewFamilyType.Id);
            viewDrafting.ViewTemplateId = ElementId.InvalidElementId;
            viewDrafting.Discipline = ViewDiscipline.Electrical;
            viewDrafting.Scale = 50;
            viewDrafting.DetailLevel = ViewDetailLevel.Coarse;
            // The crop box spans 200 by 200 by 100 units around the origin, where the stacked tags
            // are placed.
            viewDrafting.CropBox = new BoundingBoxXYZ
            {
                Max = new XYZ(100.0, 100.0, 50.0),
                Min = new XYZ(-100.0, -100.0, -50.0)
            };
            return viewDrafting;
        }

        private bool IsLowVoltageSystem(ElectricalSystem electricalSystem)
        {
            return IsLowVoltageType(electricalSystem.SystemType);
        }

        private bool IsPowerSystem(ElectricalSystem electricalSystem)
        {
            return IsPowerType(electricalSystem.SystemType);
        }

        /// <summary>
        /// Gathers wire rows for one run and merges duplicates. Lengths are scaled once, when a row
        /// is added, so SetLengthMultiplier must be called before any Add method.
        /// </summary>
        private class WireRowCollector
        {
            public class WireRow
            {
                public string RowType;
                public string Size;
                public string Panel;
                public string Circuit;
                public double Length;
                public int Quantity;
                public string WireTypeName;
                public string WireTypeDescription;
                public string ColorName;
                public string WireTypeManufacturer;
                public double WireTypeCost;
                public string PhaseLabel;

                /// <summary>
                /// This key decides merging: rows with the same type, size, panel and circuit are
                /// merged even if their wire type, color or phase label differ.
                /// </summary>
                public string BuildKey()
                {
                    return RowType + StringTable.Text30() + Size + StringTable.Text30() + Panel + StringTable.Text30() + Circuit;
                }
            }

            private List<WireRow> rows;
            private double lengthMultiplier = 1.0;

            public WireRowCollector()
            {
                rows = new List<WireRow>();
            }

            public void SetLengthMultiplier(double multiplier)
            {
                lengthMultiplier = multiplier;
            }

            /// <summary>
            /// Decodes a tag type name into rows. If WireJsonConfig rejects the name, no row is
            /// added. Counts parsed as 0 or less add nothing for that kind.
            /// </summary>
            public void AddFamilyWires(string familyName, double length)
            {
                zalrator.WireInConduit.Models.WireJsonConfig wireJsonConfig = new zalrator.WireInConduit.Models.WireJsonConfig();
                if (!wireJsonConfig.SetFamilyName(familyName))
                {
                    return;
                }
                // Uses the number taken from the circuit text, or the raw circuit text when that
                // number equals Text9.
                string circuit = StringExtensions.ExtractNumber(wireJsonConfig.Circuit);
                if (circuit == StringTable.Text9())
                {
                    circuit = wireJsonConfig.Circuit;
                }
                string size = wireJsonConfig.Size;
                string panel = wireJsonConfig.Panel;
                int earthCount = StringExtensions.ParseLeadingInt(wireJsonConfig.TerminalCount);
                if (earthCount > 0)
                {
                    // Counted kinds add one row whose length is the element length times the count
                    // and whose quantity is the count. Example: length 10 and count 2 give length
                    // 20 and quantity 2, before the multiplier.
                    AddRow(StringTable.Text113(), size, panel, circuit, length * (double)earthCount, earthCount);
                }
                int neutralCount = StringExtensions.ParseLeadingInt(wireJsonConfig.NeutralCount);
                if (neutralCount > 0)
                {
                    AddRow(StringTable.Text112(), size, panel, circuit, length * (double)neutralCount, neutralCount);
                }
                int returnCount = StringExtensions.ParseLeadingInt(wireJsonConfig.Rating);
                if (returnCount > 0)
                {
                    AddRow(StringTable.Text111(), size, panel, circuit, length * (double)returnCount, returnCount);
                }
                // Phase rows are added in blocks of three. Example: a count of 4 adds three rows
                // in the first pass and one Text135 row in the second, so Text135 merges to twice
                // the length with quantity 2.
                for (int i = 0; i < StringExtensions.ParseLeadingInt(wireJsonConfig.FuseCount); i += 3)
                {
                    int remaining = StringExtensions.ParseLeadingInt(wireJsonConfig.FuseCount) - i;
                    if (remaining > 0)
                    {
                        AddRow(StringTable.Text135(), size, panel, circuit, length);
                    }
                    if (remaining > 1)
                    {
                        AddRow(StringTable.Text136(), size, panel, circuit, length);
                    }
                    if (remaining > 2)
                    {
                        AddRow(StringTable.Text110(), size, panel, circuit, length);
                    }
                }
            }

            /// <summary>
            /// Returns a new list without rows whose merged length is 0 or less, for example when
            /// the multiplier is 0.
            /// </summary>
            public List<WireRow> GetRows()
            {
                return this.rows.Where((WireRow x) => x.Length > 0.0).ToList();
            }

            /// <summary>
            /// Fills the wire type fields and the color with Text9 and cost with 0, and leaves
            /// PhaseLabel unset.
            /// </summary>
            private void AddRow(string rowType, string size, string panel, string circuit, double length, int quantity = 1)
            {
                WireRow row = new WireRow
                {
                    RowType = rowType,
                    Size = size,
                    Panel = panel,
                    Circuit = circuit,
                    Length = length,
                    Quantity = quantity,
                    WireTypeName = StringTable.Text9(),
                    WireTypeDescription = StringTable.Text9(),
                    WireTypeManufacturer = StringTable.Text9(),
                    WireTypeCost = 0.0,
                    ColorName = StringTable.Text9()
                };
                AddOrMerge(row);
            }

            public void AddDetailedRow(string rowType, string size, string panel, string circuit, double length, string wireTypeName, string wireTypeDescription, string wireTypeManufacturer = "", double wireTypeCost = 0.0, string colorName = "", string phaseLabel = "", int quantity = 1)
            {
                WireRow row = new WireRow
                {
                    RowType = rowType,
                    Size = size,
                    Panel = panel,
                    Circuit = circuit,
                    Length = length,
                    Quantity = quantity,
                    WireTypeName = wireTypeName,
                    WireTypeDescription = wireTypeDescription,
                    WireTypeManufacturer = wireTypeManufacturer,
                    WireTypeCost = wireTypeCost,
                    ColorName = colorName,
                    PhaseLabel = phaseLabel
                };
                AddOrMerge(row);
            }

            /// <summary>
            /// Scales the new row, then merges it into the first existing row with the same key by
            /// adding length and quantity. Example: with multiplier 1.1, two rows of length 10 and
            /// quantity 1 become one row of length 22 and quantity 2. The earlier row's other
            /// fields are kept.
            /// </summary>
            private void AddOrMerge(WireRow row)
            {
                row.Length *= lengthMultiplier;
                foreach (WireRow existing in this.rows)
                {
                    if (existing.BuildKey().Equals(row.BuildKey()))
                    {
                        existing.Length += row.Length;
                        existing.Quantity += row.Quantity;
                        return;
                    }
                }
                this.rows.Add(row);
            }
        }
    }
}
