/*
 * Builds per-panel wiring diagrams in the open Revit project and keeps electrical circuit
 * parameters and a circuit schedule up to date. The interactive path first collects the power
 * panels and their circuits. It then updates circuit parameters and the schedule in one
 * transaction, loads the diagram families and asks the user which panels to draw. For each chosen
 * panel it draws that panel's views in a transaction group and copies each circuit's parameter
 * values onto the instances drawn for it. Both the panel lookup and the parameter copying match
 * parameters by their display names.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Extensions.Parameters;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.Circuit;
using zalrator.WireInConduit.Revit.Extensions;
using zalrator.WireInConduit.Revit.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Diagram
{
    /// <summary>
    /// Holds only the UI application, so every entry point reads the document that is active at the
    /// moment of the call, not one captured earlier.
    /// </summary>
    internal class DiagramController
    {
        /// <summary>
        /// Source of the active document and the target for switching the active view once drawing
        /// is done.
        /// </summary>
        private UIApplication uiapp;

        public DiagramController(UIApplication _uiapp)
        {
            uiapp = _uiapp;
        }

        /// <summary>
        /// Removes, in a single transaction, the shared parameter element for each name returned by
        /// GetDiagramUnitParameters.
        /// </summary>
        public void ExecuteDeleteParameters()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            using (var t = new Transaction(doc, "Delete Parameters"))
            {
                t.Start();
                foreach (var parameter in Parameters.GetDiagramUnitParameters())
                {
                    UtilSharedParameter.DeleteSharedParameterElement(doc, parameter.Name);
                }
                t.Commit();
            }
        }

        /// <summary>
        /// The guards run in order: family documents and the Api.CheckIsNotFull case return before
        /// electrical settings are touched. Only a project that passes both gets the electrical
        /// setup and the panel dialog.
        /// </summary>
        public void Execute()
        {
            var doc = uiapp.ActiveUIDocument.Document;
            if (doc.IsFamilyDocument) return;

            if (Api.CheckIsNotFull) return;

            UtilElectricalUnits.EnsureElectricalEnabled(doc);

            ExecuteUIDiagram();
        }

        /// <summary>
        /// The panel list is built before anything is changed, so a project without power panels
        /// gets a message and no transaction at all.
        /// </summary>
        private void ExecuteUIDiagram()
        {
            Document doc = uiapp.ActiveUIDocument.Document;

            var electricalPanelIds = GetPanelElectricalSystem(doc).Keys.ToList();
            if (!electricalPanelIds.Any())
            {
                Log.Show("Panel is not found!", "https://support.example", false);
                return;
            }
            // Parameters and the schedule are prepared before the dialog opens, so they exist
            // whatever the user selects.
            UpdateParametesSchedule(doc);
            DiagramDesign.LoadAllFamilys(doc);
            var selectedItems = SelectElementView.ShowDialog(ElementStringModel.Convert(doc, electricalPanelIds), "Select Panel");
            // The selected rows are mapped back to element ids, which Execute matches against the
            // panel dictionary it rebuilds itself.
            Execute(doc, selectedItems.Select(e => e.Element.Id).ToList());
        }
        /// <summary>
        /// Everything runs inside one transaction: shared parameters are added first, each panel's
        /// non-empty circuit list is then updated, and the schedule is created last when requested.
        /// The schedule step creates elements, so it has to stay inside this transaction. Pass
        /// createViewSchedule as false to refresh values without creating a schedule.
        /// </summary>
        public void UpdateParametesSchedule(Document document, bool createViewSchedule = true)
        {
            using (var t = new Transaction(document, "Circuit Parameters"))
            {
                t.Start();
                AddSharedElectricalParameters(document);
                foreach (var panel in GetPanelElectricalSystem(document))
                {
                    List<ElectricalSystem> circuits = panel.Value;
                    if(circuits.Any())
                    {
                        Parameters.UpdateElectricalSystems(circuits);
                    }
                }
                if (createViewSchedule)
                {
                    ViewScheduleCreateElectricalCircuit(document);
                }
                t.Commit();
            }
        }
        /// <summary>
        /// Execute Diagram
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="baseEquipamentIds"></param>
        public void Execute(Document doc, List<ElementId> baseEquipamentIds)
        {
            // A null list, an empty list or a family document ends the call before any families
            // are loaded.
            if (baseEquipamentIds == null) return;
            if (baseEquipamentIds.Count == 0) return;
            if (doc.IsFamilyDocument) return;

            DiagramDesign.LoadAllFamilys(doc);

            // Holds the last view drawn, across all panels, so only the final view becomes active
            // when the loop ends.
            View viewUpdated = null;
            var panelDictionary = GetPanelElectricalSystem(doc);
            // The updater is created with the number of panels, but Update is called once per
            // drawn view. When it reports closed, the remaining panels are skipped, and panels
            // already drawn keep their changes.
            using (var updater = new zalrator.WireInConduit.Extensions.UpdaterDisposable("Diagram", baseEquipamentIds.Count()))
            {
                foreach (var baseEquipamentId in baseEquipamentIds)
                {
                    if (updater.IsClosed()) break;

                    // Ids that are not keys of the dictionary are skipped silently. These are
                    // elements with no power circuits attached, or whose lowest-slot circuit is
                    // not a power circuit.
                    if (panelDictionary.TryGetValue(baseEquipamentId, out List<ElectricalSystem> circuits))
                    {
                        // Every view and every per-instance parameter transaction for one panel
                        // goes into this group. Assimilate merges them into one undo step named
                        // after the panel.
                        using (TransactionGroup group = new TransactionGroup(doc))
                        {
                            group.Start("Diagram " + doc.GetElement(baseEquipamentId).Name);

                            var views = DiagramDesign.PanelViews(doc, baseEquipamentId);

                            foreach (var view in views)
                            {
                                viewUpdated = view;
                                // The returned map links each circuit to the family instances
                                // drawn for it in this view. Their parameters are filled after the
                                // drawing step so that the instances already exist.
                                var instanceDictionary = DiagramDesign.CreatePanel(doc, viewUpdated, baseEquipamentId, circuits);
                                foreach (var keyValue in instanceDictionary)
                                {
                                    var instances = keyValue.Value;
                                    var circuit = keyValue.Key;
                                    UpdateElementParameters(instances, circuit);
                                }
                                updater.Update();
                            }
                            group.Assimilate();
                        };
                    }
                }
            }
            // The view is switched only after the updater is disposed and all transaction groups
            // are closed, and only if at least one view was drawn.
            if (viewUpdated is not null)
            {
                uiapp.ActiveUIDocument.ActiveView = viewUpdated;
            }
        }

        /// <summary>
        /// Maps each panel id to its circuits in StartSlot order. Circuits from GetElectricalSystem
        /// and internal circuits are merged and sorted first. GroupBy keeps that order inside each
        /// group, so a panel with circuits in slots 5, 1 and 3 gets the list 1, 3, 5. If
        /// GetElectricalSystem returns no circuits, the result is empty and internal circuits are
        /// not consulted.
        /// </summary>
        private Dictionary<ElementId, List<ElectricalSystem>> GetPanelElectricalSystem(Document document)
        {
            Dictionary<ElementId, List<ElectricalSystem>> dictionary = new Dictionary<ElementId, List<ElectricalSystem>>();
            var ELECTRICAL_POWER = ElectricalSystemType.PowerCircuit;
            List<ElectricalSystem> circuits = UtilElectricalSystem.GetElectricalSystem(document);
            if (circuits.Count == 0) return dictionary;
            circuits.AddRange(UtilElectricalSystem.GetElectricalInternalCircuits(document));
            circuits = circuits.OrderBy(e => e.StartSlot).ToList();



            dictionary = circuits
                .GroupBy(e =>
                {
                    // Circuits with no base equipment are collected under InvalidElementId so that
                    // the next step can drop them as a group.
                    FamilyInstance baseEquipament = e.BaseEquipment;
                    if (baseEquipament is not null)
                        return baseEquipament.Id;
                    return ElementId.InvalidElementId;
                })
                .ToDictionary(f => f.Key, f => f.ToList());

            dictionary = dictionary
                .Where(p => !p.Key.Equals(ElementId.InvalidElementId))
                .ToDictionary(i => i.Key, i => i.Value);

            // A panel is kept only when its first circuit, the one with the lowest StartSlot, is a
            // power circuit. Every group holds at least one circuit, so First() always has an
            // element.
            dictionary = dictionary
                .Where(p => p.Value.First().SystemType.Equals(ELECTRICAL_POWER))
                .ToDictionary(i => i.Key, i => i.Value);
            return dictionary;
        }

        /// <summary>
        /// Must run inside an open transaction, because it adds parameters and writes to every
        /// circuit. Wire types are corrected before the parameter update, so the update sees the
        /// corrected wire type.
        /// </summary>
        public void AddSharedElectricalParameters(Document document)
        {
            Parameters.AddElectricalSystemParameters(document);

            // Read but not used further in this method.
            ElectricalSetting electricalSetting = document.Settings.ElectricalSetting;

            var circuits = UtilElectricalSystem.GetElectricalSystem(document);
            foreach (var item in circuits)
            {
                item.UpdateWireTypeWhenIsNotValid();
                Parameters.UpdateElectricalSystem(item);
            }
        }


        /// <summary>
        /// Creates the circuit schedule only when no ViewSchedule with the composed name exists
        /// yet, so repeated runs leave an existing schedule, and any edits to it, unchanged.
        /// </summary>
        private void ViewScheduleCreateElectricalCircuit(Document doc)
        {
            string tableName = UtilFamily.GetCategoryName(doc, BuiltInCategory.OST_ElectricalCircuit);
            var categoryId = new ElementId(BuiltInCategory.OST_ElectricalCircuit);

            // The name combines a fixed prefix with the category name returned by GetCategoryName.
            // For example, a category name of "Electrical Circuits" gives "WireInConduit Diagram
            // Electrical Circuits".
            tableName = "WireInConduit Diagram " + tableName;
            var scheduleByName = new FilteredElementCollector(doc)
                .OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>()
                .Where(e => e.Name.Equals(tableName))
                .FirstOrDefault();
            if(scheduleByName is not null)
            {
                return;
            }

            // Base column width; wire type and wire size get m / 2 = 50, and each diagram unit
            // column gets m / 6 ≈ 16.67.
            double m = 100;
            var viewSchedule = ViewSchedule.CreateSchedule(doc, categoryId);
            viewSchedule.Name = tableName;
            var headerFooterText = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
            // The default text note type is applied to body and header only when the schedule
            // accepts it; otherwise the schedule keeps its own text types.
            if(viewSchedule.IsValidTextTypeId(headerFooterText))
            {
                viewSchedule.BodyTextTypeId = headerFooterText;
                viewSchedule.HeaderTextTypeId = headerFooterText;
            }

            ScheduleDefinition definition = viewSchedule.Definition;
            // The panel and circuit number fields are kept in variables because the sort fields
            // are built from their FieldIds further down.
            ScheduleField fieldPNLName = definition.
                        AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_PANEL_PARAM), "").
                        SetColor(null);
            ScheduleField fieldCircuitNumber = definition.
                        AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER), "").
                        SetColor(null);
            // This field is added only so the filter below can use it, and it is hidden at the end
            // of the method.
            ScheduleField fieldSystemType = definition.
                        AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_TYPE), "").
                        SetColor(null);

            definition.
                        AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_NEUTRALS_PARAM), "").
                        SetColorWhiteRed();
            definition.
                        AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_NUM_GROUNDS_PARAM), "").
                        SetColorWhiteRed();
            definition.
                        AddFieldName(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.RBS_ELEC_APPARENT_LOAD), "").
                        SetColorWhiteRed2().
                        SetTheUnit(UtilUnits.Current_A02);

            var builtInParameterWireType = BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_TYPE_PARAM;
            var builtInParameterWireSize = BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_SIZE_PARAM;

            definition.
                        AddFieldName(ScheduleFieldType.Instance, new ElementId(builtInParameterWireType), "").
                        SetColorWhiteYellow().
                        SetColumnWidth(m / 2);

            definition.
                        AddFieldName(ScheduleFieldType.Instance, new ElementId(builtInParameterWireSize), "").
                        SetColorWhiteYellow2().
                        SetColumnWidth(m / 2);

            // The unit parameters are looked up on a sample circuit instance to get their
            // parameter ids. A name with no matching parameter on that instance gets no column.
            var element = UtilFamily.GetInstance(doc, BuiltInCategory.OST_ElectricalCircuit);
            foreach (var unit in Parameters.GetDiagramUnitParameters())
            {
                var parameter = element.LookupParameter(unit.Name);
                if(parameter != null)
                {
                    var fieldSchedule = definition
                    .AddFieldName(ScheduleFieldType.Instance, parameter.Id, "");

                    fieldSchedule.SetTheUnit(unit.UnitSymbol);

                    var parameterName = unit.Name;
                    // These checks are not exclusive, and they run in order. A name containing
                    // DR_DI_ also contains DI_ and DR_, so it passes through all three colour
                    // calls, and the DR_DI_ call is applied last.
                    if (parameterName.Contains("DI_")) fieldSchedule.SetColorWhiteRed();
                    if (parameterName.Contains("DR_")) fieldSchedule.SetColorWhiteGreen();
                    if (parameterName.Contains("DR_DI_")) fieldSchedule.SetColorWhiteGreen2();
                    if (parameterName.Contains("DPS_")) fieldSchedule.SetColorWhiteBlue();

                    // The header text drops every RI_ and turns underscores into spaces. For
                    // example, RI_DI_Load becomes DI_Load and then "DI Load".
                    parameterName = parameterName.Replace("RI_", "");
                    parameterName = parameterName.Replace("_", " ");
                    fieldSchedule.SetName(parameterName);
                    fieldSchedule.SetColumnWidth(m / 6);
                }
            }

            // let's itemize our panel schedule.
            // this means we want every circuit as it's own line.
            definition.IsItemized = true;

            // Rows are grouped by panel name with a header per group, then ordered by circuit
            // number inside each group.
            ScheduleSortGroupField sort = new ScheduleSortGroupField(fieldPNLName.FieldId);
            sort.SortOrder = ScheduleSortOrder.Ascending;
            sort.ShowHeader = true;
            definition.AddSortGroupField(sort);

            ScheduleSortGroupField sort2 = new ScheduleSortGroupField(fieldCircuitNumber.FieldId);
            sort2.SortOrder = ScheduleSortOrder.Ascending;
            definition.AddSortGroupField(sort2);

            // now we also apply a filter so only the power circuits will show
            ScheduleFilter filter = new ScheduleFilter(fieldSystemType.FieldId, ScheduleFilterType.Equal, 6);
            definition.AddFilter(filter);
            fieldSystemType.SetHidden();
        }
        #region zalrator

        /// <summary>
        /// Copies one circuit's values onto each instance drawn for it. Each instance gets its own
        /// transaction, so the caller must not hold an open Transaction, only a TransactionGroup if
        /// grouping is wanted.
        /// </summary>
        public void UpdateElementParameters(IList<FamilyInstance> instances, Element circuit)
        {
            foreach (var instance in instances)
            {
                UpdateElementParameters(instance, circuit);
            }
        }

        /// <summary>
        /// Collects the parameters of the instance and of its type into one target list. It then
        /// looks up each target parameter by name in a map built from the source element.
        /// Electrical systems use the circuit-specific map, and other elements use the generic one.
        /// </summary>
        private void UpdateElementParameters(Element element, Element readElement)
        {
            Document doc = element.Document;
            Element diagramElement = null;
            ElementId typeId = element.GetTypeId();
            if (typeId != null) diagramElement = doc.GetElement(typeId);

            Dictionary<string, Parameter> dictParametesElemento = null;
            var circuit = readElement as ElectricalSystem;
            if (circuit is not null)
            {
                dictParametesElemento = circuit.ParametersMapGetDictionaryElectrical();
            }
            else
            {
                dictParametesElemento = UtilParameter.ParametersMapGetDictionary(readElement);
            }
            List<Parameter> parametersList = new List<Parameter>();
            parametersList.AddRange(element.ParametersMap.Cast<Parameter>().ToList());
            if (diagramElement != null)
            {

                parametersList.AddRange(diagramElement.ParametersMap.Cast<Parameter>().ToList());
            }

            // The transaction is opened only after a source map exists, so nothing is written when
            // no map could be built.
            if (dictParametesElemento is null) return;

            using (Transaction transaction = new Transaction(doc, element.GetType().Name))
            {
                transaction.Start();

                // For each target parameter, a name found in the source map copies the value
                // directly. Otherwise the name is tried as a wire-size expression. The
                // circuit-specific setters run afterwards for every parameter, so their values
                // replace anything copied under the same names.
                foreach (Parameter size_parameter in parametersList)
                {
                    string name = size_parameter.Definition.Name;
                    if (dictParametesElemento.TryGetValue(name, out Parameter parameter))
                    {
                        UtilParameter.SetParameter(size_parameter, parameter);
                    }
                    else
                    {
                        SetElectricParameterWireSize(size_parameter, dictParametesElemento);
                    }
                    SetElectricParameterElectricalSystem(size_parameter, readElement);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Fills a target parameter whose name carries a conductor kind together with the name of a
        /// source parameter. RegexHasParenteses returns the kind, and its out value is used to look
        /// up the source. The source must be the built-in wire size parameter of an
        /// ElectricalSystem; otherwise nothing is set. If the kind is empty or is not one of the
        /// listed words, the method returns without writing.
        /// </summary>
        private void SetElectricParameterWireSize(Parameter parameter, Dictionary<string, Parameter> nameParametes)
        {
            string parameterReplace = "";
            string parameterName = UtilStringExpression.RegexHasParenteses(parameter.Definition.Name, out parameterReplace);
            var WireSizePower = BuiltInParameter.RBS_ELEC_CIRCUIT_WIRE_SIZE_PARAM;
            if (parameterName != "")
            {
                Parameter parameterSearch = null;
                if (nameParametes.TryGetValue(parameterReplace, out parameterSearch))
                {
                    if (parameterSearch.Definition is InternalDefinition definition0)
                    {
                        if (definition0.BuiltInParameter.Equals(WireSizePower))
                        {
                            if (parameterSearch.Element is ElectricalSystem circuit0)
                            {
                                string valueWireSize = "";
                                double valueWireSizeDouble = 0;
                                string valueHot = circuit0.GetWireSizeHot();
                                double valueHotDouble = valueHot.ToDouble();
                                string valueNeutral = circuit0.GetWireSizeNeutral();
                                double valueNeutralDouble = valueNeutral.ToDouble();
                                string valueGround = circuit0.GetWireSizeGround();
                                double valueGroundDouble = valueGround.ToDouble();

                                if (parameterName.Equals("hot") || 
                                    parameterName.Equals("fase"))
                                {
                                    valueWireSize = valueHot;
                                    valueWireSizeDouble = valueHotDouble;

                                }
                                else if (parameterName.Equals("neutral") || 
                                    parameterName.Equals("neutro"))
                                {
                                    valueWireSize = valueNeutral;
                                    valueWireSizeDouble = valueNeutralDouble;

                                    // A neutral the same size as the hot conductor is shown as
                                    // blank text. For example, hot "10" and neutral "10" give ""
                                    // on a text parameter, while a number parameter still receives
                                    // the parsed neutral value.
                                    if (valueHot == valueNeutral)
                                    {
                                        valueWireSize = "";
                                    }
                                }
                                else if (parameterName.Equals("ground")
                                    || parameterName.Equals("terra"))
                                {
                                    valueWireSize = valueGround;
                                    valueWireSizeDouble = valueGroundDouble;

                                    // The ground follows the same rule as the neutral: its text is
                                    // blanked when it equals the hot size, and its numeric value
                                    // is still written.
                                    if (valueHot == valueGround)
                                    {
                                        valueWireSize = "";
                                    }
                                }
                                else
                                {
                                    return;
                                }

                                // Only text and number storage are written. Integer or ElementId
                                // parameters with a matching name are left as they are.
                                if (parameter.StorageType == StorageType.String)
                                    parameter.Set(valueWireSize);
                                else if (parameter.StorageType == StorageType.Double)
                                    parameter.Set(valueWireSizeDouble);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets a fixed set of English-named parameters from circuit values. It does nothing when
        /// the source element is not an ElectricalSystem. A value is written only when the target's
        /// storage type matches the value's type, and parameters with any other name are left
        /// unchanged.
        /// </summary>
        private void SetElectricParameterElectricalSystem(Parameter parameter, Element readElement)
        {
            string parameterName = parameter.Definition.Name;
            if (readElement is ElectricalSystem circuit)
            {
                if(parameterName.Equals("Phase Label"))
                {
                    string value = circuit.PhaseLabel();
                    if (parameter.StorageType == StorageType.String)
                        parameter.Set(value);
                }
                if (parameterName.Equals("Panel Name"))
                {
                    string value = circuit.GetPanelName();
                    if (parameter.StorageType == StorageType.String)
                        parameter.Set(value);
                }
                if (parameterName.Equals("Circuit Name"))
                {
                    string value = circuit.GetCircuitName();
                    if (parameter.StorageType == StorageType.String)
                        parameter.Set(value);
                }
                if(parameterName.Equals("Circuit Number"))
                {
                    string value = circuit.CircuitNumber;
                    if (parameter.StorageType == StorageType.String)
                        parameter.Set(value);
                }
                if (parameterName.Equals("Load Name"))
                {
                    string value = circuit.LoadName;
                    if (parameter.StorageType == StorageType.String)
                        parameter.Set(value);
                }

                // A load of zero or less leaves the parameter untouched. A positive load goes to
                // text parameters formatted with the document's apparent power units, and to
                // number parameters as the raw value.
                if (parameterName.Equals("Apparent Load"))
                {
                    double value = circuit.ApparentLoad;
                    if (value > 0)
                    {
                        if (parameter.StorageType == StorageType.String)
                        {
                            string formatValue = UnitFormatUtils.Format(readElement.Document.GetUnits(), SpecTypeId.ApparentPower, value, false);
                            parameter.Set(formatValue);
                        }
                        else if (parameter.StorageType == StorageType.Double)
                            parameter.Set(value);
                    }
                }
                if(parameterName.Equals("# of Neutral Conductors"))
                {
                    if (parameter.StorageType == StorageType.Integer)
                    {
                        parameter.Set(circuit.GetNeutralConductorsNumber());
                    }
                }
                // This parameter is only ever set to 0, and only when the circuit has no ground
                // parameter. In every other case it keeps the value copied earlier.
                if (parameterName.Equals("# of Ground Conductors"))
                {
                    if (parameter.StorageType == StorageType.Integer)
                    {
                        if(circuit.HasGroundParameter() is false)
                        {
                            parameter.Set(0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds tab-separated text with the header "BuiltInParameter, StorageType, Name, NameBr,
        /// Type". It adds one row per parameter in the element's ParametersMap whose definition is
        /// an InternalDefinition. It then adds rows for the listed built-in parameters that the
        /// element has, so a parameter can appear twice.
        /// </summary>
        public void CopyParametersMap(Element element)
        {
            var parameters = new List<BuiltInParameter>();
            parameters.Add(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER);
            parameters.Add(BuiltInParameter.RBS_ELEC_PHASE_LABEL);
            parameters.Add(BuiltInParameter.RBS_ELEC_PANELNAME);
            parameters.Add(BuiltInParameter.RBS_ELEC_PHASE_LABEL);
            var list = new List<Parameter>();
            foreach (var bip in parameters)
            {
                var parameter = element.get_Parameter(bip);
                if (parameter is not null)
                {
                    list.Add(parameter);
                }
            }
            string dataTable = "";


            dataTable += "BuiltInParameter\tStorageType\tName\tNameBr\tType\n";
            foreach (Parameter parameter in element.ParametersMap)
            {
                var definition = parameter.Definition;
                if (definition is InternalDefinition defBind)
                {
                     
                    BuiltInParameter builtInParam = defBind.BuiltInParameter;
                    string name = "";
                    string nameBr = "";
                    // Parameters with no built-in id use their definition name and an empty
                    // NameBr; built-in ones take their labels in English and Brazilian Portuguese.
                    if (builtInParam.Equals(BuiltInParameter.INVALID))
                    {
                        name = definition.Name;
                        dataTable += $"{builtInParam}\t{parameter.StorageType}\t{name}\t{nameBr}\t{element.GetType().Name}\n";
                    }
                    else
                    {
                        name = LabelUtils.GetLabelFor(builtInParam, LanguageType.English_USA);
                        nameBr = LabelUtils.GetLabelFor(builtInParam, LanguageType.Brazilian_Portuguese);
                        dataTable += $"{builtInParam}\t{parameter.StorageType}\t{name}\t{nameBr}\t{element.GetType().Name}\n";
                    }
                }
            }
            foreach (Parameter parameter in list)
            {
                var definition = parameter.Definition;
                if (definition is InternalDefinition defBind)
                {
                    BuiltInParameter builtInParam = defBind.BuiltInParameter;
                    string name = "";
                    string nameBr = "";
                    if (builtInParam.Equals(BuiltInParameter.INVALID))
                    {
                        name = definition.Name;
                        dataTable += $"{builtInParam}\t{parameter.StorageType}\t{name}\t{nameBr}\t{element.GetType().Name}\n";
                    }
                    else
                    {
                        name = LabelUtils.GetLabelFor(builtInParam, LanguageType.English_USA);
                        nameBr = LabelUtils.GetLabelFor(builtInParam, LanguageType.Brazilian_Portuguese);
                        dataTable += $"{builtInParam}\t{parameter.StorageType}\t{name}\t{nameBr}\t{element.GetType().Name}\n";
                    }
                }
            }
        }


        /// <summary>
        /// Maps parameter names to parameters so they can be looked up by label in either language.
        /// Built-in parameters are added under both their English and their Brazilian Portuguese
        /// label. Other parameters are added under their definition name, and only parameters whose
        /// Definition is an InternalDefinition are included.
        /// </summary>
        public Dictionary<string, Parameter> GetDictionaryParametersMap(Element element)
        {
            Dictionary<string, Parameter> dictionary = new Dictionary<string, Parameter>();
            foreach (Parameter parameter in element.ParametersMap)
            {
                var definition = parameter.Definition;
                if (definition is InternalDefinition defBind)
                {
                    BuiltInParameter builtInParam = defBind.BuiltInParameter;
                    string name = "";
                    if (builtInParam.Equals(BuiltInParameter.INVALID))
                    {
                        name = definition.Name;
                        // When two parameters share a name, the first one met in the ParametersMap
                        // keeps the key and later ones are ignored, so Add never meets a duplicate
                        // key.
                        if (!dictionary.ContainsKey(name))
                            dictionary.Add(name, parameter);
                    }
                    else
                    {
                        name = LabelUtils.GetLabelFor(builtInParam, LanguageType.English_USA);
                        if (!dictionary.ContainsKey(name))
                            dictionary.Add(name, parameter);

                        // The Portuguese label is added only if it is not already a key. If it
                        // equals the English label, the single entry from the English step stays
                        // in place.
                        name = LabelUtils.GetLabelFor(builtInParam, LanguageType.Brazilian_Portuguese);
                        if (!dictionary.ContainsKey(name))
                            dictionary.Add(name, parameter);
                    }
                }
            }
            return dictionary;
        }
        #endregion
    }
}
