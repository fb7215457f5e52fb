/*
 * Rebuilds electrical circuit data and per-equipment circuit diagrams in the active Revit
 * document. RunForActiveDocument and RunForActiveView run the checks, enable electrical units and
 * hand off to UpdateDesignSchemeCommandRun. That method groups power circuits by their base
 * equipment, refreshes every circuit's parameters, creates a circuit schedule in one transaction,
 * and then chooses equipment from the active view or a selection dialog. UpdateEquipmentCircuits
 * then draws each equipment's diagram views, copies circuit values into the drawn family instances
 * and switches their family types. The grouping from GetBaseEquipmentIds is recomputed on each
 * call, so each caller sees the document as it stands at that moment.
 */
using zalrator.WireInConduit;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Parameters;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Revit.Core.Circuit;
using zalrator.WireInConduit.Revit.Core.ViewFinder;
using ElectricalSystemExtensions = App.ConnectorTools.ElectricalSystemExtensions;

namespace CircuitParameterHelpers
{
    /// <summary>
    /// Holds only the UI application, and every method reads the active document from it when
    /// called, so one instance follows whichever document is active at that moment.
    /// </summary>
    internal class CircuitParameterUpdater
    {
        private Autodesk.Revit.UI.UIApplication uiapp;
        public CircuitParameterUpdater(Autodesk.Revit.UI.UIApplication uiapp)
        {
            this.uiapp = uiapp;
        }

        /// <summary>
        /// Deletes, by name, each shared parameter listed by GetDiagramUnitParameters inside one
        /// transaction; if a deletion throws, the transaction is disposed uncommitted and Revit
        /// rolls back the earlier deletions too.
        /// </summary>
        public void RemoveDiagramParameters()
        {
            var doc = this.uiapp.ActiveUIDocument.Document;

            using (var tr = new Transaction(doc, Resources.StringTable.TransactionDeleting()))
            {
                tr.Start();

                var mNumberParameters = Parameters.GetDiagramUnitParameters();
                foreach (var mNumberParameter in mNumberParameters)
                {
                    UtilSharedParameter.DeleteSharedParameterElement(doc, mNumberParameter.Name);
                }

                tr.Commit();
            }
        }

        public void RunForActiveDocument()
        {
            var doc = this.uiapp.ActiveUIDocument.Document;
            // Family documents end the command here without any message or change.
            if(doc.IsFamilyDocument) return;

            if (LicenseChecker.IsUnlicensed()) return;
            // Electrical units are enabled before any circuit value is read or written, so later
            // formatting and parsing see those settings.
            UnitSettings.EnableElectrical(doc);
            UpdateDesignSchemeCommandRun();
        }

        public void RunForActiveView()
        {
            var doc = this.uiapp.ActiveUIDocument.Document;
            if (doc.IsFamilyDocument) return;

            if (LicenseChecker.IsUnlicensed()) return;
            UnitSettings.EnableElectrical(doc);
            // Passing the active view lets the run skip the selection dialog when that view
            // resolves to a piece of equipment.
            UpdateDesignSchemeCommandRun(this.uiapp.ActiveUIDocument.ActiveView);
        }

        void UpdateDesignSchemeCommandRun(Autodesk.Revit.DB.View activeView = null)
        {
            var doc = this.uiapp.ActiveUIDocument.Document;
            // Only the keys are needed here, which are the equipment ids that own at least one
            // power circuit; an empty result shows a message and returns before the document is
            // modified.
            var baseEquipIds = GetBaseEquipmentIds(doc).Keys.ToList();
            if (!baseEquipIds.Any())
            {
                zalrator.WireInConduit.Log.Show(Resources.StringTable.NoElectricalTagsShowDiagramMessage(), Resources.StringTable.Text48(), false);
                return;
            }

            // Parameters and the schedule are refreshed for the whole document in one transaction
            // before any diagram is drawn, so the diagrams copy up-to-date circuit values.
            UpdateElectricalSystems(doc, true);
            DiagramBuilder.LoadDiagramFamilies(doc);
            IEnumerable<ElementStringModel> elementIds;
            if (activeView != null)
            {
                var viewFinder = new ViewFinderService();
                // An invalid id means the view is not tied to any equipment, and control falls
                // through to the dialog instead.
                ElementId baseEquipmentId = viewFinder.GetBaseEquipamentId(activeView);
                if (baseEquipmentId != ElementId.InvalidElementId)
                {
                    UpdateEquipmentCircuits(doc, new List<ElementId>() { baseEquipmentId });
                    // Returning here keeps the dialog from opening after the equipment of the
                    // active view has already been processed.
                    return;
                }
            }

            // The dialog is offered only the equipment ids found above, and the chosen entries are
            // turned back into element ids; an empty choice makes UpdateEquipmentCircuits return
            // at once.
            elementIds = zalrator.WireInConduit.Revit.Views.SelectElementView.ShowDialog(
                ElementStringModel.Convert(doc, baseEquipIds),
                Resources.StringTable.SelectElectricalEquipmentHeaderText());

            UpdateEquipmentCircuits(doc, elementIds.Select(e => e.Element.Id).ToList());
        }

