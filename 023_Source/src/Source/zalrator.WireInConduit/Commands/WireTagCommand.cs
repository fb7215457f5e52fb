using App.ConnectorTools;
using CircuitParameterHelpers;
using Resources;
using zalrator.WireInConduit;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Commands
{
    class WireTagCommand : AppApplicationCommand
    {
        private const Autodesk.Revit.DB.BuiltInCategory TagCategory = Autodesk.Revit.DB.BuiltInCategory.OST_MultiCategoryTags;

        private readonly IndependentTagService inderIndependentTagService;

        public WireTagCommand(Autodesk.Revit.UI.UIApplication commandData) : base(commandData)
        {
            this.inderIndependentTagService = new IndependentTagService();
        }

        [Obsolete("Use ExecuteAddTags")]
        public void ExecuteAddTags()
        {
            Autodesk.Revit.DB.Document doc;
            doc = GetDocument();

            if (doc.IsFamilyDocument)
            {
                return;
            }

            if (LicenseChecker.IsUnlicensed())
            {
                return;
            }

            UnitSettings.EnableElectrical(doc);

            if (WireCache.Contains(doc))
            {
                zalrator.WireInConduit.SuperWires superWires;

                superWires = WireCache.GetOrCreate(doc);

                this.AddTagsToWires(superWires);
            }
        }


        public void AddTagsToWires(zalrator.WireInConduit.SuperWires sw)
        {
            Autodesk.Revit.UI.UIApplication uiapp;
            Autodesk.Revit.UI.UIDocument uiDoc;
            Autodesk.Revit.DB.Document doc;

            uiapp = GetUIApplication();
            uiDoc = GetUIDocument();
            doc = GetDocument();

            System.String label;
            System.String family;
            System.String type;

            label = TextResources.GetLabelThree();
            family = TextResources.GetLabelOne();
            type = TextResources.GetLabelFour();

            List<System.String> group = new List<System.String>()
            {
                label,
                family,
                type
            };

            ParameterInitializer.CreateParameters(doc);

            ConduitSelectionCommand selectionCommand;
            selectionCommand = new ConduitSelectionCommand(uiapp);

            if (!selectionCommand.Validate(group))
            {
                return;
            }

            List<Autodesk.Revit.DB.ElementId> tagIds;
            tagIds = new List<Autodesk.Revit.DB.ElementId>();

            using (Autodesk.Revit.DB.TransactionGroup transactionGroup = new Autodesk.Revit.DB.TransactionGroup(doc))
            {
                transactionGroup.Start(StringTable.Text89());

                if (!this.EnsureFamiliesLoaded())
                {
                    transactionGroup.RollBack();
                    return;
                }

                List<Autodesk.Revit.DB.Element> FamilySymbolTagsInstances = selectionCommand.CollectGroupedElements();

                TagCollector.TagRegistry.ReloadTags(doc, TagCategory, group);

                Autodesk.Revit.DB.View tagView;
                tagView = ViewHelpers.GetPrimaryView(doc.ActiveView);

                if (FamilySymbolTagsInstances.Count == 1)
                {
                    bool ActiveUIDocument;
                    ActiveUIDocument = UIDocumentExtensions.IsCursorInView(uiapp.ActiveUIDocument, null) && !ViewHelpers.IsActiveViewNotInWindowTitle(uiapp.ActiveUIDocument);

                    if (ActiveUIDocument)
                    {
                        Autodesk.Revit.DB.XYZ cursorPosition;
                        cursorPosition = UIDocumentExtensions.GetCursorWorldPoint(uiapp.ActiveUIDocument, null);

                        foreach (Autodesk.Revit.DB.Element Element in FamilySymbolTagsInstances)
                        {
                            this.MoveTagsToPosition(doc, tagView, Element, cursorPosition);
                        }

                        TagCollector.TagRegistry.SetPendingHeadPosition(cursorPosition);
                    }
                }
                else
                {
                    TagCollector.TagRegistry.SetPendingHeadPosition((Autodesk.Revit.DB.XYZ)null);
                }

                Dictionary<Autodesk.Revit.DB.ElementId, List<SuperWire>> wiresByElement;
                wiresByElement = sw.Dictionary();

                using (UpdaterDisposable w = new UpdaterDisposable(StringTable.Text105(), FamilySymbolTagsInstances.Count, false))
                {
                    foreach (Autodesk.Revit.DB.Element element in FamilySymbolTagsInstances)
                    {
                        List<Autodesk.Revit.DB.FamilySymbol> familySymbols;
                        familySymbols = this.GetFamilySymbolsForElement(doc, element, wiresByElement);

                        if (familySymbols.Any())
                        {
                            IList<Autodesk.Revit.DB.ElementId> createdTagIds;

                            createdTagIds = this.UpdateTagsOnElement(doc, tagView, element, familySymbols);

                            tagIds.AddRange(createdTagIds);
                        }
                        else
                        {
                            this.DeleteTagsOnElement(doc, tagView, element);
                        }

                        if (w.Update()) break;
                    }
                }
                transactionGroup.Assimilate();
            }

            if (tagIds.Count > 0)
            {
                Autodesk.Revit.UI.Selection.Selection selection = uiapp.ActiveUIDocument.Selection;
                tagIds.AddRange(selection.GetElementIds());
                uiapp.ActiveUIDocument.Selection.SetElementIds(tagIds);
            }
        }

        public void RetagWires()
        {
            Autodesk.Revit.DB.Document doc;

            doc = GetDocument();

            if (doc.IsFamilyDocument)
            {
                return;
            }

            if (LicenseChecker.IsUnlicensed())
            {
                return;
            }

            if (WireCache.Contains(doc))
            {
                zalrator.WireInConduit.SuperWires sw;

                sw = WireCache.GetOrCreate(doc);

                this.RetagWiresInViews(sw);

                try
                {
                    GetUIDocument().Selection.SetElementIds(new List<Autodesk.Revit.DB.ElementId>());
                    new ConduitTagger(GetUIApplication()).TagDocumentWires(GetDocument(), GetDocument().ActiveView, sw, false);
                }
                catch { }
            }
        }

        private void RetagWiresInViews(zalrator.WireInConduit.SuperWires sw)
        {
            Autodesk.Revit.UI.UIApplication uiapp;
            Autodesk.Revit.UI.UIDocument uiDoc;
            Autodesk.Revit.DB.Document doc;

            uiapp = GetUIApplication();
            uiDoc = GetUIDocument();
            doc = GetDocument();

            System.String label;
            System.String family;
            System.String type;

            label = TextResources.GetLabelThree();
            family = TextResources.GetLabelOne();
            type = TextResources.GetLabelFour();

            List<System.String> group = new List<System.String>()
            {
                label,
                family,
                type
            };

            ParameterInitializer.CreateParameters(doc);

            Autodesk.Revit.DB.View activeView;

            activeView = uiapp.ActiveUIDocument.ActiveView;

            System.Collections.Generic.IList<Autodesk.Revit.UI.UIView> openViews;
            int untaggedCount;

            openViews = uiapp.ActiveUIDocument.GetOpenUIViews();
            untaggedCount = 0;

            Dictionary<Autodesk.Revit.DB.ElementId, List<Autodesk.Revit.DB.IndependentTag>> tagsByView;

            tagsByView = TagCollector.TagRegistry.GroupFilteredTags(doc, TagCategory, group);

            if (tagsByView.Count > 2)
            {
                IEnumerable<ViewModel> selectedViews;

                selectedViews = SelectElementView.ShowDialog(tagsByView.Keys
                    .OrderByDescending(n => n == activeView.Id)
                    .Select(n => doc.GetElement(n) as Autodesk.Revit.DB.View)
                    .Select(n => new ViewModel(n))
                    , StringTable.StringAt858()
                    , (Action<SelectElementView>)(n =>
                    {
                        SelectElementView.ElementsViewModel update;
                        update = n.GetViewModel();

                        /* -- Auto Select the Active View -- */
                        ViewModel activeViewModel;

                        activeViewModel = update.Elements.OfType<ViewModel>()
                            .FirstOrDefault(viewModel => viewModel.GetView().Id == activeView.Id);

                        if (activeViewModel != null)
                        {
                            update.ElementsSelected.Add(activeViewModel);
                        }
                    }));

                if (!selectedViews.Any())
                {
                    return;
                }

                tagsByView = tagsByView
                    .Where(n => selectedViews.Select(x => x.GetView().Id).Contains(n.Key))
                    .ToDictionary(n => n.Key, n => n.Value);
            }

            using (Autodesk.Revit.DB.TransactionGroup transactionGroup = new Autodesk.Revit.DB.TransactionGroup(doc))
            {
                transactionGroup.Start(StringTable.StringAt859());

                if (!this.EnsureFamiliesLoaded())
                {
                    transactionGroup.RollBack();
                    return;
                }

                TagCollector.TagRegistry.ReloadTags(doc, TagCategory, group);

                Dictionary<Autodesk.Revit.DB.ElementId, List<SuperWire>> wiresByElement;

                wiresByElement = sw.Dictionary();

                using (UpdaterDisposable w = new UpdaterDisposable(StringTable.Text105(), tagsByView.Count, false))
                {
                    foreach (KeyValuePair<Autodesk.Revit.DB.ElementId, List<Autodesk.Revit.DB.IndependentTag>> Element in tagsByView)
                    {
                        Autodesk.Revit.DB.View currentView;

                        Autodesk.Revit.DB.Element element;

                        element = doc.GetElement(Element.Key);

                        currentView = element as Autodesk.Revit.DB.View;

                        if (currentView != null)
                        {
                            ViewHelpers.SetActiveView(uiapp.ActiveUIDocument, currentView);

                            List<Autodesk.Revit.DB.Element> FamilySymbolTags;

                            FamilySymbolTags = Element.Value.Select(n => this.inderIndependentTagService.GetHostElementId(n))
                                .Distinct()
                                .Select(n => doc.GetElement(n))
                                .ToList();

                            using (UpdaterDisposable w2 = new UpdaterDisposable(StringTable.StringAt860() + currentView.Name, FamilySymbolTags.Count, false))
                            {
                                foreach (Autodesk.Revit.DB.Element FamilySymbolTag in FamilySymbolTags)
                                {
                                    List<Autodesk.Revit.DB.FamilySymbol> familySymbols;
                                    familySymbols = this.GetFamilySymbolsForElement(doc, FamilySymbolTag, wiresByElement);

                                    if (familySymbols.Any())
                                    {
                                        this.UpdateTagsOnElement(doc, currentView, FamilySymbolTag, familySymbols);
                                    }
                                    else
                                    {
                                        this.DeleteTagsOnElement(doc, currentView, FamilySymbolTag);
                                        untaggedCount++;
                                    }

                                    w2.Update();
                                }
                            }

                            if (!openViews.Where(view => view.ViewId == currentView.Id).Any())
                            {
                                ViewHelpers.ActivateView(uiapp.ActiveUIDocument, currentView);
                            }
                        }
                    }
                }

                ViewHelpers.SetActiveView(uiapp.ActiveUIDocument, activeView);

                if (untaggedCount > 0)
                {
                    Log.Show($"{untaggedCount}{StringTable.StringAt861()}", StringTable.Text48(), false);
                }

                transactionGroup.Assimilate();
            }
        }

        public List<Autodesk.Revit.DB.FamilySymbol> GetFamilySymbolsForElement(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Element element, Dictionary<Autodesk.Revit.DB.ElementId, List<SuperWire>> SuperWireDic)
        {
            List<SuperWire> SW;
            List<Autodesk.Revit.DB.FamilySymbol> FamilySymbolTags;

            FamilySymbolTags = new List<Autodesk.Revit.DB.FamilySymbol>();

            if (SuperWireDic.TryGetValue(element.Id, out SW))
            {
                SW = SW
                    .Where(n => !n.IsTypeNull())
                    .ToList();

                SW = SW
                    .Where(n => !n.ElectricalSystem.IsHidden(doc.ActiveView))
                    .ToList();

                /* Create the Data Tags */
                List<SuperWire> TagData;

                TagData = SW
                    .Where(n => n.IsTypeData())
                    .ToList();

                FamilySymbolTags.AddRange(
                    this.CreateDataTagSymbols(TagData)
                );

                List<SuperWire> TagElectrical;

                TagElectrical = SW
                    .Where(n => n.IsTypeElectrical())
                    .ToList();

                FamilySymbolTags.AddRange(
                    this.CreateElectricalTagSymbols(TagElectrical)
                );
            }
            return FamilySymbolTags;
        }

        private IEnumerable<Autodesk.Revit.DB.FamilySymbol> CreateElectricalTagSymbols(List<SuperWire> SW)
        {
            return new zalrator.WireInConduit.WireInConduit(GetUIApplication()).SelectPowerFamilySymbol(SW);
        }
        
        private String GetWireSize(SuperWire sw)
        {
            String Suffix;

            Suffix = sw.TagMaterialName();

            /* -- Return SizeName if TagMaterialName is empty -- */
            if (Suffix.Equals(String.Empty))
            {
                Suffix = sw.SizeName(true);
            }

            return Suffix;
        }

        private IEnumerable<Autodesk.Revit.DB.FamilySymbol> CreateDataTagSymbols(List<SuperWire> SW)
        {
            List<Autodesk.Revit.DB.FamilySymbol> FS;

            FS = new List<Autodesk.Revit.DB.FamilySymbol>();

            SuperWire SuperWire;

            SuperWire = SW.FirstOrDefault();

            if (SuperWire == null)
            {
                return FS;
            }

            var superWireDocument = SuperWire.Circuit?.Document;
            if (superWireDocument != null)
                LabelGroupUtils.GroupNotation = ParameterInitializer.DataSeparatorAccess.GetDataSeparator(superWireDocument);
            
            Dictionary<String, List<SuperWire>> each;

            each = SW
                .GroupBy(this.GetWireSizeOrEmpty)
                .ToDictionary(n => n.Key, n => n.ToList());

            if (!string.IsNullOrEmpty(LabelGroupUtils.GroupNotation))
            {
                foreach (var item in each)
                {
                    var GroupObjects = LabelGroupUtils
                        .GroupObjects(item.Value, n => n.GetName(true));

                    using (UpdaterDisposable w = new UpdaterDisposable(StringTable.Text105(), GroupObjects.Count, false))
                    {
                        foreach (var EachWireLabel in GroupObjects.OrderBy(n => StringExtensions.PadLeftTo(n.Value.First().GetName(true), 5)))
                        {
                            w.Update();

                            String TagMaterialName;

                            TagMaterialName = EachWireLabel.Key;

                            List<SuperWire> SuperWires;
                            SuperWires = EachWireLabel.Value;

                            /* -- Get Info to Create the Family -- */
                            SuperWire sw;

                            sw = SuperWires.First();

                            String WireSize;

                            /* -- Create a tag for only once eachSize -- */
                            WireSize = this.GetWireSize(sw);

                            int EachCount;
                            string label;

                            /* Tag with the quantity of circuit */
                            EachCount = SuperWires.Count;

                            label = TagMaterialName;

                            if (String.IsNullOrWhiteSpace(WireSize))
                            {
                                WireSize = sw.NoneCableSizeName;
                            }

                            /* -- Parse invalid characters -- */
                            WireSize = StringExtensions.RemoveForbiddenChars(StringExtensions.ReplaceSpaces(WireSize, StringTable.Text97()));
                            label = StringExtensions.RemoveForbiddenChars(StringExtensions.ReplaceSpaces(label, StringTable.Text97()));

                            FS.Add(
                                this.CreateTagSymbol(WireSize, EachCount, label)
                            );
                        }
                    }
                }
            }
            else
            {
                using (UpdaterDisposable w = new UpdaterDisposable(StringTable.Text105(), each.Count, false))
                {
                    foreach (var item in each.OrderBy(n => StringExtensions.PadLeftTo(n.Value.First().GetName(true), 5)))
                    {
                        w.Update();

                        String TagMaterialName;

                        TagMaterialName = item.Key;

                        List<SuperWire> SuperWires;
                        SuperWires = item.Value;

                        /* -- Get Info to Create the Family -- */
                        SuperWire sw;

                        sw = SuperWires.First();

                        String WireSize;

                        /* -- Create a tag for only once eachSize -- */
                        WireSize = this.GetWireSize(sw);

                        int EachCount;
                        string label;

                        EachCount = SuperWires.Count;
                        label = ElectricalSystemExtensions.GetElementName(sw.ElectricalSystem);

                        if (TagMaterialName == WireSize)
                        {
                            label = StringTable.Text9();
                        }

                        if (String.IsNullOrWhiteSpace(WireSize))
                        {
                            WireSize = sw.NoneCableSizeName;
                        }

                        /* -- Parse invalid characters -- */
                        WireSize = StringExtensions.RemoveForbiddenChars(StringExtensions.ReplaceSpaces(WireSize, StringTable.Text97()));

                        label = StringExtensions.RemoveForbiddenChars(StringExtensions.ReplaceSpaces(label, StringTable.Text97()));

                        FS.Add(
                            this.CreateTagSymbol(WireSize, EachCount, label)
                        );
                    }
                }
            }

            FS = FS
                .Where(n => n != null)
                .ToList();

            return FS;
        }

        private Autodesk.Revit.DB.FamilySymbol CreateTagSymbol(String label, int eachCount, String LabelTag = "")
        {
            Autodesk.Revit.DB.Document doc;

            String FamilyName;
            String NameType;
            Autodesk.Revit.DB.FamilySymbol familySymbol;

            doc = GetDocument();

            FamilyName = StringTable.Text91();

            NameType = $"{eachCount}{StringTable.fF()}{label}";

            if (eachCount == 1)
            {
                NameType = label;
            }

            if (LabelTag != StringTable.Text9())
            {
                NameType = LabelTag + StringTable.Text97() + NameType;
            }

            /* -- Parse invalid characters -- */
            NameType = StringExtensions.RemoveForbiddenChars(NameType);

            familySymbol = PartTypeResolver.A(doc, TagCategory, FamilyName, NameType);

            if (familySymbol == null)
            {
                using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc))
                {
                    transaction.Start(StringTable.Text117());

                    familySymbol = PartTypeResolver.b(doc, TagCategory, FamilyName);

                    familySymbol = familySymbol.Duplicate(NameType) as Autodesk.Revit.DB.FamilySymbol;

                    Autodesk.Revit.DB.Parameter B;
                    Autodesk.Revit.DB.Parameter QUANTITY;
                    Autodesk.Revit.DB.Parameter VALUE_AsInteger;

                    B = familySymbol.LookupParameter(StringTable.Text118());
                    if (B != null)
                    {
                        B.Set(LabelTag);
                    }

                    QUANTITY = familySymbol.LookupParameter(StringTable.Text119());
                    if (QUANTITY != null)
                    {
                        QUANTITY.Set(label);
                    }

                    VALUE_AsInteger = familySymbol.LookupParameter(StringTable.Text112());
                    if (VALUE_AsInteger != null)
                    {
                        VALUE_AsInteger.Set(eachCount);
                    }

                    zalrator.WireInConduit.WireInConduit.FamilySymbolWireConfigureDPlus(doc, familySymbol, 0, 32);

                    transaction.Commit();
                }
            }

            return familySymbol;
        }

        private IList<Autodesk.Revit.DB.ElementId> UpdateTagsOnElement(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View View, Autodesk.Revit.DB.Element host, List<Autodesk.Revit.DB.FamilySymbol> FS)
        {
            if (!FS.Any())
            {
                return new List<Autodesk.Revit.DB.ElementId>();
            }

            Autodesk.Revit.DB.FamilySymbol OriginalFamilySymbol;

            OriginalFamilySymbol = FS.First();

            /* Old Tags to Delete */
            List<Autodesk.Revit.DB.IndependentTag> Tags;

            Tags = TagCollector.TagRegistry.GetTagsForElementInView(View, host);

            Autodesk.Revit.DB.IndependentTag firstTag;
            firstTag = Tags.FirstOrDefault(tag =>
            {
                Autodesk.Revit.DB.FamilySymbol indTagFamSymb = doc.GetElement(tag.GetTypeId()) as Autodesk.Revit.DB.FamilySymbol;

                if (indTagFamSymb.FamilyName.Equals(TextResources.GetLabelFour()))
                    return true;
                else
                    return false;
            });

            if (firstTag != null)
            {
                /* Clear the FamilySymbol, don't create duplicates Tags */
                FS.Clear();

                /* Remove Tag First */
                Tags.Remove(firstTag);
            }
            else
            {
                foreach (var item in Tags.ToList())
                {
                    string item_Name = item.Name;

                    foreach (var FamilySymbol in FS.ToList())
                    {
                        /* Remove Duplicate FamilySymbol Tag */
                        if (FamilySymbol.Name.Equals(item_Name))
                        {
                            FS.Remove(FamilySymbol);
                            Tags.Remove(item);
                        }
                    }
                }
            }

            /* Delete Tags not in the FS List */
            this.DeleteTags(doc, host, Tags);

            IList<Autodesk.Revit.DB.ElementId> TagsIds;

            TagsIds = this.CreateTags(doc, View, host, FS);

            this.ArrangeTags(doc, View, host, OriginalFamilySymbol.Family);

            return TagsIds;
        }

        private void MoveTagsToPosition(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View View, Autodesk.Revit.DB.Element host, Autodesk.Revit.DB.XYZ xYZ)
        {
            List<Autodesk.Revit.DB.IndependentTag> Tags;

            Tags = TagCollector.TagRegistry.GetTagsForElementInView(View, host);

            if (Tags.Any())
            {
                Autodesk.Revit.DB.Transaction transaction;
                transaction = new Autodesk.Revit.DB.Transaction(doc);
                transaction.Start(StringTable.StringAt862());

                TransactionHelpers.AppendMarker(transaction);

                foreach (Autodesk.Revit.DB.IndependentTag Tag in Tags.ToList())
                {
                    /* Remove Leader */
                    if (Tag.HasLeader)
                    {
                        Tag.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.LEADER_LINE).Set(0);
                    }

                    Tag.TagHeadPosition = xYZ;
                }
                transaction.Commit();
            }
        }

        private IList<Autodesk.Revit.DB.ElementId> CreateTags(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View View, Autodesk.Revit.DB.Element host, IList<Autodesk.Revit.DB.FamilySymbol> FS)
        {
            IList<Autodesk.Revit.DB.ElementId> TagsIds;
            TagsIds = new List<Autodesk.Revit.DB.ElementId>();

            foreach (Autodesk.Revit.DB.FamilySymbol fs in FS)
            {
                Autodesk.Revit.DB.ElementId Id;
                Id = this.CreateTag(doc, View, host, fs);
                if (Id != Autodesk.Revit.DB.ElementId.InvalidElementId)
                {
                    TagsIds.Add(Id);
                }
            }

            return TagsIds;
        }

        private Autodesk.Revit.DB.ElementId CreateTag(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.View View, Autodesk.Revit.DB.Element host, Autodesk.Revit.DB.FamilySymbol fs)
        {
            /* Transform CropBox to get the correct position on tags */
            Autodesk.Revit.DB.Transform transform;

            transform = View.CropBox.Transform;

            transform.Origin = new Autodesk.Revit.DB.XYZ(0, 0, 0);

            transform = transform.ScaleBasis(View.Scale);

            using (Autodesk.Revit.DB.Transaction t = new Autodesk.Revit.DB.Transaction(document))
            {
                t.Start(StringTable.Text320());

                this.EnsureDefaultTagType(document, fs);

                try
                {
                    double Offset;

                    Autodesk.Revit.DB.XYZ position;
                    if (!TryGetElementLocation(out position, host))
                        return Autodesk.Revit.DB.ElementId.InvalidElementId;

                    Autodesk.Revit.DB.XYZ middlePosition;
                    middlePosition = position;

                    Offset = 5;

                    /* Convert millimeters to feet */
                    Offset /= 304.8;

                    double RotationZ;

                    TryGetElementRotation(out RotationZ, host, View);
                    RotationZ += Math.PI / 2;

                    bool inverse;
                    List<Autodesk.Revit.DB.IndependentTag> tags;

                    tags = this.GetOrderedTags(document, View, host.Id, out inverse, fs.Family.Id).ToList();

                    Autodesk.Revit.DB.IndependentTag IndependentTag;

                    IndependentTag = Autodesk.Revit.DB.IndependentTag.Create(document, fs.Id, View.Id,
                        new Autodesk.Revit.DB.Reference(host), false, Autodesk.Revit.DB.TagOrientation.Horizontal, middlePosition);

                    /* Get Bounding from Label */
                    Autodesk.Revit.DB.BoundingBoxXYZ boundingBoxXYZ;
                    boundingBoxXYZ = this.GetTagBoundingBox(document, View, IndependentTag.Id);

                    Autodesk.Revit.DB.XYZ Offset_Cos_Sin_0;
                    Offset_Cos_Sin_0 = new Autodesk.Revit.DB.XYZ(Math.Cos(RotationZ), Math.Sin(RotationZ), 0);

                    Offset_Cos_Sin_0 = Offset_Cos_Sin_0.Multiply(Offset);

                    Offset_Cos_Sin_0 += (Math.Cos(RotationZ))
                        * (boundingBoxXYZ.Max.X - boundingBoxXYZ.Min.X) / 2d * Autodesk.Revit.DB.XYZ.BasisX;

                    IndependentTag.TagHeadPosition = middlePosition + transform.OfPoint(Offset_Cos_Sin_0);

                    if (tags.Count > 0)
                    {
                        Autodesk.Revit.DB.IndependentTag tag1;

                        tag1 = tags.Last();
                        middlePosition = tag1.TagHeadPosition;

                        IndependentTag.TagHeadPosition = middlePosition;
                    }

                    if (ParameterInitializer.TagSettingAccess.IsTagRotation(document) && inderIndependentTagService.IsFamilyRotateWithComponent(IndependentTag))
                    {
                        IndependentTag.TagHeadPosition = position;
                    }

                    t.Commit();

                    TagCollector.TagRegistry.AddTagForElement(host, IndependentTag);

                    return IndependentTag.Id;
                }
                catch (Exception ex)
                {
                    zalrator.WireInConduit.Log.WriteLine(ex.Message ?? StringTable.Text9(),
                        StringTable.StringAt863(), StringTable.StringAt864(), 1001);
                    t.RollBack();
                    return Autodesk.Revit.DB.ElementId.InvalidElementId;
                }
            }
        }

        private void ArrangeTags(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View View, Autodesk.Revit.DB.Element host, Autodesk.Revit.DB.Family OriginalFamily)
        {
            bool inverse;
            IList<Autodesk.Revit.DB.IndependentTag> Tags;

            Tags = this.GetOrderedTags(doc, View, host.Id, out inverse, OriginalFamily.Id).ToList();

            if (Tags.Count == 0)
            {
                return;
            }

            Tags = new TagInOrderService().Order(Tags);

            this.inderIndependentTagService.UpdateTagOnElement(doc, View, Tags, inverse, false);

            Autodesk.Revit.DB.IndependentTag firstTag;

            firstTag = Tags.First();

            if (this.inderIndependentTagService.IsFamilyRotateWithComponent(firstTag))
            {
                if (this.IsTagOverlappingHost(doc, View, host, firstTag))
                {
                    this.inderIndependentTagService.UpdateTagOnElementRotation(doc, View, Tags, inverse);
                }

                return;
            }
        }

        private bool IsTagOverlappingHost(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View View, Autodesk.Revit.DB.Element host, Autodesk.Revit.DB.IndependentTag firstTag)
        {
            Autodesk.Revit.DB.Transform viewTransform;

            viewTransform = View.CropBox.Transform;

            int scale;

            scale = View.Scale;

            if (host.Location is Autodesk.Revit.DB.LocationCurve LC)
            {
                Autodesk.Revit.DB.XYZ sP;
                Autodesk.Revit.DB.XYZ eP;
                Autodesk.Revit.DB.XYZ headPosition;

                sP = LC.Curve.GetEndPoint(0);
                eP = LC.Curve.GetEndPoint(1);

                headPosition = firstTag.TagHeadPosition;

                Autodesk.Revit.DB.BoundingBoxXYZ bbox;
                bbox = GetTagBoundingBox(doc, View, firstTag.Id);

                sP = viewTransform.Inverse.OfPoint(sP);
                eP = viewTransform.Inverse.OfPoint(eP);
                headPosition = viewTransform.Inverse.OfPoint(headPosition);

                sP -= sP.Z * Autodesk.Revit.DB.XYZ.BasisZ;
                eP -= eP.Z * Autodesk.Revit.DB.XYZ.BasisZ;
                headPosition -= headPosition.Z * Autodesk.Revit.DB.XYZ.BasisZ;

                bbox.Max = bbox.Max * scale + headPosition;
                bbox.Min = bbox.Min * scale + headPosition;

                CollisionService collisionService = new CollisionService();
                return collisionService.Intersection(bbox, sP, eP);
            }
            else
            {
                Autodesk.Revit.DB.XYZ hostPosition;
                this.TryGetElementLocation(out hostPosition, host);

                Autodesk.Revit.DB.XYZ hostPositionTag;
                hostPositionTag = viewTransform.Inverse.OfPoint(hostPosition);

                Autodesk.Revit.DB.XYZ tagHeadPositionTag;
                tagHeadPositionTag = viewTransform.Inverse.OfPoint(firstTag.TagHeadPosition);

                Autodesk.Revit.DB.BoundingBoxXYZ bbox;
                bbox = GetTagBoundingBox(doc, View, firstTag.Id);

                /* Get Distance of the start point from the Tag Head Position */
                double tagLength;

                tagLength = (bbox.Max - bbox.Min).GetLength() * scale / 2;

                return hostPositionTag.DistanceTo(tagHeadPositionTag) < tagLength;
            }
        }

        private void DeleteTagsOnElement(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View View, Autodesk.Revit.DB.Element host)
        {
            List<Autodesk.Revit.DB.IndependentTag> Tags;

            Tags = TagCollector.TagRegistry.GetTagsForElementInView(View, host);

            this.DeleteTags(doc, host, Tags);
        }

        private void DeleteTags(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Element host, List<Autodesk.Revit.DB.IndependentTag> Tags)
        {
            /* Delete Old Tags */
            if (Tags.Any())
            {
                Autodesk.Revit.DB.Transaction T;
                T = new Autodesk.Revit.DB.Transaction(doc);
                T.Start(StringTable.StringAt865());

                TransactionHelpers.AppendMarker(T);

                /* Ordering tags */
                foreach (Autodesk.Revit.DB.IndependentTag Tag in Tags.OrderByDescending(n => n.LeaderEndCondition == Autodesk.Revit.DB.LeaderEndCondition.Attached).ToList())
                {
                    TagCollector.TagRegistry.RemoveTagForElement(host, Tag);
                    doc.Delete(Tag.Id);
                }
                T.Commit();
            }
        }

        private bool EnsureFamiliesLoaded()
        {
            String Label;
            String FamilyName;
            Autodesk.Revit.DB.Document doc;

            Label = TextResources.GetLabelThree();
            FamilyName = TextResources.GetLabelOne();
            doc = GetDocument();

            if (PartTypeResolver.B(doc, FamilyName) == null)
            {
                using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc))
                {
                    transaction.Start(StringTable.StringAt866());

                    new SubCategoryColorizer().Apply(doc);

                    transaction.Commit();
                }
            }

            if (!this.TryLoadFamily(Label))
            {
                Log.Show(StringTable.Text121() + Label + StringTable.Text122(), StringTable.Text48(), false);
                return false;
            }

            if (!this.TryLoadFamily(FamilyName))
            {
                Log.Show(StringTable.Text121() + FamilyName + StringTable.Text122(), StringTable.Text48(), false);
                return false;
            }

            return true;
        }

        private bool TryLoadFamily(String familyName)
        {
            Autodesk.Revit.DB.Document doc;
            doc = GetDocument();

            FamilyLoadService familyLoadService;
            familyLoadService = new FamilyLoadService();

            return familyLoadService.LoadFamily(doc, familyName, true) != null;
        }

        private Autodesk.Revit.DB.BoundingBoxXYZ GetTagBoundingBox(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View View, Autodesk.Revit.DB.ElementId Id)
        {
            Autodesk.Revit.DB.Element FamilySymbolTagInstances;
            Autodesk.Revit.DB.Element electricalFixture;

            FamilySymbolTagInstances = doc.GetElement(Id);
            electricalFixture = doc.GetElement(FamilySymbolTagInstances.GetTypeId());

            return electricalFixture.get_BoundingBox(View);
        }

        private IEnumerable<Autodesk.Revit.DB.IndependentTag> GetOrderedTags(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View View, Autodesk.Revit.DB.ElementId Id, out bool OrderFilter, Autodesk.Revit.DB.ElementId electricalTagId)
        {
            IEnumerable<Autodesk.Revit.DB.IndependentTag> Tags;
            Tags = TagCollector.TagRegistry.GetTagsForElementInView(View, doc.GetElement(Id));
            OrderFilter = false;

            IndependentTagService tagService;
            tagService = new IndependentTagService();

            if (Tags.Count() == 0)
            {
                return Tags;
            }

            Autodesk.Revit.DB.Transform TViewTransform;
            TViewTransform = View.CropBox.Transform;

            /* -- Order by Position in X of the View -- */
            Tags = Tags
                .OrderBy(n => TViewTransform.Inverse
                .OfPoint(n.TagHeadPosition).X);

            Autodesk.Revit.DB.Element element;
            element = tagService.GetHostElement(Tags.First());

            Autodesk.Revit.DB.XYZ hostPosition;

            if (!this.TryGetElementLocation(out hostPosition, element))
            {
                return Tags;
            }

            Autodesk.Revit.DB.XYZ _hostPositionTag;
            _hostPositionTag = TViewTransform.Inverse.OfPoint(hostPosition);

            Autodesk.Revit.DB.IndependentTag firstTag;

            firstTag = Tags.First();

            Autodesk.Revit.DB.XYZ _firstTag;
            _firstTag = TViewTransform.Inverse.OfPoint(firstTag.TagHeadPosition);

            /* -- Use _hostPositionTag.X is AdjustPosition is on the right -- */
            OrderFilter = _hostPositionTag.X > _firstTag.X;

            if (tagService.HasElbow(firstTag))
            {
                Autodesk.Revit.DB.XYZ _firstTagElbow;
                _firstTagElbow = TViewTransform.Inverse.OfPoint(tagService.GetLeaderElbow(firstTag));
                OrderFilter = _firstTagElbow.X > _firstTag.X;
            }

            if (Tags.Count() > 1)
            {
                Autodesk.Revit.DB.IndependentTag lastTag;
                lastTag = Tags.Last();
                if (tagService.HasElbow(lastTag))
                {
                    Autodesk.Revit.DB.XYZ _lastTag;
                    _lastTag = TViewTransform.Inverse.OfPoint(lastTag.TagHeadPosition);

                    Autodesk.Revit.DB.XYZ _lastTagElbow;
                    _lastTagElbow = TViewTransform.Inverse.OfPoint(tagService.GetLeaderElbow(lastTag));

                    OrderFilter = _lastTagElbow.X > _lastTag.X;
                }
            }

            if (OrderFilter)
            {
                /* Order Descending list if is inverted */
                Tags = Tags
                    .OrderByDescending(n => TViewTransform.Inverse
                    .OfPoint(n.TagHeadPosition).X);
            }

            return Tags;
        }

        private void EnsureDefaultTagType(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.FamilySymbol fs)
        {
            /* Set default */
            Autodesk.Revit.DB.ElementId ideltypeId;

            ideltypeId = new Autodesk.Revit.DB.ElementId(TagCategory);

            if (doc.GetDefaultFamilyTypeId(ideltypeId).Equals(Autodesk.Revit.DB.ElementId.InvalidElementId))
            {
                doc.SetDefaultFamilyTypeId(ideltypeId, fs.Id);
            }
        }

        /* -- https://forums.autodesk.com/t5/revit-api-forum/tag-orientation-0-port-is-always-horizontal-no-matter-what/m-p/9856790/highlight/true#M58364 -- */
        /* Return the Rotation angle in radians. */
        public bool TryGetElementRotation(out double rotationZ, Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.View v)
        {
            _ = element.Document;

            rotationZ = 0;
            bool tagHasLeader;
            tagHasLeader = false;

            Autodesk.Revit.DB.Location location;
            location = element.Location;

            if (location is Autodesk.Revit.DB.LocationPoint LP)
            {
                rotationZ = LP.Rotation;
                tagHasLeader = true;
            }
            else if (location is Autodesk.Revit.DB.LocationCurve LC)
            {
                Autodesk.Revit.DB.Line LineRaw;

                Autodesk.Revit.DB.Transform CropBoxTransform;

                Autodesk.Revit.DB.XYZ direction;

                LineRaw = (Autodesk.Revit.DB.Line)LC.Curve;

                direction = LineRaw.Direction;
                CropBoxTransform = v.CropBox.Transform;
                CropBoxTransform.Origin = new Autodesk.Revit.DB.XYZ(0, 0, 0);

                /* Get the direction of the Curve on the CropBox */
                direction = CropBoxTransform.Inverse.OfPoint(direction);

                rotationZ = Math.Atan2(direction.Y, direction.X);

                tagHasLeader = true;
            }

            return tagHasLeader;
        }

        public bool TryGetElementLocation(out Autodesk.Revit.DB.XYZ initialPosition, Autodesk.Revit.DB.Element element)
        {
            initialPosition = Autodesk.Revit.DB.XYZ.Zero;

            bool result;
            result = false;

            Autodesk.Revit.DB.Location location;
            location = element.Location;

            if (location is Autodesk.Revit.DB.LocationPoint LP)
            {
                initialPosition = LP.Point;
                result = true;
            }
            else if (location is Autodesk.Revit.DB.LocationCurve LC)
            {
                /* Middle point of the curve */
                initialPosition = LC.Curve.GetEndPoint(0)
                               + 0.5 * (LC.Curve.GetEndPoint(1) - LC.Curve.GetEndPoint(0));
                result = true;
            }

            return result;
        }

        private string GetWireSizeOrEmpty(SuperWire item)
        {
            return this.GetWireSize(item) ?? string.Empty;
        }
    }
}
