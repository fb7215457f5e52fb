/*
 * Builds panel diagrams in a Revit project from its electrical circuits and keeps circuit data and
 * a circuit schedule in step with them. Execute and ExecuteCurrentView first check the document
 * and make sure electrical settings exist. ExecuteUIDiagram then finds panels by grouping power
 * circuits by base equipment, refreshes circuit parameters and the schedule in one transaction,
 * and takes the panel from the active view or asks the user for it. Execute(document, ids) draws
 * each panel's diagram in its views, copies circuit values onto the new instances and switches
 * their types, all inside one transaction group per panel. The only shared state is the
 * UIApplication, and the active document is read from it on each call.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Extensions.Parameters;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.Circuit;
using zalrator.WireInConduit.Revit.Core.ViewFinder;
using zalrator.WireInConduit.Revit.Extensions;
using zalrator.WireInConduit.Revit.Views;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Diagram
{
/// <summary>
/// Holds the UIApplication passed in, and every command reads the active document from it when
/// called, so one controller follows whatever document is active.
/// </summary>
internal class DiagramController
    {
        UIApplication uiapp;
        public DiagramController(UIApplication _uiapp)
        {
            this.uiapp = _uiapp;
        }
        /// <summary>
        /// Removes every diagram shared parameter element named by
        /// Parameters.GetDiagramUnitParameters in a single transaction, so the whole removal is one
        /// undo step.
        /// </summary>
        public void ExecuteDeleteParameters()
        {
            var document = uiapp.ActiveUIDocument.Document;
            using (Transaction transaction = new Transaction(document, "Delete Parameters"))
            {
                transaction.Start();
                foreach (var circuitParameter in Parameters.GetDiagramUnitParameters())
                {
                    UtilSharedParameter.DeleteSharedParameterElement(document, circuitParameter.Name);
                }
                transaction.Commit();
            }
        }
        /// <summary>
        /// Entry point for all panels: family documents and a true Api.CheckIsNotFull end the
        /// command with no change. Electrical settings are ensured before any circuit is read.
        /// </summary>
        public void Execute()
        {
            var document = uiapp.ActiveUIDocument.Document;
            if(document.IsFamilyDocument) return;

            if (Api.CheckIsNotFull)
                return;

            UtilElectricalUnits.EnsureElectricalEnabled(document);

            ExecuteUIDiagram();
        }
        /// <summary>
        /// Same guards as Execute, but passes the active view so a panel tied to that view can be
        /// drawn without the selection dialog.
        /// </summary>
        public void ExecuteCurrentView()
        {
            var document = uiapp.ActiveUIDocument.Document;
            if(document.IsFamilyDocument) return;

            if (Api.CheckIsNotFull)
                return;

            UtilElectricalUnits.EnsureElectricalEnabled(document);

            ExecuteUIDiagram(uiapp.ActiveUIDocument.ActiveView);
        }
        /// <summary>
        /// With a null view, or a view that yields no panel id, the user picks panels from a
        /// dialog. Otherwise only the view's panel is drawn.
        /// </summary>
        private void ExecuteUIDiagram(View view = null)
        {
            Document document = uiapp.ActiveUIDocument.Document;

            // Panel ids are the keys of the panel-to-circuits map, so only equipment that feeds at
            // least one power circuit is listed.
            var baseEquipamentIds = GetPanelElectricalSystem(document).Keys.ToList();
            if (!baseEquipamentIds.Any())
            {
                Log.Show("Panel is not found!", "https://wireinconduit.example");
                return;
            }

            // Runs in its own committed transaction before any drawing, so circuits already carry
            // the shared parameter values when those values are copied to diagram instances.
            UpdateParametesSchedule(document);

            DiagramDesign.LoadAllFamilys(document);

            if (view is not null)
            {
                // InvalidElementId means the view is not linked to a panel, and control falls
                // through to the dialog below.
                var panelId = new ViewFinderService().GetBaseEquipamentId(view);
                if (panelId != ElementId.InvalidElementId)
                {
                    Execute(document, new List<ElementId> { panelId });
                    return;
                }
            }

            // The ids of the chosen elements go to Execute, and an empty choice ends there on the
            // Count check.
            var elementViews = SelectElementView.ShowDialog(ElementStringModel.Convert(document, baseEquipamentIds), $"Select Panel");
            Execute(document, elementViews.Select(e => e.Element.Id).ToList());
        }
        /// <summary>
        /// Adds the shared circuit parameters, updates each panel's circuit list and, when
        /// createViewSchedule is true, creates the circuit schedule, all in one transaction.
        /// AddSharedElectricalParameters must run first because the schedule looks those parameters
        /// up by name.
        /// </summary>
        public void UpdateParametesSchedule(Document document, bool createViewSchedule = true)
        {
            using (Transaction transaction = new Transaction(document, "Circuit Parameters"))
            {
                transaction.Start();
                AddSharedElectricalParameters(document);

                foreach (var pair in GetPanelElectricalSystem(document))
                {
                    var electricalSystem = pair.Value;
                    // Groups are built from non-empty lists, so this check passes for every entry
                    // produced by GetPanelElectricalSystem.
                    if (electricalSystem.Any())
                    {
                        Parameters.UpdateElectricalSystems(electricalSystem);
                    }
                }

                if (createViewSchedule)
                {
                    ViewScheduleCreateElectricalCircuit(document);
                }

                transaction.Commit();
            }
        }
        /// <summary>
        /// Draws diagrams for the given panel ids. Null, empty input or a family document return
        /// with no change. Ids that are not keys of the panel map are skipped silently. Uses
        /// Transactions inside TransactionGroups, so it must not be called while a Transaction is
        /// open.
        /// </summary>
        public void Execute(Document document, List<ElementId> baseEquipamentIds)
        {
            if (baseEquipamentIds is null) return;
            if (baseEquipamentIds.Count == 0) return;
            if (document.IsFamilyDocument) return;
            DiagramDesign.LoadAllFamilys(document);

            View viewLast = null;

            // Built once before the loop, so all panels share one snapshot of the circuits taken
            // before any diagram is drawn.
            var panelElectricSystem = GetPanelElectricalSystem(document);

            // The progress updater is sized by the number of panels, while Update is called once
            // per panel view.
            using (UpdaterDisposable updater = new UpdaterDisposable("Diagram", baseEquipamentIds.Count(), caption: false))
                foreach (var baseEquipamentId in baseEquipamentIds)
                {
                    // A closed updater stops the loop before the next panel. Panels already done
                    // stay committed.
                    if (updater.IsClosed()) break;

                    if (panelElectricSystem.TryGetValue(baseEquipamentId, out var electricalSystems))
                    {
                        // Each panel's many Transactions are merged by Assimilate into one undo
                        // entry named after the panel.
                        using (TransactionGroup transactionGroup = new TransactionGroup(document))
                        {
                            transactionGroup.Start($"Diagram {document.GetElement(baseEquipamentId).Name}");

                            // Marks whether the panel's first view has been handled, which sets
                            // the type naming below.
                            var first = false;
                            foreach (var view in DiagramDesign.PanelViews(document, baseEquipamentId))
                            {
                                // Keeps the first view produced across all panels, and that view
                                // is activated after the loop.
                                viewLast ??= view;

                                // Returns a map from each circuit element to the family instances
                                // drawn for it in this view.
                                var diagram = DiagramDesign.CreatePanel(document, view, baseEquipamentId, electricalSystems);

                                foreach (var instances in diagram)
                                {
                                    var ifs = instances.Value;
                                    var circuit = instances.Key;
                                    // Values are copied before the type is changed. Each call
                                    // commits its own Transactions.
                                    UpdateElementParameters(ifs, circuit);

                                    // For the first view of a panel the flag is true and instances
                                    // move to a type named like their family. In later views it is
                                    // false and they move to a type named "-".
                                    UpdateFamilyInstanceType(document, ifs, !first);
                                }
                                first = true;
                                updater.Update();
                            }

                            // Assimilate folds the committed transactions into the group. An
                            // exception before this line disposes the group, which rolls them
                            // back.
                            transactionGroup.Assimilate();
                        }
                    }
                }
            // Runs after every transaction scope has closed, and the view is activated only if at
            // least one panel view was produced.
            if (viewLast is not null) uiapp.ActiveUIDocument.ActiveView = viewLast;
        }
        /// <summary>
        /// Switches the type of each instance in one transaction. With useFamilyName, an instance
        /// whose type name already equals its family name is left as is.
        /// </summary>
        private void UpdateFamilyInstanceType(Document document, IList<FamilyInstance> familyInstances, bool useFamilyName = true)
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Update Family Instance Type");
                foreach (var familyInstance in familyInstances)
                {
                    if (useFamilyName)
                    {
                        if (familyInstance.Symbol.Name != familyInstance.Symbol.FamilyName)
                            familyInstance.Symbol = GetOrCreateFamilySymbol(familyInstance.Symbol.Family, familyInstance.Symbol.FamilyName);
                    }
                    else
                    {
                        // Every instance goes to a "-" type, which GetOrCreateFamilySymbol creates
                        // on first need by duplicating a type of the same family.
                        familyInstance.Symbol = GetOrCreateFamilySymbol(familyInstance.Symbol.Family, "-");
                    }
                }
                transaction.Commit();
            }
        }
        /// <summary>
        /// Returns the family's type with the exact, case-sensitive name. If there is none, it
        /// duplicates the family's first type under that name, and it returns null only when the
        /// family has no types. Duplicate changes the document, so callers need an open
        /// Transaction.
        /// </summary>
        private FamilySymbol GetOrCreateFamilySymbol(Family family, string symbolName)
        {
            Document document = family.Document;

            var symbols = family.GetFamilySymbolIds().Select(e => document.GetElement(e) as FamilySymbol);
            var symbol = symbols.FirstOrDefault(s => s.Name.Equals(symbolName));

            if (symbol is null)
            {
                symbol = symbols.FirstOrDefault();
                if (symbol is null) return null;

                return symbol.Duplicate(symbolName) as FamilySymbol;
            }

            return symbol;
        }
        /// <summary>
        /// Maps each base equipment id to its circuits, sorted by start slot. Circuits without base
        /// equipment are dropped, and so are groups whose first circuit is not a power circuit.
        /// </summary>
        private Dictionary<ElementId, List<ElectricalSystem>> GetPanelElectricalSystem(Document document)
        {
            Dictionary<ElementId, List<ElectricalSystem>> dictionary = new Dictionary<ElementId, List<ElectricalSystem>>();
            
            ElectricalSystemType systemType = ElectricalSystemType.PowerCircuit;
            
            List<ElectricalSystem> electricalSystems = UtilElectricalSystem.GetElectricalSystem(document);
            // If the project has no regular circuits, the map is empty even when internal circuits
            // exist.
            if (electricalSystems.Count == 0) return dictionary;
            electricalSystems.AddRange(UtilElectricalSystem.GetElectricalInternalCircuits(document));
            // Sorting before grouping keeps each panel's list in slot order, because GroupBy keeps
            // source order inside each group.
            electricalSystems = electricalSystems.OrderBy(e => e.StartSlot).ToList();

            // Circuits whose BaseEquipment is null fall into an InvalidElementId group, which the
            // next step removes.
            dictionary = electricalSystems.GroupBy(e =>
                {
                    var equipament = e.BaseEquipment;
                    if (equipament is not null)
                        return equipament.Id;
                    
                    return ElementId.InvalidElementId;
                })
                .ToDictionary(f => f.Key, f => f.ToList());
            dictionary = dictionary.Where(p => !p.Key.Equals(ElementId.InvalidElementId)).ToDictionary(i => i.Key, i => i.Value);
            // Only the lowest-slot circuit of each group is tested. A panel whose first circuit is
            // a power circuit keeps any other types that follow it in its list.
            dictionary = dictionary.Where(p => p.Value.First().SystemType.Equals(systemType)).ToDictionary(i => i.Key, i => i.Value);

            return dictionary;
        }
        /// <summary>
        /// Adds the circuit shared parameters and refreshes every circuit, fixing invalid wire
        /// types first. It opens no transaction, so the caller must hold one, as
        /// UpdateParametesSchedule does.
        /// </summary>
        public void AddSharedElectricalParameters(Document document)
        {
            Parameters.AddElectricalSystemParameters(document);

            _ = document.Settings.ElectricalSetting;

            foreach (var electricalSystem in UtilElectricalSystem.GetElectricalSystem(document))
            {
                UtilElectricalSystem.UpdateWireTypeWhenIsNotValid(electricalSystem);
                Parameters.UpdateElectricalSystem(electricalSystem);
            }
        }
        /// <summary>
        /// Creates the diagram circuit schedule once per document. The name is the circuit
        /// category's name with a fixed prefix, and an existing schedule with that name is left
        /// untouched, so changes to the field setup below never reach schedules made earlier.
        /// </summary>
        private void ViewScheduleCreateElectricalCircuit(Document doc)
        {
            string tableName = UtilFamily.GetCategoryName(doc, BuiltInCategory.OST_ElectricalCircuit);
            ElementId categoryId = new ElementId(BuiltInCategory.OST_ElectricalCircuit);

            tableName = "WireInConduit Diagram " + tableName;
            var viewSchedule = new FilteredElementCollector(doc)
                .OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>()
                .Where(e => e.Name.Equals(tableName))
                .FirstOrDefault();

            if (viewSchedule is not null) return;

            // Base column width: wire fields get 100 / 2 = 50, and each diagram parameter gets 100
            // / 6 ≈ 16.67.
            double defaultWidth = 100.0;

            viewSchedule = ViewSchedule.CreateSchedule(doc, categoryId);
            viewSchedule.Name = tableName;
            // The default text note type is used for body and header only if the schedule accepts
            // it. Otherwise the schedule's own text types remain.
            ElementId defaultTextTypeId = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
            if (viewSchedule.IsValidTextTypeId(defaultTextTypeId))
            {
                viewSchedule.BodyTextTypeId = defaultTextTypeId;
                viewSchedule.HeaderTextTypeId = defaultTextTypeId;
            }

            var definition = viewSchedule.Definition;


            // Panel, circuit and panel-param fields are kept in variables because sorting and
            // filtering below need their field ids.
            var ScheduleFieldPanel = definition
                .AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_PANEL_NAME))
                .SetColor(null);
            var ScheduleFieldCircuit = definition
                .AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER))
                .SetColor(null);
            var ScheduleFieldKeepInPanel = definition
                .AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_PANEL_PARAM))
                .SetColor(null);

            definition
                .AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_NAME))
                .SetColorWhiteRed();

            definition
                .AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_WIRE_NUM_POLES))
                .SetColorWhiteRed();

            // Current gets its own color method and a fixed unit through SetTheUnit.
            definition
                    .AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_APPARENT_CURRENT))
                    .SetColorWhiteRed2()
                    .SetTheUnit(UtilUnits.Current_A02);

            var ScheduleFieldCircuitId = BuiltInParameter.RBS_ELEC_CIRCUIT_ID_PARAM;
            var ScheduleFieldWireSize = BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_SIZE_PARAM;

            definition
                .AddFieldName(ScheduleFieldType.Instance, new ElementId(ScheduleFieldCircuitId))
                .SetColorWhiteYellow()
                .SetColumnWidth(defaultWidth / 2.0);

            definition
                .AddFieldName(ScheduleFieldType.Instance, new ElementId(ScheduleFieldWireSize))
                .SetColorWhiteYellow2()
                .SetColumnWidth(defaultWidth / 2.0);

            // One circuit instance is used only to find parameter ids by name. Names not found on
            // it are left out of the schedule.
            Element instance = UtilFamily.GetInstance(doc, BuiltInCategory.OST_ElectricalCircuit);
            foreach (var circuitParameter in Parameters.GetDiagramUnitParameters())
            {
                Parameter parameter = instance.LookupParameter(circuitParameter.Name);
                if (parameter is not null)
                {
                    var field = definition.AddFieldName(ScheduleFieldType.Instance, parameter.Id);

                    field.SetTheUnit(circuitParameter.UnitSymbol);

                    string name = circuitParameter.Name;

                    // The checks are independent: a name containing "DR_DI_" also contains "DI_"
                    // and "DR_", so the red, green and green2 calls all run, in that order.
                    if (name.Contains("DI_"))
                    {
                        field.SetColorWhiteRed();
                    }
                    if (name.Contains("DR_"))
                    {
                        field.SetColorWhiteGreen();
                    }
                    if (name.Contains("DR_DI_"))
                    {
                        field.SetColorWhiteGreen2();
                    }

                    if (name.Contains("DPS_"))
                    {
                        field.SetColorWhiteBlue();
                    }

                    // Builds the header text. For example, "DR_RI_Load" becomes "DR_Load" and then
                    // "DR Load".
                    name = name.Replace("RI_", "");
                    name = name.Replace("_", " ");

                    field.SetName(name);

                    field.SetColumnWidth(defaultWidth / 6.0);
                }
            }

            // Itemized shows one row per circuit rather than merging rows with equal values.
            definition.IsItemized = true;

            // Rows are grouped by panel name with a header per panel, then sorted by circuit
            // number inside each group.
            var scheduleField1 = new ScheduleSortGroupField(ScheduleFieldPanel.FieldId);
            scheduleField1.SortOrder = ScheduleSortOrder.Ascending;
            scheduleField1.ShowHeader = true;
            definition.AddSortGroupField(scheduleField1);

            var scheduleField2 = new ScheduleSortGroupField(ScheduleFieldCircuit.FieldId);
            scheduleField2.SortOrder = ScheduleSortOrder.Ascending;
            definition.AddSortGroupField(scheduleField2);

            // Rows are filtered on the panel-param field, which is then hidden, so the filter
            // still applies but the column is not shown.
            definition.AddFilter(new ScheduleFilter(ScheduleFieldKeepInPanel.FieldId,
                            ScheduleFilterType.Equal, 6));

            ScheduleFieldKeepInPanel.SetHidden();
        }
        /// <summary>
        /// Copies values from one circuit element to every instance drawn for it. Each instance
        /// gets its own two transactions.
        /// </summary>
        public void UpdateElementParameters(IList<FamilyInstance> instances, Element circuit)
        {
            foreach (var instance in instances)
            {
                UpdateElementParameters(instance, circuit);
            }
        }
        /// <summary>
        /// Fills the element's instance and type parameters from readElement by parameter name in
        /// one transaction. A second transaction then writes fixed circuit values, so those
        /// overwrite any value from the first pass.
        /// </summary>
        private void UpdateElementParameters(Element element, Element readElement)
        {
            Document document = element.Document;

            Element elementType = null;
            // An element with no type gives InvalidElementId, and GetElement then returns null, so
            // only instance parameters are used.
            ElementId elementTypeId = element.GetTypeId();
            if (elementTypeId is not null)
                elementType = document.GetElement(elementTypeId);

            Dictionary<string, Parameter> nameParametes = null;
            // ElectricalSystem sources use their own name map. Other elements use the generic
            // parameter map.
            if (readElement is ElectricalSystem electricalSystem)
                nameParametes = UtilElectricalSystem.ParametersMapGetDictionaryElectrical(electricalSystem);
            else
                nameParametes = UtilParameter.ParametersMapGetDictionary(readElement);

            var parameters = element.ParametersMap.Cast<Parameter>().ToList();
            if (elementType is not null)
                parameters.AddRange(elementType.ParametersMap.Cast<Parameter>().ToList());

            if (nameParametes is null) return;

            // The transaction is named after the element's runtime class name.
            using (Transaction transactionElement = new Transaction(document, element.GetType().Name))
            {
                transactionElement.Start();

                #region Update Parameters from ParametersMap

                foreach (var parameter in parameters)
                {
                    string name = parameter.Definition.Name;

                    // A name that matches is copied directly. Any other parameter is tested as a
                    // wire-size setting, which changes it only when its name fits that pattern.
                    if (nameParametes.TryGetValue(name, out var nameParameter))
                    {
                        UtilParameter.SetParameter(parameter, nameParameter);
                    }
                    else
                    {
                        SetElectricParameterWireSize(parameter, nameParametes);
                    }
                }

                #endregion

                transactionElement.Commit();
            }

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Special Cases from Electrical Circuit");
                foreach (var parameter in parameters)
                {
                    SetElectricParameterElectricalSystem(parameter, readElement);
                }
                transaction.Commit();
            }
        }
        /// <summary>
        /// RegexHasParenteses splits the parameter name into a setting word and a lookup name. A
        /// value is written only when the setting word is not empty, the lookup name maps to the
        /// circuit's wire-size built-in parameter on an ElectricalSystem, and the word is one of
        /// hot/fase, neutral/neutro or ground/terra.
        /// </summary>
        private void SetElectricParameterWireSize(Parameter parameter, Dictionary<string, Parameter> nameParametes)
        {
            var nameText = "";
            string nameSetting = UtilStringExpression.RegexHasParenteses(parameter.Definition.Name, out nameText);
            {
                BuiltInParameter builtInParameter = BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_SIZE_PARAM;
                if (nameSetting != "")
                {
                    if (nameParametes.TryGetValue(nameText, out var parameterNameText))
                    {
                        if (parameterNameText.Definition is InternalDefinition definition)
                        {
                            if (definition.BuiltInParameter.Equals(builtInParameter))
                            {
                                if (parameterNameText.Element is ElectricalSystem electricalSystem)
                                {
                                    var wireSizeHot = UtilElectricalSystem.GetWireSizeHot(electricalSystem);
                                    var wireSizeHotD = UtilString.ToDouble(wireSizeHot);
                                    var wireSizeNeutral = UtilElectricalSystem.GetWireSizeNeutral(electricalSystem);
                                    var wireSizeNeutralD = UtilString.ToDouble(wireSizeNeutral);
                                    var wireSizeGround = UtilElectricalSystem.GetWireSizeGround(electricalSystem);
                                    var wireSizeGroundD = UtilString.ToDouble(wireSizeGround);

                                    string wireSizeValue = "";
                                    double wireSizeValueD = 0;
                                    // The word match is exact and case-sensitive, so "Hot" falls
                                    // to the else branch and nothing is written.
                                    if (nameSetting.Equals("hot") || nameSetting.Equals("fase"))
                                    {
                                        wireSizeValue = wireSizeHot;
                                        wireSizeValueD = wireSizeHotD;
                                    }
                                    else if (nameSetting.Equals("neutral") || nameSetting.Equals("neutro"))
                                    {
                                        wireSizeValue = wireSizeNeutral;
                                        wireSizeValueD = wireSizeNeutralD;
                                        // The neutral text is blanked when it equals the hot size.
                                        // For example, hot "2.5" and neutral "2.5" give "", but a
                                        // Double parameter still gets 2.5 because the number is
                                        // not cleared.
                                        if (wireSizeHot == wireSizeValue) wireSizeValue = "";
                                    }
                                    else if (nameSetting.Equals("ground") || nameSetting.Equals("terra"))
                                    {
                                        wireSizeValue = wireSizeGround;
                                        wireSizeValueD = wireSizeGroundD;
                                        if (wireSizeHot == wireSizeValue) wireSizeValue = "";
                                    }
                                    else
                                    {
                                        // An unknown setting word leaves the parameter unchanged.
                                        return;
                                    }

                                    // Only String and Double parameters are written. Integer and
                                    // ElementId parameters are skipped.
                                    if (parameter.StorageType == StorageType.String)
                                    {
                                        parameter.Set(wireSizeValue);
                                    }
                                    else if (parameter.StorageType == StorageType.Double)
                                    {
                                        parameter.Set(wireSizeValueD);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets parameters by fixed English names from the circuit. Each if is independent, and a
        /// wrong storage type leaves the parameter as it was. Non-circuit sources change nothing.
        /// </summary>
        private void SetElectricParameterElectricalSystem(Parameter parameter, Element readElement)
        {
            string definitionName = parameter.Definition.Name;
            if (readElement is ElectricalSystem electricalSystem)
            {
                if (definitionName.Equals("Phase Label"))
                {
                    string StringValue = UtilElectricalSystem.PhaseLabel(electricalSystem);
                    if (parameter.StorageType == StorageType.String)
                    {
                        parameter.Set(StringValue);
                    }
                }

                if (definitionName.Equals("Panel Name"))
                {
                    string StringValue = UtilElectricalSystem.GetPanelName(electricalSystem);
                    if (parameter.StorageType == StorageType.String)
                    {
                        parameter.Set(StringValue);
                    }
                }

                if (definitionName.Equals("Circuit Name"))
                {
                    string StringValue = UtilElectricalSystem.GetCircuitName(electricalSystem);
                    if (parameter.StorageType == StorageType.String)
                    {
                        parameter.Set(StringValue);
                    }
                }

                if (definitionName.Equals("Circuit Number"))
                {
                    string StringValue = electricalSystem.CircuitNumber;
                    if (parameter.StorageType == StorageType.String)
                    {
                        parameter.Set(StringValue);
                    }
                }

                if (definitionName.Equals("Load Name"))
                {
                    string StringValue = electricalSystem.LoadName;
                    if (parameter.StorageType == StorageType.String)
                    {
                        parameter.Set(StringValue);
                    }
                }

                if (definitionName.Equals("Apparent Load"))
                {
                    var DoubleValue = electricalSystem.ApparentLoad;
                    // A zero or negative load leaves the previous value in place.
                    if (DoubleValue > 0)
                    {
                        if (parameter.StorageType == StorageType.String)
                        {
                            // String targets get the load formatted with the document's apparent
                            // power units, while Double targets get the raw internal value.
                            var Value = UnitFormatUtils.Format(readElement.Document.GetUnits(), SpecTypeId.ApparentPower, DoubleValue, false);
                            parameter.Set(Value);
                        }
                        else if (parameter.StorageType == StorageType.Double)
                        {
                            parameter.Set(DoubleValue);
                        }
                    }
                }

                // Both names take the circuit's pole count, and only on Integer parameters.
                if (definitionName.Equals("# of Hot Conductors") || definitionName.Equals("Number of Poles"))
                {
                    if (parameter.StorageType == StorageType.Integer)
                    {
                        var IntegerValue = electricalSystem.PolesNumber;
                        parameter.Set(IntegerValue);
                    }
                }
                if (definitionName.Equals("# of Neutral Conductors"))
                {
                    if (parameter.StorageType == StorageType.Integer)
                    {
                        // Any count above zero is stored as 1, for example 2 neutrals give 1.
                        var IntegerValue = electricalSystem.GetNeutralConductorsNumber() > 0 ? 1 : 0;
                        parameter.Set(IntegerValue);
                    }
                }
                if (definitionName.Equals("# of Ground Conductors"))
                {
                    if (parameter.StorageType == StorageType.Integer)
                    {
                        // Written only when the circuit has no ground parameter, and then set to
                        // 0. Otherwise the value copied in the first pass stays.
                        if (!electricalSystem.HasGroundParameter())
                        {
                            parameter.Set(0);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects tab-separated text rows about the element's parameters under a header line:
        /// built-in id, storage type, English label, local label and element class.
        /// </summary>
        public void CopyParametersMap(Element element)
        {
            List<BuiltInParameter> builtInParameters = new List<BuiltInParameter>
            {
                BuiltInParameter.RBS_ELEC_NEUTRAL_WIRE_0_ANY_SIZE,
                BuiltInParameter.RBS_ELEC_WIRE_SIZE_PARAM,
                BuiltInParameter.RBS_ELEC_GROUND_WIRE_0_ANY_SIZE,
                BuiltInParameter.RBS_ELEC_WIRE_SIZE_PARAM
            };

            List<Parameter> parameters = new List<Parameter>();
            foreach (var builtInParameter in builtInParameters)
            {
                var parameter = element.get_Parameter(builtInParameter);
                if (parameter is not null)
                    parameters.Add(parameter);
            }

            // Rows from ParametersMap come first, then rows from the listed built-in parameters
            // that the element has.
            string sb = "";
            sb += "BuiltInParameter\tStorageType\tName\tNameBr\tType\n";

            foreach (var pair in element.ParametersMap.Cast<Parameter>())
            {
                Definition definition = pair.Definition;

                if (definition is InternalDefinition internalDefinition)
                {
                    BuiltInParameter builtInParameter = internalDefinition.BuiltInParameter;
                    var name = "";
                    var nameFamilyLanguage = "";
                    // Non-built-in parameters use their definition name and leave the local label
                    // empty.
                    if (builtInParameter.Equals(BuiltInParameter.INVALID))
                    {
                        name = definition.Name;
                        sb += $"{builtInParameter}\t{pair.StorageType}\t{name}\t{nameFamilyLanguage}\t{element.GetType().Name}\n";
                    }
                    else
                    {
                        name = LabelUtils.GetLabelFor(builtInParameter, LanguageType.English_USA);
                        nameFamilyLanguage = LabelUtils.GetLabelFor(builtInParameter);
                        sb += $"{builtInParameter}\t{pair.StorageType}\t{name}\t{nameFamilyLanguage}\t{element.GetType().Name}\n";
                    }
                }
            }

            foreach (var parameter in parameters)
            {
                Definition definition = parameter.Definition;

                if (definition is InternalDefinition internalDefinition)
                {
                    BuiltInParameter builtInParameter = internalDefinition.BuiltInParameter;
                    var name = "";
                    var nameFamilyLanguage = "";
                    if (builtInParameter.Equals(BuiltInParameter.INVALID))
                    {
                        name = definition.Name;
                        sb += $"{builtInParameter}\t{parameter.StorageType}\t{name}\t{nameFamilyLanguage}\t{element.GetType().Name}\n";
                    }
                    else
                    {
                        name = LabelUtils.GetLabelFor(builtInParameter, LanguageType.English_USA);
                        nameFamilyLanguage = LabelUtils.GetLabelFor(builtInParameter);
                        sb += $"{builtInParameter}\t{parameter.StorageType}\t{name}\t{nameFamilyLanguage}\t{element.GetType().Name}\n";
                    }
                }
            }
        }
        /// <summary>
        /// Maps parameter names to parameters. Keys are the definition name for non-built-in
        /// parameters, and both the English and Brazilian Portuguese labels for built-in ones. Only
        /// InternalDefinition parameters are included.
        /// </summary>
        public Dictionary<string, Parameter> GetDictionaryParametersMap(Element element)
        {
            Dictionary<string, Parameter> dictionary = new Dictionary<string, Parameter>();
            foreach (var pair in element.ParametersMap.Cast<Parameter>())
            {
                Definition definition = pair.Definition;

                if (definition is InternalDefinition internalDefinition)
                {
                    BuiltInParameter builtInParameter = internalDefinition.BuiltInParameter;
                    var name = "";
                    if (builtInParameter.Equals(BuiltInParameter.INVALID))
                    {
                        name = definition.Name;
                        // The first parameter with a name wins, and later duplicates are skipped
                        // instead of throwing.
                        if (!dictionary.ContainsKey(name)) dictionary.Add(name, pair);

                    }
                    else
                    {
                        name = LabelUtils.GetLabelFor(builtInParameter, LanguageType.English_USA);
                        if (!dictionary.ContainsKey(name)) dictionary.Add(name, pair);

                        // When the Portuguese label equals the English one, ContainsKey skips the
                        // second add.
                        name = LabelUtils.GetLabelFor(builtInParameter, LanguageType.Brazilian_Portuguese);
                        if (!dictionary.ContainsKey(name)) dictionary.Add(name, pair);
                    }
                }
            }
            return dictionary;
        }
    }
}