        /// <summary>
        /// Updates the parameters of all circuits in the document.
        /// </summary>
        public void UpdateElectricalSystems(Document doc, bool showDiagram = true)
        {
            // Refresh, per-equipment update and schedule creation share this single transaction,
            // so an exception in any step leaves none of them committed.
            using (var tr = new Transaction(doc, Resources.StringTable.TransactionUpdateDesignScheme()))
            {
                tr.Start();
                // Parameters are added and refreshed before the grouping below is read, so
                // Parameters.UpdateElectricalSystems works on circuits that already carry them.
                RefreshCircuitParameters(doc);

                foreach (var keyValue in GetBaseEquipmentIds(doc))
                {
                    var systems = keyValue.Value;
                    if (systems.Any())
                    {
                        Parameters.UpdateElectricalSystems(systems);
                    }
                }

                // The flag controls only whether the schedule is created; both entry paths pass
                // true.
                if (showDiagram)
                {
                    CreateSchedule(doc);
                }
                tr.Commit();
            }
        }

        public void UpdateEquipmentCircuits(Document doc, List<ElementId> baseEquipIds)
        {
            // Null or empty id lists and family documents return before diagram families are
            // loaded.
            if (baseEquipIds == null) return;
            if (baseEquipIds.Count == 0) return;
            if (doc.IsFamilyDocument) return;

            // Loading happens here as well so that callers reaching this public method directly
            // still have the diagram families.
            DiagramBuilder.LoadDiagramFamilies(doc);

            // Remembers the first view drawn across all equipment, and only that view is activated
            // at the end.
            View viewComplete = null;

            // Computed once before the loop; ids that have no power circuits in it are skipped
            // without drawing anything.
            var baseEquipmentIdElectricalSystems = GetBaseEquipmentIds(doc);

            // Each equipment id counts once toward the total, while the progress advances once per
            // diagram view drawn.
            using (var progress = new UpdaterDisposable(Resources.StringTable.ProgressBarFamilyTypeUpdate(), baseEquipIds.Count(), false))
            {
                foreach (var baseEquipmentId in baseEquipIds)
                {
                    // Closing the progress window stops the remaining equipment; groups already
                    // assimilated stay in the document.
                    if (progress.IsClosed()) break;
                    if (!baseEquipmentIdElectricalSystems.TryGetValue(baseEquipmentId, out var systems)) continue;

                    // Drawing, parameter copying and type switching each run in their own
                    // transactions, and this group merges them into one undo step per equipment
                    // through Assimilate.
                    using (var tg = new TransactionGroup(doc))
                    {
                        tg.Start(Resources.StringTable.TransactionGroupFamilyTypeUpdate() + doc.GetElement(baseEquipmentId).Name);
                        // False only while the first view is drawn, so the first view's instances
                        // get true in UpdateFamilyType and later views get false; with two views,
                        // view one restores the type named after the family and view two uses the
                        // Text97 type.
                        bool first = false;
                        var lightingBuildingDeviceAllViews = DiagramBuilder.EnsureDiagramViews(doc, baseEquipmentId);
                        foreach (var view in lightingBuildingDeviceAllViews)
                        {
                            if (viewComplete == null)
                            {
                                viewComplete = view;
                            }
                            // Returns, for each source element, the family instances drawn for it
                            // in this view, which are then filled from that element.
                            var deviceFamilyInstances = DiagramBuilder.DrawCircuitDiagrams(doc, view, baseEquipmentId, systems);
                            foreach (var deviceFamilyInstance in deviceFamilyInstances)
                            {
                                var instances = deviceFamilyInstance.Value;
                                var device = deviceFamilyInstance.Key;

                                // Values are copied before the type switch, so type parameters
                                // written here belong to the type the instance had when it was
                                // drawn.
                                UpdateInstanceParameters(instances, device);
                                UpdateFamilyType(doc, instances, !first);
                            }
                            first = true;
                            progress.Update();
                        }

                        tg.Assimilate();
                    }
                }
            }

            // When no view was drawn the user's current view stays active.
            if(viewComplete != null)
            {
                uiapp.ActiveUIDocument.ActiveView = viewComplete;
            }
        }

