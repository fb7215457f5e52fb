/*
 * Runs commands on the elements selected in the active Revit document. Each command first collects
 * the selected elements and their sub- and super-elements. The editing commands keep only elements
 * that have connectors. They then create, join or leave electrical circuits, tag elements in the
 * active view, or draw a panel and circuit diagram in a drafting view. Each editing command wraps
 * its work in a TransactionGroup that it assimilates into one undo step, and the helpers open and
 * commit their own Transactions inside that group. The only shared state is the stored
 * UIApplication, which is read again on every call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Extensions.Parameters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// Entry point for the circuit commands; each public method reads the current selection and
    /// document from the stored application when it is called.
    /// </summary>
    internal class CircuitController
    {
        /// <summary>
        /// Gives access to the active UI document, its selection and command posting; nothing about
        /// the document is stored between calls.
        /// </summary>
        private UIApplication uiapp;

        /// <summary>
        /// Stores the application as given, without checks; a null value only fails when a command
        /// first reads ActiveUIDocument.
        /// </summary>
        public CircuitController(UIApplication _uiapp)
        {
            this.uiapp = _uiapp;
        }

        /// <summary>
        /// Chooses one of three actions by counting how many of the collected elements already
        /// belong to an electrical system. Example with three elements: if all three are in
        /// systems, each is removed from them; if only one is, the others join that element's
        /// system; if none is, a new circuit is built from the first element and the rest join it.
        /// </summary>
        public void Execute()
        {
            Autodesk.Revit.DB.Document doc = uiapp.ActiveUIDocument.Document;

            // Sub- and super-elements are appended after each selected element, so an element
            // reached both directly and through another selection can appear twice in the list.
            var ids = uiapp.ActiveUIDocument.Selection.GetElementIds();
            List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();
            foreach (var id in ids)
            {
                var element = doc.GetElement(id);
                if (element != null)
                {
                    elements.Add(element);
                    foreach (var item in element.GetSubSuperElements())
                    {
                        elements.Add(item);
                    }
                }
            }

            //Filter Elements - Connector Domain
            elements = elements.Where(e => e.GetConnectorSelect().Any()).ToList();

            // When no element has connectors, the method returns before a transaction group is
            // opened, so the document is left untouched.
            if (elements.Count == 0)
                return;

            Log.WriteLine($"Elements: {elements.Count}");

            // Assimilate merges the Transactions committed by the helpers into a single undo
            // entry; a group that is disposed without being assimilated rolls those changes back.
            using (TransactionGroup group = new TransactionGroup(doc, GetType().Name))
            {
                group.Start();

                //Filter Elements - ElectricalSystem
                var hasElectricalSystem = elements.Where(e => e.GetConnectorElectricalElements().Any()).ToList();
                Log.WriteLine($"E {hasElectricalSystem.Count}");
                // Every element is already circuited, so the command works as a toggle and takes
                // each element out of every electrical system its connectors report.
                if (hasElectricalSystem.Count == elements.Count)
                {
                    foreach (var element in elements)
                    {
                        foreach (var conectorElement in element.GetConnectorElectricalElements())
                        {
                            if (conectorElement is ElectricalSystem electricalSystem)
                            {
                                RemoveElementFromCircuit(doc, element, electricalSystem);
                            }
                        }
                    }
                }
                else if (hasElectricalSystem.Any())
                {
                    // Mixed case: for each system found on an already circuited element, every
                    // element is offered to it. JoinElementFromCircuit ignores elements that
                    // already report a system, and TagElement skips elements that are already
                    // tagged, so repeated passes do not tag twice.
                    foreach (var hasElectrical in hasElectricalSystem)
                    {
                        foreach (var conectorElement in hasElectrical.GetConnectorElectricalElements())
                        {
                            if (conectorElement is ElectricalSystem electricalSystem)
                            {
                                Log.WriteLine(conectorElement.Name ?? "");
                                foreach (var item in elements)
                                {
                                    JoinElementFromCircuit(doc, item, electricalSystem);
                                    TagElement(doc, item);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No element is circuited yet, so the first element seeds a new circuit.
                    // Because that element then reports the system, JoinElementsFromCircuit
                    // filters it out and adds only the others.
                    var element = elements.First();
                    var electricalSystem = CreateElectricalSystem(doc, element);

                    JoinElementsFromCircuit(doc, elements, electricalSystem);
                    // Runs after the join so a circuit that got no panel during creation gets a
                    // second attempt at the nearest matching panel.
                    FindPanelAddToElementElectricalSystem(doc, element);

                    foreach (var item in elements)
                    {
                        TagElement(doc, item);
                    }
                }

                group.Assimilate();
            }
          
        }
        /// <summary>
        /// Removes every collected element from every electrical system it reports, whatever the
        /// state of the other selected elements, with one Transaction per element and system inside
        /// one undo step.
        /// </summary>
        public void ExecuteRemove()
        {
            Autodesk.Revit.DB.Document doc = uiapp.ActiveUIDocument.Document;

            var ids = uiapp.ActiveUIDocument.Selection.GetElementIds();
            List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();
            foreach (var id in ids)
            {
                var element = doc.GetElement(id);
                if (element != null)
                {
                    elements.Add(element);
                    foreach (var item in element.GetSubSuperElements())
                    {
                        elements.Add(item);
                    }
                }
            }

            //Filter Elements - Connector Domain
            elements = elements.Where(e => e.GetConnectorSelect().Any()).ToList();

            if (elements.Count == 0)
                return;

            Log.WriteLine($"{elements.Count}");

            using (TransactionGroup group = new TransactionGroup(doc, GetType().Name))
            {
                group.Start();
                foreach (var element in elements)
                {
                    Log.WriteLine($"{element.Id}");
                    foreach (var conectorElement in element.GetConnectorElectricalElements())
                    {
                        if (conectorElement is ElectricalSystem electricalSystem)
                        {
                            Log.WriteLine($"{conectorElement.Id} ElectricalSystem");
                            RemoveElementFromCircuit(doc, element, electricalSystem);
                        }
                    }
                }
                group.Assimilate();
            }
        }

        /// <summary>
        /// Tags each collected element that has connectors in the active view; elements that
        /// already carry a tag there are skipped by TagElement.
        /// </summary>
        public void ExecuteTag()
        {
            Autodesk.Revit.DB.Document doc = uiapp.ActiveUIDocument.Document;
            var activeView = doc.ActiveView;
            var ids = uiapp.ActiveUIDocument.Selection.GetElementIds();
            List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();
            foreach (var id in ids)
            {
                var element = doc.GetElement(id);
                if (element != null)
                {
                    elements.Add(element);
                    foreach (var item in element.GetSubSuperElements())
                    {
                        elements.Add(item);
                    }
                }
            }

            //Filter Elements - Connector Domain
            elements = elements.Where(e => e.GetConnectorSelect().Any()).ToList();

            if (elements.Count == 0)
                return;

            using (TransactionGroup group = new TransactionGroup(doc, GetType().Name))
            {
                group.Start();
                foreach (var element in elements)
                {
                    TagElement(doc, element);
                }
                group.Assimilate();
            }
        }

        /// <summary>
        /// Groups all electrical systems and internal circuits by the panel they are fed from, then
        /// draws one row per panel in a drafting view named Panel.
        /// </summary>
        public void PanelList()
        {
            Autodesk.Revit.DB.Document doc = uiapp.ActiveUIDocument.Document;
            var systemType = ElectricalSystemType.PowerCircuit;

            // The returned list must be a mutable List, because the internal circuits are appended
            // to it.
            var list = doc.GetElectricalSystem();
            list.AddRange(doc.GetElectricalInternalCircuits());
            if (list.Count == 0) return;

            var circuitPanel = list
                .GroupBy(e =>
                {
                    // Circuits without a panel all share the InvalidElementId key and are dropped
                    // by the next filter.
                    var element = e.BaseEquipment;
                    if (element != null)
                    {
                        return element.Id;
                    }
                    return ElementId.InvalidElementId;
                })
                .ToDictionary(f => f.Key, f => f.ToList());

            circuitPanel = circuitPanel
               .Where(p => p.Key.Equals(ElementId.InvalidElementId) == false)
               .ToDictionary(i => i.Key, i => i.Value);

            // Only the first circuit of each panel group is checked, so a group whose first
            // circuit is a power circuit keeps all of its circuits, whatever their type.
            circuitPanel = circuitPanel
               .Where(p => p.Value.First().SystemType.Equals(systemType))
               .ToDictionary(i => i.Key, i => i.Value);

            if (circuitPanel.Count == 0) return;

            using (TransactionGroup group = new TransactionGroup(doc, GetType().Name))
            {
                group.Start();
                // Lines and text notes are cleared from the view in their own committed
                // Transaction before drawing, so the view holds only what this run draws.
                View exportView = null;
                using (Transaction t = new Transaction(doc, this.GetType().Name))
                {
                    t.Start();
                    exportView = doc.CreateViewDraftingElectrical("Panel");
                    exportView.DeleteAll(BuiltInCategory.OST_Lines);
                    exportView.DeleteAll(BuiltInCategory.OST_TextNotes);
                    t.Commit();
                }
                // Row index, counted from 1 for the first panel, used as the Y coordinate of that
                // panel's circuits.
                int idx = 0;
                foreach (var pair in circuitPanel)
                {
                    idx++;
                    var panelId = pair.Key;
                    var circuitList = pair.Value;
                    Log.WriteLine($"{panelId}");
                    foreach (var circuit in circuitList)
                    {
                        // The value is 12 for circuits in the electrical-circuit category and 3
                        // otherwise; it is passed as the third argument to
                        // UtilCurve.CreatePolygon.
                        int lineId = 12;
                        if (!circuit.IsCategoryElectricalCircuit())
                        {
                            lineId = 3;
                        }
                        // Each circuit is drawn in its own Transaction inside the group.
                        using (Transaction t = new Transaction(doc, this.GetType().Name))
                        {
                            t.Start();

                            // The X coordinate comes from the circuit number and Y from the panel
                            // row. For example, circuit number 5 on the second panel sits at (5,
                            // 2, 0), with a line drawn to it from the origin, a polygon at that
                            // point and the circuit name as text.
                            XYZ position = new XYZ(circuit.CircuitNumber.ToInt(), idx, 0);
                            doc.Create.NewDetailCurve(exportView, UtilCurve.CreateCurve(XYZ.Zero, position));
                            doc.Create.NewDetailCurveArray(exportView, UtilCurve.CreatePolygon(position, 0.5, lineId, 0));
                            AddNewTextNote(exportView, position, circuit.GetCircuitName());

                            t.Commit();
                        }
                        Log.WriteLine('\t' + circuit.PanelName + '\t' + circuit.GetCircuitName());
                    }
                }

                group.Assimilate();
            }
        }

        /// <summary>
        /// Creates a centred, unrotated text note at textLoc in the given view, using the
        /// document's default text note type. The caller must already have a Transaction open,
        /// because TextNote.Create modifies the document.
        /// </summary>
        public TextNote AddNewTextNote(View view, XYZ textLoc, string text)
        {
            Autodesk.Revit.DB.Document doc = view.Document;
            ElementId defaultTextTypeId = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
            double noteWidth = 0.2;
            double minWidth = TextElement.GetMinimumAllowedWidth(doc, defaultTextTypeId);
            double maxWidth = TextElement.GetMaximumAllowedWidth(doc, defaultTextTypeId);
            if (noteWidth < minWidth)
            {
                noteWidth = minWidth;
            }
            else if (noteWidth > maxWidth)
            {
                noteWidth = maxWidth;
            }
            TextNoteOptions opts = new TextNoteOptions(defaultTextTypeId);
            opts.HorizontalAlignment = HorizontalTextAlignment.Center;
            opts.Rotation = 0;
            TextNote textNote = null;
            textNote = TextNote.Create(doc, view.Id, textLoc, text, opts);
            return textNote;
        }

        /// <summary>
        /// Deletes each generic annotation visible in the view. The ids are copied into a list
        /// first, so deleting does not disturb the collector. The caller must have a Transaction
        /// open.
        /// </summary>
        private void ViewDeleteAllGenericAnnotationElements(View view)
        {
            Autodesk.Revit.DB.Document doc = view.Document;
            // A collector built with a view id gathers only the elements visible in that view.
            var OST_GenericAnnotation = new FilteredElementCollector(doc, view.Id)
                .OfCategory(BuiltInCategory.OST_GenericAnnotation)
                .Cast<Element>()
                .ToList();

            foreach (var item in OST_GenericAnnotation)
            {
                doc.Delete(item.Id);
            }
        }

        /// <summary>
        /// Returns the id of a generic annotation family with the given name, loading it from
        /// filename when it is not yet in the document. Returns null when the file does not exist
        /// or the load gives no family.
        /// </summary>
        private ElementId GetOrLoadWireLengthFamily(string name, string filename)
        {
            Autodesk.Revit.DB.Document doc = uiapp.ActiveUIDocument.Document;
            Family family = doc.GetFamily(BuiltInCategory.OST_GenericAnnotation, name);
            if (family != null)
            {
                return family.Id;
            }

            if (File.Exists(filename))
            {
                // The load runs in its own Transaction, so this method must not be called while
                // another Transaction is open on the document.
                Transaction loadfamily = new Transaction(doc);
                loadfamily.Start("Load Family");
                // A failed load is swallowed and the Transaction is still committed; family stays
                // null and the method falls through to return null.
                try
                {
                    family = doc.LoadFamilyOverWrite(filename);
                }
                catch (Exception)
                {

                }
                loadfamily.Commit();

                if (family != null)
                {
                    return family.Id;
                }
            }

            return null;
        }

        /// <summary>
        /// Reports whether any IndependentTag in the active view belongs to the element. The tags
        /// are grouped by the value GetElementRunId returns for each tag's host, and element.Id is
        /// looked up among those keys. Tags without a host are grouped under InvalidElementId. The
        /// collector is rebuilt on every call.
        /// </summary>
        private bool HasTagElement(Element element)
        {
            Autodesk.Revit.DB.Document doc = element.Document;
            var view = doc.ActiveView;
            var elementIdTags = new FilteredElementCollector(doc, view.Id)
                .OfClass(typeof(IndependentTag))
                .Cast<IndependentTag>()
                .GroupBy(f =>
                {
                    var hostElement = f.GetHostElement();
                    if (hostElement != null)
                    {
                        return hostElement.GetElementRunId();
                    }
                    return ElementId.InvalidElementId;
                })
                .ToDictionary(f => f.Key, f => f.ToList());

            if (elementIdTags.ContainsKey(element.Id))
                return true;

            return false;
        }

        /// <summary>
        /// Places a category tag on the element in the active view unless it already has one there.
        /// The tag point starts at the centre of the element's bounding box in that view, or at its
        /// location point when the view gives no box.
        /// </summary>
        private void TagElement(Autodesk.Revit.DB.Document doc, Element element)
        {
            if (HasTagElement(element))
                return;

            var activeView = doc.ActiveView;
            var originalLocation = element.GetLocation();
            var location = originalLocation;
            var bb = element.get_BoundingBox(activeView);
            if (bb != null)
            {
                location = (bb.Max + bb.Min) / 2;
            }

            // The offset grows with the view scale and is turned from metres into Revit's internal
            // feet by dividing by 0.3048. At scale 100 it is 0.4 / 0.3048, about 1.31 ft; at scale
            // 50 it is 0.2 / 0.3048, about 0.66 ft.
            double heightOffset = 0.4;

            heightOffset *= (activeView.Scale / 100.0);
            heightOffset /= 0.3048; // feet 

            if (element is FamilyInstance == true)
            {
                FamilyInstance familyInstance = element as FamilyInstance;

                var locationFlatPoint = location;
                // Both points are flattened to Z = 0, so only their horizontal separation is
                // compared.
                locationFlatPoint -= new XYZ(0, 0, locationFlatPoint.Z);

                originalLocation -= new XYZ(0, 0, originalLocation.Z);

                // The tag is pushed along the instance's facing direction only when the box centre
                // lies more than 0.1 ft from the insertion point in plan; for instances centred on
                // their insertion point it stays at the centre.
                if (originalLocation.DistanceTo(locationFlatPoint) > 0.1)
                {
                    location += heightOffset * familyInstance.FacingOrientation;
                }
            }

            using (Transaction t = new Transaction(doc))
            {
                t.Start("ElementTag");
                // A failed tag creation is swallowed and the empty Transaction is still committed,
                // so the element simply stays untagged.
                try
                {
                    // The tag has no leader, is horizontal, and uses the tag type loaded for the
                    // element's category.
                    IndependentTag tag = IndependentTag.Create(doc, activeView.Id, new Reference(element), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, location);
                }
                catch
                {
                }
                t.Commit();
            }
        }

        /// <summary>
        /// Adds to the current selection the electrical and switch systems reached through the
        /// connectors of the selected elements and their sub- and super-elements. No connector
        /// filter is applied first, and no Transaction is used, because only the selection changes.
        /// </summary>
        public void SelectCircuits()
        {
            Autodesk.Revit.DB.Document doc = uiapp.ActiveUIDocument.Document;

            var ids = uiapp.ActiveUIDocument.Selection.GetElementIds();
            List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();
            foreach (var id in ids)
            {
                var element = doc.GetElement(id);
                if (element != null)
                {
                    elements.Add(element);
                    foreach (var item in element.GetSubSuperElements())
                    {
                        elements.Add(item);
                    }
                }
            }

            if (elements.Count == 0)
                return;

            var elementsCircuit = new List<Element>();
            foreach (var element in elements)
            {
                var elementConectors = element.GetConnectorElectricalElements();
                if (elementConectors.Any())
                {
                    elementsCircuit.AddRange(elementConectors);
                }
                var elementSwitch = element.GetConnectorSwitchElements();
                if (elementSwitch.Any())
                {
                    elementsCircuit.AddRange(elementSwitch);
                }

            }
            if (elementsCircuit.Any())
            {
                // System ids are deduplicated, so a circuit shared by several selected elements is
                // added once.
                var circuitsIdList = elementsCircuit.Select(e => e.Id).Distinct().ToList();

                var selectionIdList = uiapp.ActiveUIDocument.Selection.GetElementIds().ToList();
                Log.WriteLine($"Elements: {selectionIdList.Count} Circuits: {circuitsIdList.Count}");
                // The original selection is kept and the circuits are appended to it.
                selectionIdList.AddRange(circuitsIdList);
                uiapp.ActiveUIDocument.Selection.SetElementIds(selectionIdList);
            }
        }

        private void MoveElementFromCircuit(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Element element, ElectricalSystem electricalSystem)
        {
            using (Transaction t = new Transaction(doc, GetType().Name))
            {
                t.Start();

                FamilyInstance? baseEquipment = electricalSystem.BaseEquipment;

                t.CommitIgnoreFailure();
            }
        }

        /// <summary>
        /// Creates a circuit from the element's first connector, using that connector's system
        /// type, and then picks a panel for it. For power circuits, the connector's voltage
        /// parameter is tied to a temporary global parameter holding the same value while the
        /// circuit is created and the panel is chosen. It is untied afterwards, and then the global
        /// parameter is removed. All of this happens in one Transaction.
        /// </summary>
        private ElectricalSystem CreateElectricalSystem(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Element element)
        {
            ElectricalSystem electricalSystem = null;
            var connector = element.GetConnectorSelect().First();
            var systemType = element.GetConnectorSelect().First().ElectricalSystemType;

            using (Transaction t = new Transaction(doc, GetType().Name))
            {
                t.Start();


                var name = "ElectricalPotential_Temp";
                var globalParameterService = new GlobalParameterService();
                // The global parameter is created with value 0.0; for a power circuit that value
                // is replaced with the connector's voltage before the association.
                var globalParameter = globalParameterService.Create(doc,new GlobalParameterSetting()
                {
                    Name = name,
                    Type = ForgeParameterTypeId.ElectricalPotential,
                    Group = ForgeGroupTypeId.Electrical,
                    Value = 0.0
                });
                
                if(systemType == ElectricalSystemType.PowerCircuit)
                {
                    var parameter = connector.GetAssociatedParameter(BuiltInParameter.RBS_ELEC_VOLTAGE);
                    // The association is made only when the parameter belongs to a family instance
                    // and accepts global parameters; otherwise the circuit is created without it.
                    if(parameter.Element is FamilyInstance && parameter.CanBeAssociatedWithGlobalParameters())
                    {
                        doc.SetGlobalParameterDouble(name, parameter.AsDouble());
                        parameter.AssociateWithGlobalParameter(globalParameter.Id);
                    }
                }

                electricalSystem = ElectricalSystem.Create(connector, systemType);

                // Candidate panels are electrical equipment visible in the active view with a
                // connector of the same system type, ordered by distance from the element. The
                // nearest panel that SelectPanel accepts is kept; rejected panels throw and are
                // skipped. If none is accepted, the circuit is left without a panel.
                var familyList = new FilteredElementCollector(doc, doc.ActiveView.Id)
                    .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                    .Cast<FamilyInstance>()
                    .Where(e => e.GetConnectorSelect().Where(c => c.ElectricalSystemType.Equals(systemType)).Any())
                    .OrderBy(f => f.GetLocation().DistanceTo(element.GetLocation()))
                    .ToList();
                foreach (var family in familyList)
                {
                    try
                    {
                        electricalSystem.SelectPanel(family);
                        break;
                    }
                    catch
                    {
                    }
                }
                if (systemType == ElectricalSystemType.PowerCircuit)
                {
                    var parameter = connector.GetAssociatedParameter(BuiltInParameter.RBS_ELEC_VOLTAGE);
                    // The parameter is untied under the same conditions under which it was tied,
                    // and this happens before RemoveGlobalParameter, so the parameter is no longer
                    // bound when the global parameter is removed.
                    if(parameter.Element is FamilyInstance && parameter.CanBeAssociatedWithGlobalParameters())
                    {
                        parameter.DissociateFromGlobalParameter();
                    }
                }

                doc.RemoveGlobalParameter(name);

                t.Commit();
            }

            return electricalSystem;
        }

        /// <summary>
        /// Gives a panel to the element's circuit when it has none. It returns early when the first
        /// electrical element reported by the connectors is not an ElectricalSystem, or when a
        /// panel is already set.
        /// </summary>
        private void FindPanelAddToElementElectricalSystem(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Element element)
        {
            var electricalSystem = element
                .GetConnectorElectricalElements()
                .FirstOrDefault() as ElectricalSystem;

            if (electricalSystem == null)
                return;

            if (electricalSystem.BaseEquipment != null)
                return;

            var connector = element.GetConnectorSelect().First();
            var systemType = element.GetConnectorSelect().First().ElectricalSystemType;
            var elementBase = element;

            using (Transaction t = new Transaction(doc, GetType().Name))
            {
                t.Start();

                // Uses the same nearest-panel search as CreateElectricalSystem: panels are tried
                // in order of distance, and the first one SelectPanel accepts wins.
                var familyList = new FilteredElementCollector(doc, doc.ActiveView.Id)
                    .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                    .Cast<FamilyInstance>()
                    .Where(e => e.GetConnectorSelect().Where(c => c.ElectricalSystemType.Equals(systemType)).Any())
                    .OrderBy(f => f.GetLocation().DistanceTo(elementBase.GetLocation()))
                    .ToList();

                foreach (var family in familyList)
                {
                    try
                    {
                        electricalSystem.SelectPanel(family);
                        break;
                    }
                    catch
                    {
                    }
                }

                t.Commit();
            }
        }

        /// <summary>
        /// Adds every element not yet in a system to the circuit in one AddToCircuit call, then
        /// checks that the circuit grew by exactly that many elements. AddToCircuit can bring in
        /// members beyond those passed. Any member that was neither in the circuit before nor
        /// passed in is removed again.
        /// </summary>
        private void JoinElementsFromCircuit(Autodesk.Revit.DB.Document doc, List<Autodesk.Revit.DB.Element> elements, ElectricalSystem electricalSystem)
        {
            // Elements already in a system are dropped, so the element that seeded the circuit is
            // not added twice; if none remain, no Transaction is opened.
            elements = elements.Where(e => !e.GetConnectorElectricalElements().Any()).ToList();
            if (elements.Count == 0)
                return;

            using (Transaction t = new Transaction(doc, GetType().Name))
            {
                t.Start();

                ElementSet electricalElements = doc.Application.Create.NewElementSet();
                foreach (var item in elements)
                {
                    electricalElements.Insert(item);
                }

                var electricalSystemElements = electricalSystem.Elements.GetElements();

                // The expected size is taken before AddToCircuit. For example, a circuit with 1
                // member and 2 new elements expects 3; if the circuit then holds 4, the one member
                // outside both lists is removed.
                var size = electricalSystem.Elements.Size + electricalElements.Size;

                Log.WriteLine($"Expected > {size}");

                Log.WriteLine($"After > {electricalSystem.Elements.Size}");
                electricalSystem.AddToCircuit(electricalElements);
                Log.WriteLine($"Later > {electricalSystem.Elements.Size}");

                if (electricalSystem.Elements.Size != size)
                {
                    Log.WriteLine($">>{electricalSystem.Elements.Size - size}");

                    // The ids to keep combine the newly passed elements and the members captured
                    // before the add.
                    var elementIdBefore = elements.Select(e => e.Id).ToList();
                    elementIdBefore.AddRange(electricalSystemElements.Select(e => e.Id));

                    var elementsToRemove = electricalSystem.Elements.GetElements();
                    electricalElements.Clear();
                    foreach (var item in elementsToRemove)
                    {
                        if (!elementIdBefore.Contains(item.Id))
                            electricalElements.Insert(item);
                    }

                    Log.WriteLine($">>> {electricalElements.Size}");

                    // The panel is disconnected before the removal and reselected afterwards. A
                    // failed reselect is only logged, and the Transaction still commits, leaving
                    // the circuit without a panel.
                    var baseEquipment = electricalSystem.BaseEquipment;
                    if (baseEquipment != null)
                    {
                        electricalSystem.DisconnectPanel();
                    }
                    electricalSystem.RemoveFromCircuit(electricalElements);
                    try
                    {
                        if (baseEquipment != null)
                        {
                            electricalSystem.SelectPanel(baseEquipment);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.WriteLine(e.Message ?? "");
                    }
                }

                t.CommitIgnoreFailure();
            }
        }

        /// <summary>
        /// Adds a single element to the circuit unless its connectors already report an electrical
        /// element, which stops an element from being put in a second circuit by the
        /// mixed-selection case of Execute.
        /// </summary>
        private void JoinElementFromCircuit(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Element element, ElectricalSystem electricalSystem)
        {
            var objectNested = element.GetConnectorElectricalElements();
            if (objectNested.Any())
            {
                return;
            }
            using (Transaction t = new Transaction(doc, GetType().Name))
            {
                t.Start();

                ElementSet electricalElements = doc.Application.Create.NewElementSet();
                electricalElements.Insert(element);

                ConnectorSet electricalConnector = new ConnectorSet();
                foreach (var connector in element.GetConnectorSelect())
                {
                    if (connector.IsConnected == false)
                        electricalConnector.Insert(connector);
                }

                Log.WriteLine($"{electricalSystem.Elements.Size}");
                electricalSystem.AddToCircuit(electricalElements);
                Log.WriteLine($"{electricalSystem.Elements.Size}");

                t.CommitIgnoreFailure();
            }
        }

        /// <summary>
        /// Takes one element out of the circuit. The panel is disconnected first and reselected
        /// afterwards; if the reselect fails, the error is logged and the circuit is committed
        /// without a panel.
        /// </summary>
        private void RemoveElementFromCircuit(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Element element, ElectricalSystem electricalSystem)
        {
            using (Transaction t = new Transaction(doc, GetType().Name))
            {
                t.Start();

                ElementSet electricalElements = doc.Application.Create.NewElementSet();
                electricalElements.Insert(element);

                var baseEquipment = electricalSystem.BaseEquipment;
                if (baseEquipment != null)
                {
                    electricalSystem.DisconnectPanel();
                }

                electricalSystem.RemoveFromCircuit(electricalElements);
                try
                {
                    if (baseEquipment != null)
                    {
                        electricalSystem.SelectPanel(baseEquipment);
                    }
                }
                catch (Exception e)
                {
                    Log.WriteLine(e.Message ?? "");
                }

                t.CommitIgnoreFailure();
            }
        }

        /// <summary>
        /// Logs ribbon elements as they are activated, and removes the handler after 60 000 ms (60
        /// s) on a thread-pool task. Calling this twice subscribes the handler twice, and each
        /// timer removes one subscription.
        /// </summary>
        public void AddEvent()
        {
            Autodesk.Windows.ComponentManager.UIElementActivated += OnUiElementActivated;

            Task.Run(async () =>
            {
                await Task.Delay(60000);
                RemoveEvent();
                return;
            });
        }

        /// <summary>
        /// Detaches the logging handler; detaching when it is not attached leaves the event
        /// unchanged.
        /// </summary>
        public void RemoveEvent()
        {
            Autodesk.Windows.ComponentManager.UIElementActivated -= OnUiElementActivated;
        }


        /// <summary>
        /// Logs the text and id of the activated item and the Uid of its UI element; activations
        /// without an item are ignored.
        /// </summary>
        private void OnUiElementActivated(object? sender, Autodesk.Windows.UIElementActivatedEventArgs e)
        {
            if (e.Item != null)
                Log.WriteLine($"{e.Item.Text} {e.Item.Id} {e.UiElement.Uid}");
        }

        /// <summary>
        /// Looks up the power-circuit command by its internal id and posts it when Revit allows it;
        /// otherwise only the id is logged. A posted command runs after the current API call
        /// returns, not inside it.
        /// </summary>
        private void PostCommandPower()
        {
            var doc = uiapp.ActiveUIDocument.Document;

            string name = "Dialog_BuildingSystems_RbsCreateCircuitGroup:Control_BuildingSystems_RbsCreatePowerCircuit";
            var commandId = RevitCommandId.LookupCommandId(name);
            if (uiapp.CanPostCommand(commandId))
                uiapp.PostCommand(commandId);
            else
                Log.WriteLine(name ?? "");
        }

        /// <summary>
        /// Posts the built-in trim/extend-to-corner command when it is available; otherwise nothing
        /// happens.
        /// </summary>
        private void PostCommandTrim()
        {
            var doc = uiapp.ActiveUIDocument.Document;

            var commandId = RevitCommandId.LookupPostableCommandId(PostableCommand.TrimOrExtendToCorner);
            if (uiapp.CanPostCommand(commandId))
                uiapp.PostCommand(commandId);
        }

        /// <summary>
        /// Posts the switch-system command by its internal id and logs when it cannot be posted.
        /// The selected elements are shown straight away, before the posted command runs.
        /// </summary>
        private void PostCommandSwitch()
        {
            var doc = uiapp.ActiveUIDocument.Document;

            var commandId = RevitCommandId.LookupCommandId("Dialog_BuildingSystems_RbsCreateSwitchSystem:Control_BuildingSystems_RbsCreateSwitchSystem");
            Log.WriteLine(commandId.Name ?? "");
            if (uiapp.CanPostCommand(commandId))
            {
                uiapp.PostCommand(commandId);
            }
            else
            {
                Log.WriteLine("Error: " + commandId.Name);
            }
            var selectedIds = uiapp.ActiveUIDocument.Selection.GetElementIds();
            if (selectedIds.Any())
                uiapp.ActiveUIDocument.ShowElements(selectedIds);
        }
    }
}
