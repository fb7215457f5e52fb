/*
 * Places and stacks wire tags for conduit elements in the active Revit view, and can re-run the
 * stacking for tags the user has selected. The main entry point checks the document and then hands
 * the cached wire data to TagDocumentWires. TagDocumentWires first makes sure the tag families
 * exist and repairs or recreates leader tags on conduit elements. It then clears the stored tags
 * of the view and rebuilds one stacked tag group per host element, laid out in columns from an
 * anchor point. A single IndependentTagService instance, created in the constructor, is shared by
 * every method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using App.ConnectorTools;
using Commands;
using Resources;
using zalrator.WireInConduit;

namespace CircuitParameterHelpers
{
    internal class ConduitTagger
    {
        /// <summary>
        /// Supplies the active UI document, selection and view for all methods, so results always
        /// refer to whatever document is active at call time.
        /// </summary>
        private readonly UIApplication uiapp;
        private readonly zalrator.WireInConduit.Revit.Services.IndependentTagService independentTagService;

        public ConduitTagger(UIApplication application)
        {
            this.uiapp = application;
            // The tag service is stateless as far as this class uses it, so one instance is reused
            // across repeated tagging runs.
            this.independentTagService = new zalrator.WireInConduit.Revit.Services.IndependentTagService();
        }

        public void TagActiveDocument()
        {
            var doc = this.uiapp.ActiveUIDocument.Document;
            var view = doc.ActiveView;
            // Family documents and unlicensed sessions exit before any unit settings or
            // transactions are touched.
            if (doc.IsFamilyDocument) return;
            if (LicenseChecker.IsUnlicensed()) return;
            
            UnitSettings.EnableElectrical(doc);
            // Without cached wire data for this document nothing is tagged; the cache is only read
            // here, never created.
            if (WireCache.Contains(doc))
            {
                var superWires = WireCache.GetOrCreate(doc);
                // Passing true lets an empty view selection fall back to the mouse position as the
                // tag anchor.
                TagDocumentWires(doc, view, superWires, true);
            }
        }
        
        internal void TagDocumentWires(Document doc, View view, SuperWires superWires, bool active = false)
        {
            var wireTagCommand = new WireTagCommand(uiapp);
            var services = new
            {
                FamilyService = new zalrator.WireInConduit.Revit.Services.FamilyService(),
                FamilyLoadService = new zalrator.WireInConduit.Revit.Services.FamilyLoadService(),
                TagInConduitFactory = new zalrator.WireInConduit.Revit.Services.TagInConduitFactory(),
                TagInConduitService = new zalrator.WireInConduit.Revit.Services.TagInConduitService(),
                StorageTagFinderService = new zalrator.WireInConduit.Revit.Services.StorageTagFinderService(),
                ViewTransformService = new zalrator.WireInConduit.Revit.Services.ViewTransformService(),
                TagInOrderService = new zalrator.WireInConduit.Revit.Services.TagInOrderService(),
            };

            var uiDoc = uiapp.ActiveUIDocument;
            var selection = uiDoc.Selection;

            // The three labels are the tag family names; the third one is also used for the basic
            // tag type and the stored tag lookup below.
            var corners = new List<string>() { TextResources.GetLabelOne(), TextResources.GetLabelThree(), TextResources.GetLabelFour() };

            var selectionCommand = new ConduitSelectionCommand(uiapp);
            // Validation must run before CollectGroupedElements, which gathers the elements to
            // process.
            selectionCommand.Validate(corners);
            var elementsInView = selectionCommand.CollectGroupedElements();
            var superWiresDictionary = superWires.Dictionary();

            //Loads
            using (var tg = new TransactionGroup(doc))
            {
                // Loading is grouped so that a failed load of any one family undoes every family
                // loaded earlier in this loop.
                tg.Start(StringTable.Text345());

                foreach (var name in corners)
                {
                    var symbol = services.FamilyService.SelectFamily(doc, name);
                    if (symbol is null)
                    {
                        var load = services.FamilyLoadService.LoadFamily(doc, name, false);
                        if (load is null)
                        {
                            // If a missing family cannot be loaded, the whole run stops here and
                            // no tags are created or deleted.
                            tg.RollBack();
                            return;
                        }
                    }
                }

                tg.Assimilate();
            }

            var family = services.FamilyService.SelectFamily(doc, TextResources.GetLabelFour());
            var symbolBasic = services.FamilyService.GetFamilySymbol(family);

            // The anchor is chosen in order of rising priority: the view crop box corner, then the
            // head of the first existing stored tag, then the mouse.
            var tagPosition = XYZ.Zero;
            {
                // Add Crop Start
                var max = view.CropBox.Max;
                tagPosition += services.ViewTransformService.OfPoint(view, max);
            }

            var tagsInView = services.StorageTagFinderService.Select(doc, view, null, true);

            if (tagsInView.Any())
            {
                // Reusing the first old tag's head keeps a rebuilt stack where the previous one
                // was, since those old tags are deleted later.
                tagPosition = tagsInView.First().TagHeadPosition;
            }

            if (active && !elementsInView.Any())
            {
                var mouseService = new zalrator.WireInConduit.Revit.Services.MouseService();
                if (mouseService.IsMouseInView(uiDoc))
                    tagPosition = mouseService.GetMouse(uiDoc);
            }

            var count = 0;
            var tagRow = 0;

            var tagPositionRow = tagPosition;

            var superWireTagHeadHeight = 0d;

            using (var tg = new TransactionGroup(doc))
            {
                tg.Start(StringTable.Text346());

                using (var transaction = new Transaction(doc))
                {
                    transaction.Start(StringTable.Text347());
                    // Existing multi-category tags of the three families, keyed by the host
                    // element id, so each element's tags can be looked up in one step.
                    var tagInView = TagCollector.TagRegistry.GroupViewTags(doc, view, BuiltInCategory.OST_MultiCategoryTags, corners);
                    foreach (var elementInView in elementsInView)
                    {
                        // Only elements that have an entry in the wire dictionary get their leader
                        // tags checked.
                        if (superWiresDictionary.ContainsKey(elementInView.Id))
                        {
                            if (tagInView.ContainsKey(elementInView.Id) is false)
                            {
                                //Tag Not Found
                                CreateTag(doc, view, elementInView, symbolBasic);
                                continue;
                            }

                            var tags = tagInView[elementInView.Id];
                            bool tagUpdated = false;

                            // Tags whose leader is attached at the end are converted to the basic
                            // type, with the leader line switched off and the attached end set
                            // again.
                            foreach (var independentTag in tags)
                            {
                                if (independentTagService.IsLeaderAttachedEnd(independentTag))
                                {
                                    independentTagService.ChangeType(independentTag, symbolBasic);
                                    independentTagService.SetLeaderLine(independentTag, false);
                                    independentTagService.SetLeaderAttachedEnd(independentTag);
                                    tagUpdated = true;
                                }
                            }

                            foreach (var tag in tags)
                            {
                                // Tags with no leader line or a free leader are removed. A
                                // replacement is made at most once per element, and none is made
                                // if the loop above already updated a tag.
                                if (!independentTagService.IsLeaderLine(tag) || independentTagService.IsLeaderFree(tag))
                                {
                                    doc.Delete(tag.Id);
                                    if (tagUpdated is false)
                                    {
                                        CreateTag(doc, view, elementInView, symbolBasic);
                                        tagUpdated = true;
                                    }
                                }
                            }
                        }
                    }
                    transaction.Commit();
                }

                // Stored tags of the basic family are read before they are deleted, so their hosts
                // and the symbols for those hosts can be registered in the factory.
                var tagsAll = services.StorageTagFinderService.Select(doc, view, TextResources.GetLabelFour(), false);
                foreach (var independentTag in tagsAll)
                {
                    var tagHead = independentTagService.GetHostElement(independentTag);
                    var symbols = wireTagCommand.GetFamilySymbolsForElement(doc, tagHead, superWiresDictionary);
                    services.TagInConduitFactory.Add(tagHead, symbols);
                }

                //Delete
                using (var transaction = new Transaction(doc))
                {
                    transaction.Start(StringTable.Text348());
                    var selectFromView = services.StorageTagFinderService.SelectOwnedByView(doc, view, null, true);
                    // All stored tags owned by the view are removed, together with the tags found
                    // earlier, so the layout below starts with no old stacks.
                    doc.Delete(selectFromView.Select(e => e.Id).ToList());

                    foreach (var tag in tagsInView)
                    {
                        doc.Delete(tag.Id);
                    }
                    transaction.Commit();
                }

                const int tagPerRow = 26;
                const double posFactor = 1.1;

                var tagCountMax = services.TagInConduitFactory.GetSymbols().Count;
                // Worked example: with 60 entries, 60/26+1 = 3 columns and the limit is 1+60/3 =
                // 21 per column; with 10 entries the limit is 11; with 0 entries it is 1.
                var tagRowLimit = 1 + tagCountMax / (tagCountMax / tagPerRow + 1);

                using (var progress = new zalrator.WireInConduit.Extensions.UpdaterDisposable(StringTable.Text349(), tagCountMax, false))
                {
                    foreach (var keyValue in services.TagInConduitFactory.GetSymbols())
                    {
                        progress.Update();
                        var element = doc.GetElement(keyValue.Key);
                        var symbolList = keyValue.Value;

                        IList<IndependentTag> tagSync = new List<IndependentTag>();

                        using (var transaction = new Transaction(doc))
                        {
                            transaction.Start(StringTable.Text312());

                            // Each group is one basic tag plus one copy per extra symbol, all
                            // placed at the current anchor and later ordered and spaced by the
                            // service.
                            var independentTag = independentTagService.Create(doc, view, element, symbolBasic);
                            independentTagService.SetLocation(independentTag, tagPosition);
                            tagSync.Add(independentTag);

                            foreach (var s in symbolList)
                            {
                                var t = independentTagService.Copy(doc, independentTag);
                                independentTagService.ChangeType(t, s);
                                independentTagService.SetLocation(t, tagPosition);
                                tagSync.Add(t);
                            }

                            // tagRow grows once per group, so each group gets a distinct tag name
                            // from the service.
                            var tagName = services.TagInConduitService.GetTagName(tagRow++);
                            services.TagInConduitService.ChangeType(independentTag, tagName);

                            // Other tags whose host is one of the linked element ids for this host
                            // take the same tag name, which ties them to this group.
                            if (services.TagInConduitFactory.GetElementIds().TryGetValue(element.Id, out var ii))
                            {
                                foreach (var ielement in ii)
                                {
                                    foreach (var tag in tagsAll.Where(e => independentTagService.GetHostElementId(e) == ielement))
                                    {
                                        services.TagInConduitService.ChangeType(tag, tagName);
                                    }
                                }
                            }

                            transaction.Commit();
                        }

                        // Ordering has to happen before saving, so that the stored entries and the
                        // later layout follow the service's order.
                        tagSync = services.TagInOrderService.Order(tagSync);

                        using (var transaction = new Transaction(doc))
                        {
                            transaction.Start(StringTable.Text350());
                            foreach (var independentTag in tagSync)
                            {
                                // Each tag is recorded in storage under its own id; these are the
                                // stored tags that the next run finds and deletes.
                                services.StorageTagFinderService.Save(independentTag, independentTag.Id);
                            }
                            transaction.Commit();
                        }

                        // The lowest and highest bounding-box Y of the group's symbols, taken as
                        // vertical vectors, give the space the group needs below and above its
                        // anchor.
                        var offsetBottom = tagSync.Select(e => services.ViewTransformService.GetBoundingBoxXYZ(view, independentTagService.GetFamilySymbol(e)).Min.Y).Min() * XYZ.BasisY;
                        var offsetTop = tagSync.Select(e => services.ViewTransformService.GetBoundingBoxXYZ(view, independentTagService.GetFamilySymbol(e)).Max.Y).Max() * XYZ.BasisY;

                        // The 1.1 factor adds a 10% gap between stacked groups.
                        offsetTop *= posFactor;
                        offsetBottom *= posFactor;

                        if (count > 0)
                        {
                            // From the second group in a column on, the anchor moves down by the
                            // new group's top extent, so it does not overlap the group above.
                            tagPosition += services.ViewTransformService.OfPointWithScale(view, -offsetTop);
                        }

                        // The group's width is the sum of its symbols' bounding-box widths, as the
                        // tags sit side by side.
                        var tagWidth = tagSync.Sum(e =>
                        {
                            var boundingBoxXYZ = services.ViewTransformService.GetBoundingBoxXYZ(view, independentTagService.GetFamilySymbol(e));
                            return boundingBoxXYZ.Max.X - boundingBoxXYZ.Min.X;
                        });

                        // Keeps the widest group in the current column. It is updated before the
                        // column check, so the group that starts a new column also counts toward
                        // the shift.
                        superWireTagHeadHeight = Math.Max(superWireTagHeadHeight, tagWidth);

                        // Example with a limit of 11: groups 0 to 10 fill the first column; at
                        // group 11 count equals 11, so this group starts the next column.
                        if (count >= tagRowLimit)
                        {
                            // count rises by one per group and resets here, so newRows is 1 in
                            // practice.
                            var newRows = count / tagRowLimit;
                            count = 0;
                            tagPositionRow += newRows * services.ViewTransformService.OfPointWithScale(view, XYZ.BasisX * superWireTagHeadHeight);
                            // A small fixed step is added so that neighbouring columns never
                            // touch.
                            tagPositionRow += services.ViewTransformService.OfPointWithScale(view, XYZ.BasisX * 0.01);
                            // A new column starts at the column origin, which discards the
                            // downward offset applied above for this group.
                            tagPosition = tagPositionRow;

                            superWireTagHeadHeight = 0.0;
                        }

                        using (var transaction = new Transaction(doc))
                        {
                            transaction.Start(StringTable.Text351());
                            // Only the first tag is moved; UpdateTagOnElement then arranges the
                            // rest of the group relative to it.
                            independentTagService.SetLocation(tagSync.First(), tagPosition);
                            transaction.Commit();
                        }

                        independentTagService.UpdateTagOnElement(doc, view, tagSync, false, true);

                        // offsetBottom is normally negative (a minimum Y), so adding it moves the
                        // anchor down past this group for the next one.
                        tagPosition += services.ViewTransformService.OfPointWithScale(view, offsetBottom);
                        count++;
                    }
                }

                tg.Assimilate();
            }
        }

        /// <summary>
        /// Must run inside a transaction that the caller has started. The new tag takes the
        /// position the service computes for it and has its leader attached at the end.
        /// </summary>
        private void CreateTag(Document doc, View view, Element element, FamilySymbol symbolBasic)
        {
            var independentTag = independentTagService.Create(doc, view, element, symbolBasic);
            independentTagService.SetLocation(independentTag, independentTagService.GetSpecialPosition(independentTag));
            independentTagService.SetLeaderAttachedEnd(independentTag);
        }

        public void RefreshTagPositions()
        {
            var uiDoc = this.uiapp.ActiveUIDocument;
            var selection = uiDoc.Selection;
            var doc = uiDoc.Document;

            var view = doc.ActiveView;

            // LINQ OrderBy is stable, so the second OrderBy sorts by family name and keeps
            // symbol-name order within each family. Elements in the selection that are not tags
            // are skipped.
            var tags = selection.GetElementIds()
                    .Select(e => doc.GetElement(e)).Where(e => e is IndependentTag)
                    .Select(e => e as IndependentTag).OrderBy(e => independentTagService.GetFamilySymbol(e).Name).OrderBy(e => independentTagService.GetFamily(e).Name)
                    .ToList();

            // Grouping the update lets any transactions it runs be undone as one step.
            using (var tg = new TransactionGroup(doc))
            {
                tg.Start(StringTable.Text290());

                independentTagService.UpdateTagOnElement(doc, view, tags, false, true);
                tg.Assimilate();
            }
        }
    }
}