        /// <summary>
        /// With view_complete true, only instances whose type name differs from their family name
        /// are moved to the type named like the family; with false, every instance is moved to the
        /// Text97 type, and either type is created by FilterElementsFamilySymbol when missing.
        /// </summary>
        private void UpdateFamilyType(Document doc, IList<FamilyInstance> instancesCreators, bool view_complete = true)
        {
            using (Transaction trans = new Transaction(doc))
            {
                trans.Start(Resources.StringTable.TransactionUpdateFamilyType());
                foreach (var instance in instancesCreators)
                {
                    if (view_complete)
                    {
                        if(instance.Symbol.Name != instance.Symbol.FamilyName)
                        {
                            instance.Symbol = FilterElementsFamilySymbol(instance.Symbol.Family, instance.Symbol.FamilyName);
                        }
                    }
                    else
                    {
                        instance.Symbol = FilterElementsFamilySymbol(instance.Symbol.Family, Resources.StringTable.Text97());
                    }
                }

                trans.Commit();
            }
        }

        /// <summary>
        /// Finds the family's type whose name equals newFamilyTypeName exactly, otherwise
        /// duplicates the first type under that name; null comes back only when the family has no
        /// types. Example: a family with types A and B asked for C gets a copy of A named C.
        /// Duplicate needs the transaction that UpdateFamilyType holds open.
        /// </summary>
        private FamilySymbol? FilterElementsFamilySymbol(Family family, string newFamilyTypeName)
        {
            var document = family.Document;

            // The query is lazy and is evaluated again by each FirstOrDefault call below.
            var familySymbolTypeElectrical = family.GetFamilySymbolIds()
                                            .Select(e => document.GetElement(e) as FamilySymbol);

            var familySymbolElectrical = familySymbolTypeElectrical.FirstOrDefault(e => e.Name.Equals(newFamilyTypeName));

            if (familySymbolElectrical == null)
            {
                familySymbolElectrical = familySymbolTypeElectrical.FirstOrDefault();
                if (familySymbolElectrical == null) return null;
                familySymbolElectrical = familySymbolElectrical.Duplicate(newFamilyTypeName) as FamilySymbol;
            }

            return familySymbolElectrical;
        }

        /// <summary>
        /// Groups the power circuits by their base equipment.
        /// </summary>
        private Dictionary<ElementId, List<ElectricalSystem>> GetBaseEquipmentIds(Document document)
        {
            Dictionary<ElementId, List<ElectricalSystem>> dict = new Dictionary<ElementId, List<ElectricalSystem>>();

            // Wire-based and conduit-based circuits are merged into one list before grouping.
            var electricalSystems = ElectricalSystemExtensions.GetWireElectricalSystems(document);
            electricalSystems.AddRange(ElectricalSystemExtensions.GetConduitElectricalSystems(document));
            if (electricalSystems.Count == 0) return dict;
            // Sorting by StartSlot before grouping keeps each equipment's list in slot order,
            // since GroupBy preserves source order.
            electricalSystems = electricalSystems.OrderBy(e => e.StartSlot).ToList();
            // Circuits with no base equipment fall under the invalid id and are dropped. A group
            // is kept or dropped as a whole by the type of its lowest-slot circuit, so equipment
            // whose slot 1 is a power circuit keeps its other circuits in the list too.
            dict = electricalSystems
                .GroupBy(e => e.BaseEquipment != null ? e.BaseEquipment.Id : ElementId.InvalidElementId)
                .ToDictionary(e => e.Key, e => e.ToList())
                .Where(e => !e.Key.Equals(ElementId.InvalidElementId))
                .ToDictionary(e => e.Key, e => e.Value)
                .Where(e => e.Value.First().SystemType.Equals(ElectricalSystemType.PowerCircuit))
                .ToDictionary(e => e.Key, e => e.Value);

            return dict;
        }

