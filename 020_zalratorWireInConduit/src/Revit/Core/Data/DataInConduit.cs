/*
 * Places and maintains wire and data tags on conduit hosts in Revit views, driven by the
 * SuperWires data stored in the document. Execute and ExecuteUpdateTags check the document, then
 * hand the wires to ExecuteAddTags (current selection) or to the per-view update loops. Each loop
 * runs inside one TransactionGroup. It loads the tag families first, then primes
 * UtilElectricalTag.CollectorIndependentTag. For each host element it picks the tag types that are
 * wanted, then creates, keeps or deletes tags, with one small transaction per change. The
 * collector cache must be primed with Start before the Get, Add and Remove calls that later steps
 * make on it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.GlobalSetting;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using View = Autodesk.Revit.DB.View;

namespace zalrator.WireInConduit.Revit.Core.Data
{
    internal class DataInConduit : AppApplicationCommand
    {
        /// <summary>
        /// Shared helper that lays out, rotates and tests tag families; CreateTagOnElement and
        /// UpdateTagOnElement both use it.
        /// </summary>
        readonly IndependentTagService independentTagService;
        public DataInConduit(UIApplication uiapp) : base(uiapp)
        {
            independentTagService = new IndependentTagService();
        }
        public void Execute()
        {
            // Entry point for tagging the user's selection; it exits silently when any
            // precondition fails.
            var doc = GetDocument();

            // Skip Execute if in Family
            if(doc.IsFamilyDocument)
                return;

            // When Api.CheckIsNotFull is true, nothing is tagged at all.
            if(Api.CheckIsNotFull)
                return;

            // The electrical setup is ensured before the stored wires are checked, so
            // CheckSuperWires runs against an enabled document.
            UtilElectricalUnits.EnsureElectricalEnabled(doc);
            if (SuperStatic.CheckSuperWires(doc))
            {
                var superWires = SuperStatic.GetSuperWires(doc);
                ExecuteAddTags(superWires);
            }
        }
        public void ExecuteAddTags(SuperWires superWires)
        {
            // uidoc is fetched but not used below; the document and UI application drive the rest.
            var uiapp = this.GetUIApplication();
            var uidoc = this.GetUIDocument();
            Document doc = this.GetDocument();

            string wireTypeData = WireInUtil.DataInConduit;
            string wireTypeElectrical = WireInUtil.WireInConduit;
            string tag_name = WireInUtil.TagInConduit;

            // These three family names identify the tags this command owns. The same list filters
            // selection and the tag collector.
            List<string> list = new List<string>() { wireTypeData, wireTypeElectrical, tag_name };

            // Global wire parameters are prepared before selection, so later parameter lookups on
            // tags and types can find them.
            GlobalSettingConfig.WireGlobalParameter(doc);

            var dataSelectionService = new DataSelectionService(uiapp);
            // If the selection step returns false, the method returns before any transaction group
            // is opened, so the model is untouched.
            if (!dataSelectionService.Select(list)) return;

            using (TransactionGroup transGroup = new TransactionGroup(doc))
            {
                // Every transaction below commits inside this group, so Assimilate leaves one undo
                // entry and RollBack discards everything.
                transGroup.Start("WireInConduit");

                // Families are loaded inside the group so that a failed load rolls back the
                // line-colour setup that LoadWireInFamilys may already have committed.
                if (!LoadWireInFamilys())
                {
                    transGroup.RollBack();
                    return;
                }

                var elements = dataSelectionService.FilterSelectFirst();

                // Primes the tag cache for multi-category tags of the three families. Later Get,
                // Add and Remove calls on the collector depend on it.
                UtilElectricalTag.CollectorIndependentTag.Start(doc, BuiltInCategory.OST_MultiCategoryTags, list);

                // The primary view of the active view is used so tags are created in that view.
                View viewOpen = UtilView.GetPrimaryView(doc.ActiveView);

                /* MoveTogether */
                if (elements.Count == 1)
                {
                    // Moving tags to the mouse is only done when the cursor is over the view and
                    // the view is not placed in a viewport.
                    bool canMoveTogether = uiapp.ActiveUIDocument.IsMouseInView() && !viewOpen.IsViewInViewport();
                    if (canMoveTogether)
                    {
                        // Existing tags of the single element are moved to this point first. The
                        // point is then stored in the collector for later placement.
                        XYZ mousePosition = uiapp.ActiveUIDocument.GetMouse();
                        foreach (var element in elements)
                        {
                            ModifyTagsOnElement(doc, viewOpen, element, mousePosition);
                        }
                        // Stored after the move so the collector keeps the mouse point for this
                        // run.
                        UtilElectricalTag.CollectorIndependentTag.SetXYZ(mousePosition);
                    }
                }
                else
                {
                    // With zero or several elements the stored point is cleared, so no mouse
                    // position carries over from an earlier run.
                    UtilElectricalTag.CollectorIndependentTag.SetXYZ(null);
                }

                // Maps host element ids to their wires. WireFamilySymbolOnElement looks each
                // element up here.
                var dictionary = superWires.Dictionary();

                // Progress counter sized to the number of selected elements.
                using var up = new UpdaterDisposable("Wire", elements.Count, false);
                foreach (var element in elements)
                {
                    // An empty list means the element has no visible wires. Its tags in this view
                    // are then deleted instead of updated.
                    var tagTypes = WireFamilySymbolOnElement(doc, element, dictionary);

                    if (tagTypes.Any())
                    {
                        CreateUpdateTagsOnElement(doc, viewOpen, element, tagTypes);
                    }
                    else
                    {
                        DeleteTagsOnElement(doc, viewOpen, element);
                    }

                    // When Update returns true the loop stops early. Elements already processed
                    // keep their changes, which are then assimilated.
                    if (up.Update())
                        break;
                }
                // Merges all inner transactions into the single "WireInConduit" undo step.
                transGroup.Assimilate();
            }
        }
        #region ExecuteUpdateTags
        /// <summary>
        /// Refreshes the tags in every view that already holds them, then rebuilds the legend in
        /// the active view.
        /// </summary>
        public void ExecuteUpdateTags()
        {
            // Skip ExecuteUpdateTags if in Family
            Document doc = this.GetDocument();
            // Same guards as Execute, except that the electrical units are not ensured here.
            if (doc.IsFamilyDocument)
                return;

            if (Api.CheckIsNotFull)
                return;

            if (SuperStatic.CheckSuperWires(doc))
            {
                var superWires = SuperStatic.GetSuperWires(doc);
                ExecuteUpdateTags(superWires);

                // Update Legend Summary
                try
                {
                    // The legend step runs only after the tag update has finished. Any exception
                    // it throws is swallowed, so a legend failure never undoes the tag work.
                    var uidoc = GetUIDocument();
                    // Reset selected element prevent legend move PowerOrder
                    uidoc.Selection.SetElementIds(new List<ElementId>());
                    // Update
                    var tagInConduitController = new TagInConduitController(GetUIApplication());
                    // The final false is passed through to CreateLegend as given.
                    tagInConduitController.CreateLegend(GetDocument(), GetDocument().ActiveView, superWires, false);
                }
                catch { }
            }
        }
        /// <summary>
        /// Walks every view that holds tags of the three families. For each host element found
        /// there, it recomputes the tags and opens views as needed.
        /// </summary>
        private void ExecuteUpdateTags(SuperWires superWires)
        {
            var uiapp = this.GetUIApplication();
            var uidoc = this.GetUIDocument();
            Document doc = this.GetDocument();

            string wireTypeData = WireInUtil.DataInConduit;
            string wireTypeElectrical = WireInUtil.WireInConduit;
            string tag_name = WireInUtil.TagInConduit;

            List<string> list = new List<string>() { wireTypeData, wireTypeElectrical, tag_name };

            GlobalSettingConfig.WireGlobalParameter(doc);

            // Remembered so the same view can be reopened after the loop switches between views.
            View viewOpen = uiapp.ActiveUIDocument.ActiveView;
            // Snapshot of the views open before the update. Views opened only by this method are
            // closed again afterwards.
            var viewsOpen = uiapp.ActiveUIDocument.GetOpenUIViews();

            // Counts elements sent to DeleteTagsOnElement, one per element, whether that element
            // had one tag or several.
            int deleteCount = 0;

            // Dictionary from view id to the tags of these families in that view. The keys decide
            // which views get visited.
            var elementsViewsOrigin = UtilElectricalTag.CollectorIndependentTag.SelectViewTags(doc, BuiltInCategory.OST_MultiCategoryTags, list);
            // The view picker only appears with three or more views. For example, with tags in two
            // views both are updated without asking.
            if (elementsViewsOrigin.Count > 2)
            {
                var elementViews = SelectElementView.ShowDialog
                (
                    // ordered ViewIds, viewOpen first
                    from viewId in elementsViewsOrigin.Keys.OrderByDescending(id => viewOpen.Id == id)
                    // get View from ViewId
                    let v = doc.GetElement(viewId) as View
                    // VM
                    select new ViewModel(v),
                    "Update Wires in View",
                    elementView =>
                    {
                        // Runs when the dialog is built and preselects the active view, if it is
                        // among the listed views.
                        var viewModel = elementView.GetViewModel();
                        var viewModelOpen = viewModel.Elements.OfType<ViewModel>().FirstOrDefault(e => e.GetView().Id == viewOpen.Id);
                        if (viewModelOpen != null)
                            viewModel.ElementsSelected.Add(viewModelOpen);
                    }
                );

                // Cancelling or choosing nothing returns before any transaction, leaving the model
                // unchanged.
                if (!elementViews.Any()) return;
                // The dictionary is narrowed to the chosen views. Unchosen views keep their tags
                // as they are.
                var viewIds = elementViews.Select(e => e.GetView().Id);
                elementsViewsOrigin = elementsViewsOrigin
                    .Where(e => viewIds.Contains(e.Key))
                    .ToDictionary(i => i.Key, i => i.Value);
            }

            using (TransactionGroup transGroup = new TransactionGroup(doc))
            {
                transGroup.Start("Update Wires");

                // Same load-or-roll-back step as ExecuteAddTags.
                if (!LoadWireInFamilys())
                {
                    transGroup.RollBack();
                    return;
                }

                UtilElectricalTag.CollectorIndependentTag.Start(doc, BuiltInCategory.OST_MultiCategoryTags, list);

                var dictionary = superWires.Dictionary();

                // Outer progress counter, one step per view.
                using var supdateMaster = new UpdaterDisposable("Wire", elementsViewsOrigin.Count, false);
                foreach (var itag in elementsViewsOrigin)
                {
                    // Keys are view ids, so this cast only skips keys that do not resolve to a
                    // View.
                    Element element = doc.GetElement(itag.Key);
                    var view = element as View;

                    if (view != null)
                    {
                        // set view
                        uiapp.ActiveUIDocument.OpenView(view);

                        // A host with several tags appears once, because Distinct runs on host ids
                        // before the elements are fetched.
                        var elements = itag.Value.Select(t => t.GetHostElementId()).Distinct().Select(id => doc.GetElement(id)).ToList();
                        using var supdate = new UpdaterDisposable($"Wire - {view.Name}", elements.Count, false);
                        foreach (var elem in elements)
                        {
                            // Hidden-system filtering in WireFamilySymbolOnElement uses the
                            // document's active view, which OpenView has just switched to this
                            // view.
                            var tagTypes = WireFamilySymbolOnElement(doc, elem, dictionary);

                            if (tagTypes.Any())
                            {
                                // The view passed here is the one being walked, not the view that
                                // was active at the start.
                                CreateUpdateTagsOnElement(doc, view, elem, tagTypes);
                            }
                            else
                            {
                                DeleteTagsOnElement(doc, view, elem);
                                deleteCount++;
                            }

                            supdate.UpdateName();
                        }

                        // close view
                        if (!viewsOpen.Where(v => v.ViewId == view.Id).Any())
                        {
                            uiapp.ActiveUIDocument.CloseView(view);
                        }
                    }
                }


                // set viewOpen
                uiapp.ActiveUIDocument.OpenView(viewOpen);

                // A message is shown only when at least one element had its tags removed.
                if (deleteCount > 0)
                {
                    Log.Show($"{deleteCount} Tags Deleted!", "https://tools.example", false);
                }
                transGroup.Assimilate();
            }
        }
        /// <summary>
        /// Same update as ExecuteUpdateTags, limited to the single view passed in and shown without
        /// a picker.
        /// </summary>
        private void ExecuteUpdateTagsOnView(SuperWires superWires, View viewId)
        {
            var uiapp = this.GetUIApplication();
            var uidoc = this.GetUIDocument();
            Document doc = this.GetDocument();

            string wireTypeData = WireInUtil.DataInConduit;
            string wireTypeElectrical = WireInUtil.WireInConduit;
            string tag_name = WireInUtil.TagInConduit;

            List<string> list = new List<string>() { wireTypeData, wireTypeElectrical, tag_name };

            GlobalSettingConfig.WireGlobalParameter(doc);

            View viewOpen = uiapp.ActiveUIDocument.ActiveView;
            var viewsOpen = uiapp.ActiveUIDocument.GetOpenUIViews();

            int deleteCount = 0;

            var elementsViewsOrigin = UtilElectricalTag.CollectorIndependentTag.SelectViewTags(doc, BuiltInCategory.OST_MultiCategoryTags, list);
            // Keeps only the entry whose key equals the given view's id. A null view makes the
            // comparison false for every key, so the dictionary ends up empty and nothing is
            // updated.
            elementsViewsOrigin = elementsViewsOrigin.Where(e => e.Key.Equals(viewId?.Id)).ToDictionary(i => i.Key, i => i.Value);

            // The group is still opened and the families loaded even when the filtered dictionary
            // is empty.
            using (TransactionGroup transGroup = new TransactionGroup(doc))
            {
                transGroup.Start("Update Wires");

                if (!LoadWireInFamilys())
                {
                    transGroup.RollBack();
                    return;
                }

                UtilElectricalTag.CollectorIndependentTag.Start(doc, BuiltInCategory.OST_MultiCategoryTags, list);

                var dictionary = superWires.Dictionary();

                using var supdateMaster = new UpdaterDisposable("Wire", elementsViewsOrigin.Count, false);
                // At most one entry remains here after the filter above.
                foreach (var itag in elementsViewsOrigin)
                {
                    Element element = doc.GetElement(itag.Key);
                    var view = element as View;

                    if (view != null)
                    {
                        // set view
                        uiapp.ActiveUIDocument.OpenView(view);

                        var elements = itag.Value.Select(t => t.GetHostElementId()).Distinct().Select(id => doc.GetElement(id)).ToList();
                        using var supdate = new UpdaterDisposable($"Wire - {view.Name}", elements.Count, false);
                        foreach (var elem in elements)
                        {
                            var tagTypes = WireFamilySymbolOnElement(doc, elem, dictionary);

                            if (tagTypes.Any())
                            {
                                CreateUpdateTagsOnElement(doc, view, elem, tagTypes);
                            }
                            else
                            {
                                DeleteTagsOnElement(doc, view, elem);
                                deleteCount++;
                            }

                            supdate.UpdateName();
                        }

                        // close view
                        if (!viewsOpen.Where(v => v.ViewId == view.Id).Any())
                        {
                            uiapp.ActiveUIDocument.CloseView(view);
                        }
                    }
                }

                // set viewOpen
                uiapp.ActiveUIDocument.OpenView(viewOpen);

                if (deleteCount > 0)
                {
                    Log.Show($"{deleteCount} Tags Deleted!", "https://tools.example", false);
                }
                transGroup.Assimilate();
            }
        }
        #endregion

        #region WireFamilySymbolOnElement

        /// <summary>
        /// Returns the tag types one host should carry: data types first, then power types. An
        /// element missing from the dictionary gets an empty list.
        /// </summary>
        public List<FamilySymbol> WireFamilySymbolOnElement(Document doc, Element element, Dictionary<ElementId, List<SuperWire>> dictionary)
        {
            var tagTypes = new List<FamilySymbol>();
            List<SuperWire> powerWires;
            if (dictionary.TryGetValue(element.Id, out powerWires))
            {
                // Filter Null
                powerWires = powerWires.Where(w => !w.IsTypeNull()).ToList();

                // Filter Hidden Element
                powerWires = powerWires.Where(e => !e.ElectricalSystem.IsHidden(doc.ActiveView)).ToList();

                // Filter Data
                var dataWires = powerWires.Where(w => w.IsTypeData()).ToList();
                // Data types come first, so the first entry's family is the one UpdateTagOnElement
                // later lays out.
                tagTypes.AddRange(SelectDataFamilySymbol(dataWires));

                var electricalWires = powerWires.Where(w => w.IsTypeElectrical()).ToList();
                tagTypes.AddRange(SelectPowerFamilySymbol(electricalWires));
            }
            return tagTypes;
        }

        /// <summary>
        /// Power tag types are chosen by a WireInConduit helper built on the same UI application.
        /// </summary>
        private IEnumerable<FamilySymbol> SelectPowerFamilySymbol(List<SuperWire> powerWires)
        {
            WireInConduit wireInConduit = new WireInConduit(GetUIApplication());
            return wireInConduit.SelectPowerFamilySymbol(powerWires);
        }

        /// <summary>
        /// Prefers the tag material name and falls back to the wire's size name when that name is
        /// empty.
        /// </summary>
        private string GetSuperWireDataSize(SuperWire superWire)
        {
            string size = superWire.TagMaterialName();
            if (size.Equals(string.Empty))
                size = superWire.SizeName(true);

            return size;
        }

        /// <summary>
        /// Builds the grouping key for data wires. Wires that need no neutral also get their
        /// circuit name appended, so the same size on different circuits forms separate groups.
        /// </summary>
        private string GetSuperWireDataGroup(SuperWire superWire)
        {
            string group = GetSuperWireDataSize(superWire);
            if (!superWire.IsWireTypeNeutralRequired())
            {
                string circuitName = UtilElectricalSystem.GetCircuitName(superWire.ElectricalSystem);
                group += circuitName;
            }

            return group;
        }

        /// <summary>
        /// Produces one tag type per group of data wires with the same key. Each group's count goes
        /// into the type name.
        /// </summary>
        private IEnumerable<FamilySymbol> SelectDataFamilySymbol(List<SuperWire> dataWires)
        {
            var dataFamilySymbols = new List<FamilySymbol>();

            // A null key is folded into the empty string, so such wires share one group.
            var groupSuperWire = dataWires
                .GroupBy(e => GetSuperWireDataGroup(e) ?? string.Empty)
                .ToDictionary(e => e.Key, f => f.ToList());

            using var up1 = new UpdaterDisposable("Wire", groupSuperWire.Count, false);
            // Groups are handled in the order of a key built from each group's first wire name.
            // That order becomes the order of the returned types.
            foreach (var group in groupSuperWire.OrderBy(e => e.Value.First().GetName(true).InsertSpace(5)))
            {
                up1.Update();

                var groupKey = group.Key;
                var groupWire = group.Value;
                var wire = groupWire.First();

                // Data
                string size = GetSuperWireDataSize(wire);
                string wireName = wire.GetName(true);
                string allowName = wire.GetName(false);
                string sizeName = wire.SizeName(true);
                var panelName = wire.GetPanelName();
                // The number of wires sharing this key becomes the N value of the tag type.
                int countSize = groupWire.Count;
                string circuit = UtilElectricalSystem.GetCircuitName(wire.ElectricalSystem);

                //ignore circuit if only one data
                if (groupKey == size)
                    circuit = "";

                // A blank size gets the literal "None", so the type name is never built from an
                // empty size.
                if (String.IsNullOrWhiteSpace(size))
                {
                    size = "None";
                }


                var fs = DataFamilySymbolGetType(size, countSize, circuit);
                dataFamilySymbols.Add(fs);
            }

            // Types that could not be found or created are dropped here, so callers only see real
            // symbols.
            dataFamilySymbols = dataFamilySymbols.Where(e => e != null).ToList();
            return dataFamilySymbols;
        }

        /// <summary>
        /// Finds or creates the type of the DataInConduit tag family whose name encodes the wire
        /// count, size and circuit.
        /// </summary>
        private FamilySymbol DataFamilySymbolGetType(
            string size,
            int count,
            string circuit = ""
            )
        {
            var doc = GetDocument();
            string wireFamilyName = "DataInConduit";

            // For example, count 3, size "2.5" and circuit "C1" give "3x2.5-C1", and count 1 gives
            // "2.5-C1". Both are then cleaned by RemoveNotAllowCharacter.
            string typeName = $"{count}x{size}";
            if (count == 1)
                typeName = size;

            if (circuit != "")
                typeName = typeName + "-" + circuit;

            typeName = UtilString.RemoveNotAllowCharacter(typeName);

            // A type that already has this name is reused, so equal groups on different hosts
            // share one type.
            var fs = doc.GetFamilySymbol(BuiltInCategory.OST_MultiCategoryTags, wireFamilyName, typeName);

            // if null create tagType
            if (fs == null)
            {
                using Transaction transaction = new Transaction(doc);
                // Runs in its own transaction inside the caller's transaction group, so the new
                // type exists before any tag uses it.
                transaction.Start("Create/Duplicate FamilySymbol");
                {
                    // A type of the family found without a type name becomes the template for the
                    // duplicate.
                    fs = doc.GetFamilySymbol(BuiltInCategory.OST_MultiCategoryTags, wireFamilyName);
                    fs = fs.Duplicate(typeName) as FamilySymbol;
                    // Each of the Circuit, Size and N parameters is only set when the family
                    // defines it.
                    var pCircuit = fs.LookupParameter("Circuit");
                    if (pCircuit != null)
                        pCircuit.Set(circuit);
                    var pSize = fs.LookupParameter("Size");
                    if (pSize != null)
                        pSize.Set(size);
                    var pCount = fs.LookupParameter("N");
                    if (pCount != null)
                        pCount.Set(count);

                    // Config Wire FamilyType
                    WireInConduit.FamilySymbolWireConfigureDPlus(doc, fs, 0, 32);

                    transaction.Commit();
                }
            }
            return fs;
        }

        #endregion

        #region Create Tags
        /// <summary>
        /// Brings one host's tags in one view in line with the wanted types. It keeps matching
        /// tags, deletes the others, creates the missing ones and then lays out the result.
        /// </summary>
        private void CreateUpdateTagsOnElement(Document doc, View view, Element element, List<FamilySymbol> tagTypes)
        {
            // Check If Have tagTypes
            if (tagTypes.Any() == false)
                return;

            // The first type is captured before the list is changed, because the Clear below can
            // empty it while its family is still needed for layout.
            var tagType = tagTypes.First();

            // It's necessary preserve the tags that have type TagInConduit
            // It's necessary to copy the tagTypes with the same name of tags have type TagInConduit
            var tags = UtilElectricalTag.CollectorIndependentTag.Get(view, element);
            // Looks for an existing tag whose type belongs to the TagInConduit family.
            var tagHost = tags.FirstOrDefault(tag =>
            {
                if (doc.GetElement(tag.GetTypeId()) as FamilySymbol is FamilySymbol fs && fs.FamilyName.Equals(WireInUtil.TagInConduit))
                    return true;
                return false;
            });
            // With such a tag present, it is kept and no new tags are made. Every other tag of the
            // host in this view is deleted.
            if (tagHost != null)
            {
                tagTypes.Clear();
                tags.Remove(tagHost);
            }
            else
            {
                // Otherwise each existing tag whose name matches a wanted type is kept, and that
                // type is not created again. For example, wanted {A, B} with existing {A, C}
                // deletes C, keeps A and creates B.
                foreach (var tag in tags.ToList())
                {
                    var tagName = tag.Name;
                    foreach (var ftype in tagTypes.ToList())
                    {
                        if (ftype.Name.Equals(tagName))
                        {
                            tagTypes.Remove(ftype);
                            tags.Remove(tag);
                        }
                    }
                }
            }


            // Delete Tags
            DeleteElementTags(doc, element, tags);

            // Create Tags
            CreateTagOnElement(doc, view, element, tagTypes);

            // Update Tags
            UpdateTagOnElement(doc, view, element, tagType.Family);
        }

        /// <summary>
        /// Moves every tag of the host in this view so its head sits at the given point. Used for
        /// the single-element mouse placement.
        /// </summary>
        private void ModifyTagsOnElement(Document doc, View view, Element element, XYZ point)
        {
            var tags = UtilElectricalTag.CollectorIndependentTag.Get(view, element);
            if (tags.Any())
            {
                Transaction transaction = new Transaction(doc);
                transaction.Start("Modify Tag");
                {
                    transaction.Rename();
                    foreach (var tag in tags.ToList())
                    {
                        // For tags with a leader, the LEADER_ELBOW parameter is set to 0 before
                        // the head is moved.
                        if (tag.HasLeader)
                            tag.get_Parameter(BuiltInParameter.LEADER_ELBOW).Set(0);

                        tag.TagHeadPosition = point;
                    }
                    transaction.Commit();
                }
            }
        }


        /// <summary>
        /// Create Tag on element using tagType
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="view"></param>
        /// <param name="element"></param>
        /// <param name="tagType"></param>
        /// <returns></returns>
        private IList<ElementId> CreateTagOnElement(Document doc, View view, Element element, IList<FamilySymbol> tagType)
        {
            // Creates one tag per type. Types whose creation failed, shown by InvalidElementId,
            // are left out of the result.
            IList<ElementId> tags = new List<ElementId>();
            foreach (var ftype in tagType)
            {
                var tagID = CreateTagOnElement(doc, view, element, ftype);
                if (tagID != ElementId.InvalidElementId)
                    tags.Add(tagID);
            }
            return tags;
        }

        /// <summary>
        /// Places one tag beside its host, offset away from the host. When the host already has
        /// tags, the new tag is chained after the last of them.
        /// </summary>
        private ElementId CreateTagOnElement(Document doc, View view, Element element, FamilySymbol tagType)
        {
            // Only the rotation of the crop box is kept (origin zeroed), scaled by the view scale.
            // Paper-space offsets then become model offsets; for example at 1:100 a 5 mm offset
            // becomes 500 mm.
            Transform transformView = view.CropBox.Transform;
            transformView.Origin = new XYZ(0, 0, 0);
            transformView = transformView.ScaleBasis(view.Scale);

            using (Transaction transaction = new Transaction(doc))
            {
                // Start Transaction
                transaction.Start("Create Tag");
                // A default multi-category tag type is set only when the document has none yet.
                SetDefaultFamilyTypeMultiCategory(doc, tagType);

                try
                {
                    XYZ plus = new XYZ();

                    // A host with no point or curve location gets no tag, and InvalidElementId is
                    // returned.
                    if (!GetElementLocation(out XYZ location, element)) // XYZ_hostCenter
                        return ElementId.InvalidElementId;

                    XYZ _pos = location;

                    double offsetTag = 5d; //mm
                    // Revit stores lengths in feet, so 5 mm becomes 5 / 304.8, about 0.0164 ft.
                    offsetTag /= 304.8; //ft

                    double angle = 0; // Element direction

                    // Set if don't wire direction at Basic Wall and not Column
                    GetElementAngleByView(out angle, element, view);
                    // A quarter turn makes the offset perpendicular to the host. A host at angle 0
                    // gives π/2, so the tag moves straight up in the view.
                    angle = angle + Math.PI / 2d;

                    bool orderDescending;
                    // Existing tags are read before the new one is created, so the new tag is not
                    // in this list.
                    var tagsAux = GetIndependentTagFromElementIdOrderByX(doc, view, element.Id, out orderDescending, tagType.Family.Id).ToList();

                    IndependentTag itag = IndependentTag.Create(doc, tagType.Id, view.Id, new Reference(element), false, TagOrientation.Horizontal, _pos);

                    // This is the bounding box of the tag's type in the view, not of the placed
                    // instance.
                    BoundingBoxXYZ boxItag = GetBoundingBoxFromTypeId(doc, view, itag.Id);

                    XYZ def = new XYZ(Math.Cos(angle), Math.Sin(angle), 0);
                    def = def.Multiply(offsetTag);
                    // Adds half the tag width along X, weighted by cos(angle). For the vertical
                    // offset in the example above, cos(π/2) is 0 and nothing is added.
                    def = def + Math.Cos(angle) * (boxItag.Max.X - boxItag.Min.X) / 2d * XYZ.BasisX;
                    itag.TagHeadPosition = _pos + transformView.OfPoint(def);

                    if (tagsAux.Count > 0)
                    {

                        IndependentTag tagLast = tagsAux.Last();

                        // The new head starts from the last existing tag's head rather than from
                        // the host.
                        _pos = tagLast.TagHeadPosition;
                        BoundingBoxXYZ boxLast = GetBoundingBoxFromTypeId(doc, view, tagLast.Id);

                        // Plus Tags
                        if (!orderDescending)
                        {
                            // Ascending order puts the new tag's left edge at the last tag's right
                            // edge.
                            plus = plus - boxItag.Min.X * XYZ.BasisX;
                            plus = plus + boxLast.Max.X * XYZ.BasisX;
                        }
                        else
                        {
                            // Descending order mirrors this, putting the new tag's right edge at
                            // the last tag's left edge.
                            plus = plus - boxItag.Max.X * XYZ.BasisX;
                            plus = plus + boxLast.Min.X * XYZ.BasisX;
                        }

                        _pos = _pos + (transformView.OfPoint(plus));
                        itag.TagHeadPosition = _pos;
                    }

                    // Set Position If Family Rotation
                    if(GlobalSettingConfig.WireTag.IsRotation(doc) && independentTagService.IsFamilyRotateWithComponent(itag))
                    {
                        // When the rotation setting is on and the tag family rotates with its
                        // host, the head goes back onto the host location.
                        itag.TagHeadPosition = location;
                    }

                    // End Transaction
                    transaction.Commit();

                    // Collector
                    UtilElectricalTag.CollectorIndependentTag.Add(element, itag);

                    // The tag is added to the collector only after the commit, so the cache only
                    // holds tags that now exist.
                    return itag.Id;
                }
                catch (Exception ex)
                {
                    // Any failure rolls back this tag alone. The invalid id tells the caller to
                    // skip it.
                    Log.WriteLine(ex.Message ?? "");
                    transaction.RollBack();
                    return ElementId.InvalidElementId;
                }

            }
        }

        /// <summary>
        /// Lays out every tag of the host in this view, then rotates them when the first tag both
        /// rotates with its host and sits on it.
        /// </summary>
        private void UpdateTagOnElement(Document doc, View view, Element element, Family family)
        {
            bool orderDescending; // Order Descending Check

            // Get IndependentTag
            IList<IndependentTag> tags = GetIndependentTagFromElementIdOrderByX(doc, view, element.Id, out orderDescending,family.Id).ToList();
            if (tags.Count == 0)
                return;

            // Order Tags
            tags = new TagInOrderService().Order(tags);

            // Update Tags
            independentTagService.UpdateTagOnElement(doc, view, tags, orderDescending);
            
            // Update Rotation
            var itagBase = tags.First();
            // The rotation layout is only applied when the first tag is close to the host, as
            // tested by IsTagNearElementHost.
            if (independentTagService.IsFamilyRotateWithComponent(itagBase) && IsTagNearElementHost(doc, view, element, itagBase))
            {
                independentTagService.UpdateTagOnElementRotation(doc, view, tags, orderDescending);
            }
        }
        /// <summary>
        /// Decides in view coordinates whether a tag sits on its host. Curve hosts use a
        /// box-versus-segment test; other hosts use a distance test.
        /// </summary>
        private bool IsTagNearElementHost(Document doc, View view, Element element, IndependentTag independentTag)
        {
            Transform transformView = view.CropBox.Transform;
            int scale = view.Scale;

            if(element.Location is LocationCurve)
            {
                var p0 = (element.Location as LocationCurve).Curve.GetEndPoint(0);
                var p1 = (element.Location as LocationCurve).Curve.GetEndPoint(1);

                var pHeadPosition = independentTag.TagHeadPosition;
                var boundingBox = GetBoundingBoxFromTypeId(doc, view, independentTag.Id);

                // Both ends and the head are moved into view coordinates and flattened to Z = 0,
                // so the test is purely 2D.
                p0 = transformView.Inverse.OfPoint(p0);
                p1 = transformView.Inverse.OfPoint(p1);
                pHeadPosition = transformView.Inverse.OfPoint(pHeadPosition);

                p0 -= p0.Z * XYZ.BasisZ;
                p1 -= p1.Z * XYZ.BasisZ;
                pHeadPosition -= pHeadPosition.Z * XYZ.BasisZ;

                // The type's box is scaled by the view scale and centred at the tag head, so it
                // matches the tag's model-space footprint.
                boundingBox.Max = boundingBox.Max * scale + pHeadPosition;
                boundingBox.Min = boundingBox.Min * scale + pHeadPosition;

                var collisionService = new CollisionService();
                return collisionService.Intersection(boundingBox, p0, p1);
            }

            // For a host without a location, location stays XYZ.Zero.
            GetElementLocation(out XYZ location, element);

            XYZ elementPoint = transformView.Inverse.OfPoint(location);
            XYZ pointDeltaTag = transformView.Inverse.OfPoint(independentTag.TagHeadPosition);

            BoundingBoxXYZ boxItag = GetBoundingBoxFromTypeId(doc, view, independentTag.Id);
            // The threshold is half the scaled box diagonal. For example, a 0.02 ft diagonal at
            // scale 50 gives 0.5 ft.
            double sizeLocal = (boxItag.Max - boxItag.Min).GetLength() * scale / 2;
            return elementPoint.DistanceTo(pointDeltaTag) < sizeLocal;
        }

        private void DeleteTagsOnElement(Document doc, View view, Element element)
        {
            // Deletes all of this host's collected tags in the given view.
            var tags = UtilElectricalTag.CollectorIndependentTag.Get(view, element);
            DeleteElementTags(doc, element, tags);
        }

        private void DeleteElementTags(Document doc, Element element, List<IndependentTag> tags)
        {
            // An empty list opens no transaction at all.
            if (tags.Any())
            {
                Transaction transaction = new Transaction(doc);
                transaction.Start("Delete Tag");
                {
                    transaction.Rename();
                    foreach (var tag in tags.ToList())
                    {
                        // Each tag is removed from the collector before it is deleted, so the
                        // cache never keeps a deleted tag.
                        UtilElectricalTag.CollectorIndependentTag.Remove(element, tag);
                        doc.Delete(tag.Id);
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Load WireInConduit
        /// </summary>
        /// <returns>return true if success</returns>
        private bool LoadWireInFamilys()
        {
            // Loads the data and wire tag families. If the wire family is missing, its line
            // colours are created first. A false return makes callers roll back the whole group.
            string tag_name_data = WireInUtil.DataInConduit;
            string tag_name_wire = WireInUtil.WireInConduit;

            var doc = GetDocument();
            // The line colours are created only while the wire family is absent, before that
            // family is loaded.
            if(doc.GetFamily(tag_name_wire) is null)
            {
                using Transaction transaction = new Transaction(doc);
                transaction.Start("LineColor WireInConduit");
                new WireInLineColor().CreateLineColorWireInConduit(doc);
                transaction.Commit();
            }

            // The data family is loaded first. If it fails, the method returns before the wire
            // family is tried.
            if (!LoadFamily(tag_name_data))
            {
                Log.Show("Family " + tag_name_data + " Not Found!", "https://tools.example", false);
                return false;
            }

            if (!LoadFamily(tag_name_wire))
            {
                Log.Show("Family " + tag_name_wire + " Not Found!", "https://tools.example", false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The family is loaded from the file named after it with ".rfa" added. A null result from
        /// DataFamilyService counts as failure.
        /// </summary>
        private bool LoadFamily(string tag_name)
        {
            var doc = GetDocument();

            string path = Api.FileService.GetFilePath(tag_name + ".rfa");

            var dataFamilyService = new DataFamilyService(doc);
            var fam = dataFamilyService.LoadFamily(tag_name, path);
            return (fam != null);
        }

        /// <summary>
        /// Swaps a tag's type in its own committed transaction.
        /// </summary>
        private void ChangeIndependentTagType(Document doc, IndependentTag tag, FamilySymbol tagType)
        {
            using Transaction transaction = new Transaction(doc);
            transaction.Start("Change Type Id");
            {
                tag.ChangeTypeId(tagType.Id);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Returns the view bounding box of the element's type, not of the instance. Placement and
        /// proximity code treat it as offsets from the tag head.
        /// </summary>
        private BoundingBoxXYZ GetBoundingBoxFromTypeId(Document doc, View view, ElementId id)
        {
            Element element = doc.GetElement(id);
            return doc.GetElement(element.GetTypeId()).get_BoundingBox(view);
        }

        /// <summary>
        /// Returns the host's tags in this view, sorted along view X. The out flag says whether
        /// tags run right to left.
        /// </summary>
        private IEnumerable<IndependentTag> GetIndependentTagFromElementIdOrderByX(Document doc, View view, ElementId id, out bool orderDescending, ElementId familyId)
        {
            IEnumerable<IndependentTag> itags = UtilElectricalTag.CollectorIndependentTag.Get(view, doc.GetElement(id));
            orderDescending = false;
            var independentTagService = new IndependentTagService();

            // No tags means the flag stays false and the empty sequence is returned.
            if (itags.Count() == 0)
                return itags;
            // Fix order variable "orderDescending" and return tags ordered by position
            // Get TagHeadPosition conversion to localView
            Transform transformView = view.CropBox.Transform;

            // Sorting by TagHeadPosition
            itags = itags.OrderBy(itag => transformView.Inverse.OfPoint(itag.TagHeadPosition).X);
            var ehost = UtilIndependentTag.GetHostElement(itags.First());


            XYZ _host;
            // If the host has no location, the ascending order is returned with the flag still
            // false.
            if (!GetElementLocation(out _host, ehost))
                return itags;
            XYZ elementPoint = transformView.Inverse.OfPoint(_host);


            // Sorting by TagHeadPosition or leaderElbow
            var Tag_master = itags.First();
            XYZ pointHeaderTag = transformView.Inverse.OfPoint(Tag_master.TagHeadPosition);
            // The first guess is descending when the host lies right of the leftmost tag head.
            orderDescending = elementPoint.X > pointHeaderTag.X;

            if (independentTagService.HasElbow(Tag_master))
            {
                XYZ pointElbowTag = transformView.Inverse.OfPoint(independentTagService.GetLeaderElbow(Tag_master));
                // An elbow on the first tag overrides that guess: descending when the elbow lies
                // right of the head.
                orderDescending = pointElbowTag.X > pointHeaderTag.X;
            }

            if (itags.Count() > 1)
            {
                var last_tag = itags.Last();

                if (independentTagService.HasElbow(last_tag))
                {
                    XYZ lastHeaderTag = transformView.Inverse.OfPoint(last_tag.TagHeadPosition);
                    XYZ lastElbowTag = transformView.Inverse.OfPoint(independentTagService.GetLeaderElbow(last_tag));

                    // An elbow on the last tag has the final say when there are two or more tags.
                    orderDescending = lastElbowTag.X > lastHeaderTag.X;
                }
            }

            // Order again if descending
            if (orderDescending)
            {
                // Re-sorted so that the first tag is the one nearest the start of the chain in the
                // chosen direction.
                itags = itags.OrderByDescending(itag => transformView.Inverse.OfPoint(itag.TagHeadPosition).X);
            }

            return itags;
        }

        /// <summary>
        /// Set DefaultFamilyTypeId if not exists
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="tagType"></param>
        private void SetDefaultFamilyTypeMultiCategory(Document doc, FamilySymbol tagType)
        {
            // The default is only set when the document has no default multi-category tag type, so
            // an existing choice is kept.
            ElementId multiCategoryId = new ElementId(BuiltInCategory.OST_MultiCategoryTags);
            if (doc.GetDefaultFamilyTypeId(multiCategoryId).Equals(ElementId.InvalidElementId))
            {
                doc.SetDefaultFamilyTypeId(multiCategoryId, tagType.Id);
            }
        }

        /// <summary>
        /// Gives the host's direction as an angle in view coordinates. It returns false, with the
        /// angle at 0, when the host has neither point nor curve location.
        /// </summary>
        public bool GetElementAngleByView(out double a, Element e, View view)
        {
            Document doc = e.Document;
            a = 0;
            bool locationType = false;
            var location = e.Location;
            if (location != null)
            {
                LocationPoint locationPoint = location as LocationPoint;
                if (locationPoint != null)
                {
                    // For point-based hosts the model rotation is used as it is, not converted
                    // into view coordinates.
                    a = locationPoint.Rotation;
                    locationType = true;
                }
                else if (location is LocationCurve)
                {
                    Transform transformViewScaled = view.CropBox.Transform;
                    transformViewScaled.Origin = new XYZ(0, 0, 0);

                    // For a straight line its direction is used. Any other curve uses the
                    // normalized tangent at the middle of its normalized parameter range.
                    XYZ directionElement = (((location as LocationCurve).Curve) as Line)?.Direction ?? (location as LocationCurve).Curve.ComputeDerivatives(0.5, true).BasisX.Normalize();
                    // With the origin zeroed, the inverse transform only rotates the direction
                    // into the view frame.
                    directionElement = transformViewScaled.Inverse.OfPoint(directionElement);

                    // Atan2 gives the angle from view X. For example, a direction of (0, 1) gives
                    // π/2.
                    a = Math.Atan2(directionElement.Y, directionElement.X);

                    locationType = true;
                }
            }
            return locationType;
        }

        /// <summary>
        /// Gives a single point for a host. It returns false, with XYZ.Zero, when the host has no
        /// point or curve location.
        /// </summary>
        public bool GetElementLocation(out XYZ p, Element e)
        {
            p = XYZ.Zero;
            bool locationType = false;
            var location = e.Location;
            if (location != null)
            {
                LocationPoint locationPoint = location as LocationPoint;
                if (locationPoint != null)
                {
                    p = locationPoint.Point;
                    locationType = true;
                }
                else if (location is LocationCurve)
                {
                    LocationCurve locationCurve = location as LocationCurve;
                    // Midpoint of the two end points. For example, ends (0,0,0) and (10,0,0) give
                    // (5,0,0); for an arc this is the middle of the chord, not a point on the arc.
                    p = locationCurve.Curve.GetEndPoint(0) + 0.5 * (locationCurve.Curve.GetEndPoint(1) - locationCurve.Curve.GetEndPoint(0));
                    locationType = true;
                }
            }
            return locationType;
        }
        #endregion
    }
}
