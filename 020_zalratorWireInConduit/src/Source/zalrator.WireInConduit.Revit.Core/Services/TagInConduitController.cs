/*
 * Builds a legend of tags for wires in conduit in the active view and relinks the tags on selected
 * elements to it. CreateLegend first makes sure the three tag families are loaded. Inside one
 * transaction group it then normalizes the tags on the selected wire elements, collects the hosts
 * of unmarked tags into TagInConduitFactory, deletes the previous legend, and stacks one new tag
 * group per host in columns. Legend tags are marked through StorageTagFinderService, which is how
 * the next run finds them, reuses their position and deletes them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.Async;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Core.Data;
using zalrator.WireInConduit.Revit.Services;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    internal class TagInConduitController
    {
        private readonly UIApplication uiapp;

        readonly IndependentTagService independentTagService;
        public TagInConduitController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            this.independentTagService = new IndependentTagService();
        }

        /// <summary>
        /// Execute the ActiveExternal
        /// </summary>
        public void Execute()
        {
            var document = uiapp.ActiveUIDocument.Document;
            var view = document.ActiveView;

            // Family documents are skipped, and nothing runs while Api.CheckIsNotFull is true.
            if (document.IsFamilyDocument) return;
            if (Api.CheckIsNotFull) return;

            document.EnsureElectricalEnabled();

            // The legend is built only when CheckSuperWires succeeds, with mouseMove on so the
            // cursor can choose where the legend starts.
            if (SuperStatic.CheckSuperWires(document))
            {
                var superWires = SuperStatic.GetSuperWires(document);
                CreateLegend(document, view, superWires, true);
            }
        }

        /// <summary>
        /// CreateLegend
        /// </summary>
        /// <param name="document"></param>
        /// <param name="view"></param>
        /// <param name="superWires"></param>
        /// <param name="mouseMove">MouseMove on the First item</param>
        internal void CreateLegend(Document document, View view, SuperWires superWires, bool mouseMove = false)
        {
            var dataInConduit = new DataInConduit(uiapp);
            var familyService = new FamilyService();
            var familyLoadService = new FamilyLoadService();
            var tagInConduitFactory = new TagInConduitFactory();
            var tagInConduitService = new TagInConduitService();
            var storageTagFinderService = new StorageTagFinderService();
            var viewTransformService = new ViewTransformService();
            var tagInOrderService = new TagInOrderService();

            var uidocument = uiapp.ActiveUIDocument;
            var uiSelection = uidocument.Selection;
            var categories = new List<string>() { WireInUtil.WireInConduit, WireInUtil.DataInConduit, WireInUtil.TagInConduit };

            var dataSelectionService = new DataSelectionService(uiapp);
            dataSelectionService.Select(categories);
            // When this is empty, the first transaction changes no tags and the mouse position may
            // be used as the start.
            var dataSelection = dataSelectionService.FilterSelectFirst();

            var dictionarySuperWires = superWires.Dictionary();

            // load Families
            using (var transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start("Load Family");

                foreach (var categoryName in categories)
                {
                    // If a family is neither in the document nor loadable, the whole group is
                    // rolled back and the command ends, so no legend is made without all three
                    // families.
                    if (familyService.SelectFamily(document, categoryName) == null && familyLoadService.LoadFamily(document, categoryName) == null)
                    {
                        transactionGroup.RollBack();
                        return;
                    }
                }

                transactionGroup.Assimilate();
            }

            var family = familyService.SelectFamily(document, WireInUtil.TagInConduit);
            var tagTest = familyService.GetFamilySymbol(family);
            // The start position is chosen in order: the transformed top corner of the crop box,
            // then the head of the first existing legend tag, then the mouse point if mouseMove is
            // set, nothing is selected and the cursor is inside the view.
            var viewPosition = XYZ.Zero;
            viewPosition = viewPosition + viewTransformService.OfPoint(view, view.CropBox.Max);

            var allTags = storageTagFinderService.Select(document, view);
            if (allTags.Any())
            {
                viewPosition = allTags.First().TagHeadPosition;
            }
            if (mouseMove && !dataSelection.Any())
            {
                var mouseService = new MouseService();
                if (mouseService.IsMouseInView(uidocument))
                {
                    viewPosition = mouseService.GetMouse(uidocument);
                }
            }

            int countTag = 0;
            int countOrder = 0;
            // originalPosition holds the top of the current column, maxX the widest group in it
            // and countTag the groups placed in it; countOrder is the running legend index used
            // for tag names.
            var originalPosition = viewPosition;
            double maxX = 0;

            using (var transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start("Create Legend");

                using (Transaction t = new Transaction(document))
                {
                    t.Start("Create New Selected Elements Tag");

                    var dictionaryTags = UtilElectricalTag.CollectorIndependentTag.SelectTags(document, view, unchecked((BuiltInCategory)(-2005022)), categories);

                    foreach (var element in dataSelection)
                    {
                        if (dictionarySuperWires.ContainsKey(element.Id) is false) continue;

                        // An element with no tag yet in the category searched above gets a new tag
                        // whose leader is attached to its end.
                        if (dictionaryTags.ContainsKey(element.Id) is false)
                        {
                            // Create tag
                            CreateTagLeaderLine(document, view, element, tagTest);
                        }
                        else
                        {
                            // Change tag
                            var elementTags = dictionaryTags[element.Id];
                            bool createTag = false;
                            foreach (var tag in elementTags)
                            {
                                // Tags whose leader is attached to the end are switched to the
                                // legend tag type, and createTag records that a tag was reused.
                                if (independentTagService.IsLeaderAttachedEnd(tag))
                                {
                                    independentTagService.ChangeType(tag, tagTest);
                                    independentTagService.SetLeaderLine(tag, false);
                                    independentTagService.SetLeaderAttachedEnd(tag);
                                    createTag = true;
                                }
                            }

                            // Delete
                            foreach (var tag in elementTags)
                            {
                                // Tags that have no leader or have a free leader are deleted, and
                                // at most one replacement is created for the element when no tag
                                // was reused.
                                if (independentTagService.IsLeaderLine(tag) == false || independentTagService.IsLeaderFree(tag) == true)
                                {
                                    document.Delete(tag.Id);
                                    if (createTag == false)
                                    {
                                        CreateTagLeaderLine(document, view, element, tagTest);
                                        createTag = true;
                                    }
                                }
                            }
                        }
                    }

                    t.Commit();
                }

                // With a family name given and contain false, this picks tags of the tag family
                // that carry no storage entity, so legend tags from earlier runs are left out.
                var tags = storageTagFinderService.Select(document, view, WireInUtil.TagInConduit, false);
                foreach (var tag in tags)
                {
                    var element = independentTagService.GetHostElement(tag);
                    var dataPair = dataInConduit.WireFamilySymbolOnElement(document, element, dictionarySuperWires);
                    tagInConduitFactory.Add(element, dataPair);
                }

                using (Transaction t = new Transaction(document))
                {
                    t.Start("Delete All Tags");
                    // delete all other tags
                    var visibleTags = storageTagFinderService.SelectOwnedByView(document, view);
                    // Marked tags owned by the view and marked tags visible in it are removed, so
                    // the new legend replaces the old one instead of adding to it.
                    document.Delete(visibleTags.Select(e => e.Id).ToList());
                    foreach (var tag in allTags)
                    {
                        document.Delete(tag.Id);
                    }
                    t.Commit();
                }

                // Update Task and show function
                int take = 26;
                double offsetRatio = 1.1;
                var countLegends = tagInConduitFactory.GetSymbols().Count;
                // takeIndex is the column height: the legends are split into countLegends / take +
                // 1 columns, and one is added to the result. For 60 legends, 60 / 26 = 2, so 60 /
                // 3 + 1 = 21; for 10 legends, 10 / 1 + 1 = 11. The divisor is never below one, so
                // zero legends give 1.
                var takeIndex = 1 + (countLegends / (countLegends / take + 1));
                using (var updater = new zalrator.WireInConduit.Extensions.UpdaterDisposable("Tags", countLegends, false))
                {
                    foreach (var pair in tagInConduitFactory.GetSymbols())
                    {
                        updater.Update();
                        var element = document.GetElement(pair.Key);
                        var symbols = pair.Value;

                        IList<IndependentTag> tags2 = new List<IndependentTag>();
                        using (var t = new Transaction(document))
                        {
                            t.Start("TransactionName");

                            // The first tag uses the legend tag type, and each further tag is a
                            // copy of it retyped to one of the element's symbols, all placed at
                            // the current position.
                            var tagFirst = independentTagService.Create(document, view, element, tagTest);
                            independentTagService.SetLocation(tagFirst, viewPosition);
                            tags2.Add(tagFirst);

                            foreach (var symbol in symbols)
                            {
                                var tagNext = independentTagService.Copy(document, tagFirst);
                                independentTagService.ChangeType(tagNext, symbol);
                                independentTagService.SetLocation(tagNext, viewPosition);
                                tags2.Add(tagNext);
                            }

                            // countOrder rises once per group, so the groups receive the names for
                            // indexes 0, 1, 2 and so on.
                            var tagName = tagInConduitService.GetTagName(countOrder++);
                            tagInConduitService.ChangeType(tagFirst, tagName);

                            // change other tags
                            if (tagInConduitFactory.GetElementIds().TryGetValue(element.Id, out var ids))
                            {
                                foreach (var id in ids)
                                {
                                    foreach (var otherTag in tags.Where(e => independentTagService.GetHostElementId(e) == id))
                                    {
                                        tagInConduitService.ChangeType(otherTag, tagName);
                                    }
                                }
                            }


                            t.Commit();
                        }

                        // Storage is written after ordering and on every tag in the group, so
                        // Contain becomes true for them and later searches with contain false skip
                        // them.
                        tags2 = tagInOrderService.Order(tags2);

                        using (Transaction t = new Transaction(document))
                        {
                            t.Start("Add Tag Storage");
                            foreach (var tag in tags2)
                            {
                                storageTagFinderService.Save(tag, tag.Id);
                            }
                            t.Commit();
                        }

                        var minY = tags2.Select(t => viewTransformService.GetBoundingBoxXYZ(view, independentTagService.GetFamilySymbol(t)).Min.Y).Min() * XYZ.BasisY;
                        var maxY = tags2.Select(t => viewTransformService.GetBoundingBoxXYZ(view, independentTagService.GetFamilySymbol(t)).Max.Y).Max() * XYZ.BasisY;

                        // The group's vertical extent comes from the type bounding boxes in the
                        // view and is widened by ten percent, which leaves a gap between
                        // consecutive groups.
                        maxY = maxY * offsetRatio;
                        minY = minY * offsetRatio;
                        var widthTotal = tags2.Sum(
                            t =>
                            {
                                var bb = viewTransformService.GetBoundingBoxXYZ(view, independentTagService.GetFamilySymbol(t));
                                return bb.Max.X - bb.Min.X;
                            });
                        // maxX keeps the largest summed width of any group in the column, so the
                        // next column can clear it.
                        maxX = System.Math.Max(maxX, widthTotal);

                        if (countTag > 0)
                        {
                            // Each group after the first in a column is shifted by the negated top
                            // of its scaled extent; together with the shift by minY after
                            // placement, this stacks the groups down the view.
                            viewPosition = viewPosition + viewTransformService.OfPointWithScale(view, -maxY);
                        }
                        // Once the column holds takeIndex groups, a new column starts: the column
                        // origin moves right by takeRatio times the widest group plus a small gap,
                        // and the counters reset. With takeIndex 21, the 22nd group sees countTag
                        // 21, so takeRatio is 1.
                        if (countTag >= takeIndex)
                        {
                            int takeRatio = countTag / takeIndex;
                            countTag = 0;
                            originalPosition = originalPosition + takeRatio * viewTransformService.OfPointWithScale(view, XYZ.BasisX * maxX);
                            originalPosition = originalPosition + viewTransformService.OfPointWithScale(view, XYZ.BasisX * 0.01);
                            viewPosition = originalPosition;
                            maxX = 0;
                        }

                        using (var t = new Transaction(document))
                        {
                            t.Start("Move Legend");
                            // Only the first tag is moved here, and UpdateTagOnElement is then
                            // given the whole group.
                            independentTagService.SetLocation(tags2.First(), viewPosition);
                            t.Commit();
                        }

                        independentTagService.UpdateTagOnElement(document, view, tags2, false, true);
                        
                        // After placement, the position advances by the scaled bottom of the
                        // group's extent, ready for the next group.
                        viewPosition = viewPosition + viewTransformService.OfPointWithScale(view, minY);
                        countTag++;
                    }
                }

                // The transactions are merged, so a single undo removes the whole legend.
                transactionGroup.Assimilate();
            }
        }


        /// <summary>
        /// Creates a tag of the given type at the position GetSpecialPosition returns for it, then
        /// attaches its leader to the end.
        /// </summary>
        private void CreateTagLeaderLine(Document document, View view, Element element, FamilySymbol familySymbol)
        {
            var tag = independentTagService.Create(document, view, element, familySymbol);
            independentTagService.SetLocation(tag, independentTagService.GetSpecialPosition(tag));
            independentTagService.SetLeaderAttachedEnd(tag);
        }

        public void ExecuteMoveTags()
        {
            var uiSelection = uiapp.ActiveUIDocument.Selection;
            var document = uiapp.ActiveUIDocument.Document;
            var view = document.ActiveView;

            // Only IndependentTag elements from the current selection are kept. Because OrderBy is
            // stable, the final list is ordered by family name, and by type name within each
            // family.
            var selection = uiSelection.GetElementIds()
                .Select(id => document.GetElement(id)).Where(e => e is IndependentTag).Select(e => e as IndependentTag)
                .OrderBy(e => independentTagService.GetFamilySymbol(e).Name)
                .OrderBy(e => independentTagService.GetFamily(e).Name)
                .ToList();

            using (var transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start("Name");
                independentTagService.UpdateTagOnElement(document, view, selection, false, true);
                transactionGroup.Assimilate();
            }
        }
    }
}