        /// <summary>
        /// Adds the circuit parameters to the document, then for each wire-based circuit sets the
        /// default wire type and updates its values; UpdateElectricalSystems calls it inside its
        /// open transaction.
        /// </summary>
        public void RefreshCircuitParameters(Document doc)
        {
            Parameters.AddElectricalSystemParameters(doc);

            var settings = doc.Settings.ElectricalSetting;

            foreach (var electricalSystem in ElectricalSystemExtensions.GetWireElectricalSystems(doc))
            {
                ElectricalSystemExtensions.SetDefaultWireType(electricalSystem);
                Parameters.UpdateElectricalSystem(electricalSystem);
            }
        }

        /// <summary>
        /// Creates a schedule of electrical circuits titled with TitleTableElectricalTags plus the
        /// circuit category name, and returns early when a schedule with exactly that title exists,
        /// so repeated runs add no copies.
        /// </summary>
        private void CreateSchedule(Document document)
        {
            var typeLoadEquipament = PartTypeResolver.GetCategoryName(document, BuiltInCategory.OST_ElectricalCircuit);
            var typeLoadEquipamentId = new ElementId(BuiltInCategory.OST_ElectricalCircuit);
            var titleSchedule = Resources.StringTable.TitleTableElectricalTags() + typeLoadEquipament;

            var viewScheduleIfExistTableTags = new FilteredElementCollector(document).OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>()
                .Where(e => e.Name.Equals(titleSchedule))
                .FirstOrDefault();

            if (viewScheduleIfExistTableTags != null) return;

            // Base width in millimetres: wire type and wire size columns get half of it (50) and
            // each diagram parameter column a sixth (about 16.7).
            double widthFieldMm = 100;
            var viewScheduleCreator = ViewSchedule.CreateSchedule(document, typeLoadEquipamentId);
            viewScheduleCreator.Name = titleSchedule;

            // The default text note type is applied to body and header only when the schedule
            // accepts it; otherwise the schedule keeps its own text types.
            ElementId textTypeId = document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
            if (viewScheduleCreator.IsValidTextTypeId(textTypeId))
            {
                viewScheduleCreator.BodyTextTypeId = textTypeId;
                viewScheduleCreator.HeaderTextTypeId = textTypeId;
            }

            ScheduleDefinition scheduleDefinition = viewScheduleCreator.Definition;
            // Panel, circuit number and circuit type fields are kept in variables because sorting,
            // filtering and hiding refer to them below.
            var panelField = ScheduleHelpers.SetBackgroundColor(ScheduleHelpers.AddFieldWithParameter(scheduleDefinition, ScheduleFieldType.Instance
                , new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_PANEL_PARAM), Resources.StringTable.Text9()), null);
            var circuitNumberField = ScheduleHelpers.SetBackgroundColor(ScheduleHelpers.AddFieldWithParameter(scheduleDefinition, ScheduleFieldType.Instance
                , new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER), Resources.StringTable.Text9()), null);
            var circuitTypeField = ScheduleHelpers.SetBackgroundColor(ScheduleHelpers.AddFieldWithParameter(scheduleDefinition, ScheduleFieldType.Instance
                , new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_TYPE), Resources.StringTable.Text9()), null);

            ScheduleHelpers.ShadeRed(ScheduleHelpers.AddFieldWithParameter(scheduleDefinition, ScheduleFieldType.Instance
                , new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_NAME), Resources.StringTable.Text9()));
            ScheduleHelpers.ShadeRed(ScheduleHelpers.AddFieldWithParameter(scheduleDefinition, ScheduleFieldType.Instance
                , new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_LENGTH_PARAM), Resources.StringTable.Text9()));

            // The rating column is shaded and given the unit from UtilUnits.Current_A02.
            UtilUnits.SetTheUnit(ScheduleHelpers.ShadeDarkRed(ScheduleHelpers.AddFieldWithParameter(scheduleDefinition, ScheduleFieldType.Instance
                , new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_RATING_PARAM), Resources.StringTable.Text9())), UtilUnits.Current_A02);

            var wireTypeParameter = BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_TYPE_PARAM;
            var wireSizeParameter = BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_SIZE_PARAM;

            ScheduleHelpers.SetColumnWidthMm(ScheduleHelpers.ShadeYellow(ScheduleHelpers.AddFieldWithParameter(scheduleDefinition, ScheduleFieldType.Instance
                , new ElementId(wireTypeParameter), Resources.StringTable.Text9())), widthFieldMm / 2);
            ScheduleHelpers.SetColumnWidthMm(ScheduleHelpers.ShadeDarkYellow(ScheduleHelpers.AddFieldWithParameter(scheduleDefinition, ScheduleFieldType.Instance
                , new ElementId(wireSizeParameter), Resources.StringTable.Text9())), widthFieldMm / 2);

            // A sample circuit element is used to resolve each diagram parameter's id by GUID;
            // parameters it lacks are left out of the schedule.
            var tagElement = PartTypeResolver.GetElement(document, BuiltInCategory.OST_ElectricalCircuit);

            foreach (var parameter in Parameters.GetDiagramUnitParameters())
            {
                var tableTagParameters = tagElement.get_Parameter(parameter.Guid);
                if (tableTagParameters == null) continue;

                var scheduleField = ScheduleHelpers.AddFieldWithParameter(scheduleDefinition, ScheduleFieldType.Instance, tableTagParameters.Id, Resources.StringTable.Text9());
                UtilUnits.SetTheUnit(scheduleField, parameter.UnitSymbol);

                string name = parameter.Name;
                // The checks are independent, so a name containing several markers has each
                // matching shading helper applied in turn.
                if (name.Contains(Resources.StringTable.GetPowerFactorSymbol())) ScheduleHelpers.ShadeRed(scheduleField);
                if (name.Contains(Resources.StringTable.HeadingAssumed())) ScheduleHelpers.ShadeGreen(scheduleField);
                if (name.Contains(Resources.StringTable.HeadingPreferred())) ScheduleHelpers.ShadeDarkGreen(scheduleField);
                if (name.Contains(Resources.StringTable.HeadingExcluded())) ScheduleHelpers.ShadeBlue(scheduleField);

                // Only the heading text is altered; the field still points to the original
                // parameter.
                name = name.Replace(Resources.StringTable.SymbolDegreeC(), Resources.StringTable.Text9());
                name = name.Replace(Resources.StringTable.SymbolMotorLoad(), Resources.StringTable.Text30());

                ScheduleHelpers.SetHeading(scheduleField, name);
                ScheduleHelpers.SetColumnWidthMm(scheduleField, widthFieldMm / 6);
            }
            scheduleDefinition.IsItemized = true;

            ScheduleSortGroupField scheduleSortGroupField;
            // Rows are grouped by panel with a group header, then sorted by circuit number within
            // each panel.
            scheduleSortGroupField = new ScheduleSortGroupField(panelField.FieldId);
            scheduleSortGroupField.SortOrder = ScheduleSortOrder.Ascending;
            scheduleSortGroupField.ShowHeader = true;
            scheduleDefinition.AddSortGroupField(scheduleSortGroupField);

            scheduleSortGroupField = new ScheduleSortGroupField(circuitNumberField.FieldId);
            scheduleSortGroupField.SortOrder = ScheduleSortOrder.Ascending;
            scheduleDefinition.AddSortGroupField(scheduleSortGroupField);

            // Keeps only rows whose circuit type field equals 6.
            var itemsFilter = new ScheduleFilter(circuitTypeField.FieldId, ScheduleFilterType.Equal, 6);
            scheduleDefinition.AddFilter(itemsFilter);

            // The circuit type column is hidden after the filter is added; the hidden field still
            // drives the filter.
            ScheduleHelpers.HideField(circuitTypeField);
        }

        /// <summary>
        /// Each instance is filled from the same source element, and each fill opens its own two
        /// transactions.
        /// </summary>
        public void UpdateInstanceParameters(IList<FamilyInstance> instancesCreators, Element elementRead)
        {
            foreach (var instance in instancesCreators)
            {
                UpdateElementWithParameter(instance, elementRead);
            }
        }

        /// <summary>
        /// Fills the target instance and its type from the source element in two passes. The first
        /// pass copies values by matching parameter names, falling back to the wire-size heading
        /// rules; the second writes electrical system fields by heading, so it can overwrite values
        /// from the first pass.
        /// </summary>
        private void UpdateElementWithParameter(Element lightingBuildingDeviceFamilyInstanceWrite, Element lightingBuildingDeviceElementUpgrade)
        {
            var elementWrite = lightingBuildingDeviceFamilyInstanceWrite;
            var elementTypeWrite = elementWrite.Document.GetElement(elementWrite.GetTypeId());

            var elementRead = lightingBuildingDeviceElementUpgrade;
            Dictionary<string, Parameter> parametersElementRead = null;

            // Electrical systems use GetParameterLookup and other elements use
            // ParameterExtensions.GetParameterMap, so the lookup keys depend on the source kind.
            if (elementRead is ElectricalSystem electricalSystem)
            {
                parametersElementRead = ElectricalSystemExtensions.GetParameterLookup(electricalSystem);
            }
            else
            {
                parametersElementRead = ParameterExtensions.GetParameterMap(elementRead);
            }

            // Type parameters are added after instance parameters; writing them changes the type,
            // and so every instance sharing that type.
            var parameterElementWriteParametersMap = elementWrite.ParametersMap.Cast<Parameter>().ToList();

            if (elementTypeWrite != null)
            {
                parameterElementWriteParametersMap.AddRange(elementTypeWrite.ParametersMap.Cast<Parameter>().ToList());
            }

            // A missing lookup returns before any transaction starts, so neither pass writes
            // anything.
            if (parametersElementRead == null) return;

            using (var transaction = new Transaction(elementWrite.Document, elementWrite.GetType().Name))
            {
                transaction.Start();
                foreach (var parameter in parameterElementWriteParametersMap)
                {
                    // Matching uses the target's definition name as it stands, so it must equal a
                    // lookup key exactly.
                    var key = parameter.Definition.Name;

                    if (parametersElementRead.TryGetValue(key, out var elementReadParameters))
                    {
                        ParameterExtensions.CopyValueFrom(parameter, elementReadParameters);
                    }
                    else
                    {
                        SetValueParameter(parameter, parametersElementRead);
                    }
                }
                transaction.Commit();
            }

            // The second pass runs in its own transaction after the first has committed.
            using (var transaction = new Transaction(elementWrite.Document))
            {
                transaction.Start(Resources.StringTable.TransactionParameterChange());
                foreach (var parameter in parameterElementWriteParametersMap)
                {
                    SetValueParameter(parameter, elementRead);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Handles target parameters whose names split into a heading and a source parameter name.
        /// Values are written only when the heading differs from the Text9 string, the name is in
        /// the lookup, and the source is the built-in wire size parameter of an electrical system.
        /// </summary>
        private void SetValueParameter(Parameter parameter, Dictionary<string, Parameter> parametersElementRead)
        {
            // This initial value is always replaced by the out argument on the next line.
            var parameterName = Resources.StringTable.Text9();
            var headingBase = parameter.Definition.Name.RegexHasParenteses(out parameterName);
            var builtInParameter = BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_SIZE_PARAM;

            if (headingBase != Resources.StringTable.Text9())
            {
                Parameter parameterLoadCircuit = null;
                if (parametersElementRead.TryGetValue(parameterName, out parameterLoadCircuit))
                {
                    if (parameterLoadCircuit.Definition is InternalDefinition definitionParameterLoadCircuit)
                    {
                        if (definitionParameterLoadCircuit.BuiltInParameter.Equals(builtInParameter))
                        {
                            if (parameterLoadCircuit.Element is ElectricalSystem electricalSystemWires)
                            {
                                var stringHotWireSize = ElectricalSystemExtensions.GetHotWireSize(electricalSystemWires);
                                var originalHotWireSize = StringExtensions.ParseLeadingDouble(stringHotWireSize);

                                var stringNeutralWireSize = ElectricalSystemExtensions.GetNeutralWireSize(electricalSystemWires);
                                var originalNeutralWireSize = StringExtensions.ParseLeadingDouble(stringNeutralWireSize);

                                var stringGroundWireSize = ElectricalSystemExtensions.GetGroundWireSize(electricalSystemWires);
                                var originalGroundWireSize = StringExtensions.ParseLeadingDouble(stringGroundWireSize);

                                string stringForShcedule;
                                double originalForSchedule;
                                // Hot headings take the hot wire values; neutral and ground
                                // headings take their own values.
                                if (headingBase.Equals(Resources.StringTable.HotWireHeading()) || headingBase.Equals(Resources.StringTable.HotWireSymbol()))
                                {
                                    stringForShcedule = stringHotWireSize;
                                    originalForSchedule = originalHotWireSize;
                                }
                                else if (headingBase.Equals(Resources.StringTable.NeutralWireHeading()) || headingBase.Equals(Resources.StringTable.NeutralWireSymbol()))
                                {
                                    stringForShcedule = stringNeutralWireSize;
                                    originalForSchedule = originalNeutralWireSize;
                                    // When the neutral text equals the hot text, the Text9 string
                                    // is written instead, while a double parameter still gets the
                                    // parsed neutral value.
                                    if (stringHotWireSize == stringForShcedule)
                                    { stringForShcedule = Resources.StringTable.Text9(); }
                                }
                                else if (headingBase.Equals(Resources.StringTable.GroundWireHeading()) || headingBase.Equals(Resources.StringTable.GroundWireSymbol()))
                                {
                                    stringForShcedule = stringGroundWireSize;
                                    originalForSchedule = originalGroundWireSize;

                                    if (stringHotWireSize == stringForShcedule)
                                    { stringForShcedule = Resources.StringTable.Text9(); }
                                }
                                else
                                {
                                    // Any other heading returns without writing the parameter.
                                    return;
                                }

                                // Only string and double parameters are written; other storage
                                // types are left unchanged.
                                if (parameter.StorageType == StorageType.String)
                                {
                                    parameter.Set(stringForShcedule);
                                }
                                else if (parameter.StorageType == StorageType.Double)
                                {
                                    parameter.Set(originalForSchedule);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used for elementRead 
        /// </summary>
        private void SetValueParameter(Parameter parameter, Element elementRead)
        {
            var parameterName = parameter.Definition.Name;

            // Sources other than electrical systems leave every parameter unchanged in this pass.
            if (elementRead is ElectricalSystem)
            {
                var loadCircuitsElectrical = elementRead as ElectricalSystem;

                // Each heading check is a separate if, so a name equal to several resource strings
                // runs every matching block.
                if (parameterName.Equals(Resources.StringTable.PhaseLabelHeading()))
                {
                    var phaseLabel = ElectricalSystemExtensions.GetPhaseLabel(loadCircuitsElectrical);

                    if (parameter.StorageType == StorageType.String)
                    {
                        parameter.Set(phaseLabel);
                    }
                }

                if (parameterName.Equals(Resources.StringTable.PanelNameHeading()))
                {
                    var panelName = ElectricalSystemExtensions.GetPanelName(loadCircuitsElectrical);

                    if (parameter.StorageType == StorageType.String)
                    {
                        parameter.Set(panelName);
                    }
                }

                if (parameterName.Equals(Resources.StringTable.ElementNameHeading()))
                {
                    var elementName = ElectricalSystemExtensions.GetElementName(loadCircuitsElectrical);

                    if (parameter.StorageType == StorageType.String)
                    {
                        parameter.Set(elementName);
                    }
                }

                if (parameterName.Equals(Resources.StringTable.MarkCircuitHeading()))
                {
                    var MarkCircuit = loadCircuitsElectrical.CircuitNumber;

                    if (parameter.StorageType == StorageType.String)
                    {
                        parameter.Set(MarkCircuit);
                    }
                }

                if (parameterName.Equals(Resources.StringTable.NameCircuitHeading()))
                {
                    var loadNameCircuit = loadCircuitsElectrical.LoadName;

                    if (parameter.StorageType == StorageType.String)
                    {
                        parameter.Set(loadNameCircuit);
                    }
                }

                if (parameterName.Equals(Resources.StringTable.ApparentLoadHeading()))
                {
                    var loadNameCircuit = loadCircuitsElectrical.ApparentLoad;
                    // A load of zero or less leaves the parameter as it was. A string parameter
                    // gets the load formatted with the document units for apparent power, and a
                    // double parameter gets the raw value.
                    if (loadNameCircuit > 0)
                    {
                        if (parameter.StorageType == StorageType.String)
                        {
                            var loadFormatted = UnitFormatUtils.Format(elementRead.Document.GetUnits(), SpecTypeId.ApparentPower, loadNameCircuit, false);
                            parameter.Set(loadFormatted);
                        }
                        else if (parameter.StorageType == StorageType.Double)
                        {
                            parameter.Set(loadNameCircuit);
                        }
                    }
                }

                if (parameterName.Equals(Resources.StringTable.PoleNumberHeading()) || parameterName.Equals(Resources.StringTable.PoleNumberSymbol()))
                {
                    // Pole count is written only to integer parameters.
                    if (parameter.StorageType == StorageType.Integer)
                    {
                        int value = loadCircuitsElectrical.PolesNumber;
                        parameter.Set(value);
                    }
                }

                if (parameterName.Equals(Resources.StringTable.ConductorNumberHeading()))
                {
                    if (parameter.StorageType == StorageType.Integer)
                    {
                        // Writes a flag rather than a count: a circuit with two neutral conductors
                        // gives 1, and none gives 0.
                        int value = loadCircuitsElectrical.GetNeutralConductorsNumber() > 0 ? 1 : 0;
                        parameter.Set(value);
                    }
                }

                if (parameterName.Equals(Resources.StringTable.NumberLinesGroundingHeading()))
                {
                    if (parameter.StorageType == StorageType.Integer)
                    {
                        // Zero is written only when the circuit has no ground parameter; otherwise
                        // the value is left as it was.
                        if (!loadCircuitsElectrical.HasGroundParameter())
                        {
                            parameter.Set(0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keys parameters by name, using the definition name for non-built-in ones and the English
        /// and Brazilian Portuguese labels for built-in ones, so either language finds the same
        /// parameter. The first parameter stored under a key wins, and parameters without an
        /// InternalDefinition are skipped.
        /// </summary>
        public Dictionary<string, Parameter> GetParameterMap(Element element)
        {
            Dictionary<string, Parameter> parametersDictionary = new Dictionary<string, Parameter>();
            foreach (var parameter in element.ParametersMap.Cast<Parameter>())
            {
                var definitionParameter = parameter.Definition;
                if (definitionParameter is InternalDefinition internalParameterDefinition)
                {
                    var builtInParameter = internalParameterDefinition.BuiltInParameter;
                    // Always overwritten in the branch below before it is used.
                    var parameterName = Resources.StringTable.Text9();

                    if (builtInParameter.Equals(BuiltInParameter.INVALID))
                    {
                        parameterName = definitionParameter.Name;
                        if (!parametersDictionary.ContainsKey(parameterName)) { parametersDictionary.Add(parameterName, parameter); }
                    }
                    else
                    {
                        parameterName = LabelUtils.GetLabelFor(builtInParameter, Autodesk.Revit.ApplicationServices.LanguageType.English_USA);
                        if (!parametersDictionary.ContainsKey(parameterName)) { parametersDictionary.Add(parameterName, parameter); }

                        parameterName = LabelUtils.GetLabelFor(builtInParameter, Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese);
                        if (!parametersDictionary.ContainsKey(parameterName)) { parametersDictionary.Add(parameterName, parameter); }
                    }
                }
            }
            return parametersDictionary;
        }
    }
}
