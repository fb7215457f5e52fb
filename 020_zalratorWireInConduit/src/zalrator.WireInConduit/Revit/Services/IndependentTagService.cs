/*
 * Finds, creates and arranges Revit independent tags, mostly tags on conduits and cable trays.
 * Selection narrows tags by view, category or family name, then groups them by the run of the
 * tagged element, so tags on one conduit run share a key. The placement methods read each tag
 * type's bounding box in the tag's view and chain tag heads side by side along the view's
 * horizontal axis. They convert view-local offsets to model space with the crop-box transform,
 * scaled by the view scale. Leader state is switched through two built-in parameters. The
 * arranging methods open and commit their own transaction, so they must be called outside an open
 * one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class IndependentTagService
    {
        /// <summary>
        /// Selects the tags in the view whose type family name is in the list and groups them by
        /// host run; ToDictionary is where the whole query actually runs.
        /// </summary>
        public Dictionary<ElementId, List<IndependentTag>> SelectDictionary(Document document, View view, List<string> familyNames)
        {
            return Dictionary(Where(Select(document, view), familyNames));
        }
        /// <summary>
        /// Single-name form of the overload above, wrapping the name in a one-item list.
        /// </summary>
        public Dictionary<ElementId, List<IndependentTag>> SelectDictionary(Document document, View view, string familyName)
        {
            return Dictionary(Where(Select(document, view), new List<string>() { familyName }));
        }
        private IEnumerable<IndependentTag> Where(IEnumerable<IndependentTag> independentTags, List<string> familyNames)
        {
            // Deferred filter: nothing is read until the caller enumerates the sequence, and each
            // tag costs one type lookup.
            independentTags = independentTags.Where(e =>
            {
                return familyNames.Contains(GetFamilySymbol(e).FamilyName);
            });
            return independentTags;
        }
        private Dictionary<ElementId, List<IndependentTag>> Dictionary(IEnumerable<IndependentTag> independentTags)
        {
            // Groups by the host's run id, so every tag on any segment of one conduit or
            // cable-tray run lands in one list. All tags whose host cannot be found share the
            // InvalidElementId key. ToDictionary meets no duplicate keys because GroupBy has
            // already merged them.
            return independentTags.GroupBy(f =>
            {
                if (GetHostElement(f) is Element e) return GetElementRunId(e);
                return ElementId.InvalidElementId;
            }).ToDictionary(f => f.Key, f => f.ToList());
        }
        public IEnumerable<IndependentTag> Select(Document document, View view = null)
        {
            // With no view the collector spans the whole document; with a view it returns only
            // elements visible in that view. The result is lazy and runs the query each time it is
            // enumerated.
            var filteredElementCollector = new FilteredElementCollector(document);
            if (view is not null) filteredElementCollector = new FilteredElementCollector(document, view.Id);
            return filteredElementCollector.WhereElementIsNotElementType().OfClass(typeof(IndependentTag)).Cast<IndependentTag>();
        }
        public IEnumerable<IndependentTag> Select(Document document, View view, BuiltInCategory builtInCategory)
        {
            // Needs a non-null view, unlike the two-argument overload, which falls back to the
            // whole document.
            return new FilteredElementCollector(document, view.Id).WhereElementIsNotElementType().OfCategory(builtInCategory).OfClass(typeof(IndependentTag)).Cast<IndependentTag>();
        }
        public IEnumerable<IndependentTag> Select(Document document, BuiltInCategory builtInCategory)
        {
            return new FilteredElementCollector(document).WhereElementIsNotElementType().OfCategory(builtInCategory).OfClass(typeof(IndependentTag)).Cast<IndependentTag>();
        }
        private IEnumerable<IndependentTag> WhereFamilyName(IEnumerable<IndependentTag> independentTags, string familyName)
        {
            independentTags = independentTags.Where(i => GetFamilySymbol(i).FamilyName == familyName);
            return independentTags;
        }
        private IEnumerable<IndependentTag> WhereFamilyNames(IEnumerable<IndependentTag> independentTags, IEnumerable<string> familyNames)
        {
            independentTags = independentTags.Where(i => familyNames.Contains(GetFamilySymbol(i).FamilyName));
            return independentTags;
        }
        private IEnumerable<IndependentTag> WhereHostElementId(IEnumerable<IndependentTag> independentTags, ElementId hostId)
        {
            independentTags = independentTags.Where(i => GetHostElementId(i) == hostId);
            return independentTags;
        }
        public IEnumerable<IndependentTag> OrderByFamilyName(IEnumerable<IndependentTag> independentTags)
        {
            // LINQ OrderBy is stable, so the second sort decides the order: the result is ordered
            // by family name, and tags of one family keep the type-name order set by the first
            // sort. Example: (family X, type B), (X, A), (W, C) come out as C, A, B.
            independentTags = independentTags
                .OrderBy(e => GetFamilySymbol(e).Name)
                .OrderBy(e => GetFamily(e).Name);
            return independentTags;
        }
        public IndependentTag Copy(Document document, IndependentTag independentTag)
        {
            // The copy reuses the original's view, host and type, but not its head position or
            // leader; Create places it at the host's location.
            var view = GetView(independentTag);
            var hostElement = GetHostElement(independentTag);
            var familySymbol = GetFamilySymbol(independentTag);
            return Create(document, view, hostElement, familySymbol);
        }
        public IEnumerable<IndependentTag> Copy(Document document, IEnumerable<IndependentTag> independentTags)
        {
            // Deferred: tags are created only when the result is enumerated, and again on each
            // enumeration, so enumerating twice makes two copies of each tag.
            return independentTags.Select(tag => Copy(document, tag));
        }

        public IndependentTag Create(Document document, View view, Element element, FamilySymbol tagType)
        {
            // Only when the document has no default multi-category tag type does the given type
            // become the default; an existing default is left unchanged.
            ElementId category = new ElementId(BuiltInCategory.OST_MultiCategoryTags);
            if (document.GetDefaultFamilyTypeId(category).Equals(ElementId.InvalidElementId))
            {
                document.SetDefaultFamilyTypeId(category, tagType.Id);
            }

            var elementPosition = GetElementPosition(element);

            // The tag is created horizontal and without a leader (the false argument), with its
            // head at the host's point or curve midpoint.
            return IndependentTag.Create(
                document,
                tagType.Id,
                view.Id,
                new Reference(element),
                false,
                TagOrientation.Horizontal,
                elementPosition);
        }
        /// <summary>
        /// Returns the point of a point-located element, the midpoint of a curve's two endpoints,
        /// or the origin for anything else. Example: endpoints (0,0,0) and (10,4,2) give (5,2,1).
        /// For an arc this is the chord midpoint, not a point on the arc.
        /// </summary>
        public XYZ GetElementPosition(Element element)
        {
            XYZ xYZ = new XYZ();
            var locationPoint = element.Location as LocationPoint;
            if (locationPoint is not null)
            {
                xYZ = locationPoint.Point;
            }
            else
            {
                var locationCurve = element.Location as LocationCurve;
                if (locationCurve is not null)
                {
                    xYZ = (locationCurve.Curve.GetEndPoint(0) + locationCurve.Curve.GetEndPoint(1)) / 2d;
                }
            }
            return xYZ;
        }
        public ElementId GetHostElementId(IndependentTag independentTag)
        {
            // Only the first tagged reference is used; a tag with no references yields null.
            return independentTag.GetTaggedReferences().FirstOrDefault()?.ElementId;
        }
        public Element GetHostElement(IndependentTag independentTag)
        {
            var document = independentTag.Document;
            var id = GetHostElementId(independentTag);
            // Resolves the host id in the tag's own document.
            return document.GetElement(id);
        }
        public View GetView(IndependentTag independentTag)
        {
            // The owner view is the view the tag belongs to; the cast yields null if that element
            // is not a View.
            return independentTag.Document.GetElement(independentTag.OwnerViewId) as View;
        }
        public FamilySymbol GetFamilySymbol(IndependentTag independentTag)
        {
            // Null when the tag's type is not a FamilySymbol; the name filters and sorts read its
            // names directly.
            return independentTag.Document.GetElement(independentTag.GetTypeId()) as FamilySymbol;
        }
        public Family GetFamily(IndependentTag independentTag)
        {
            return GetFamilySymbol(independentTag).Family;
        }
        /// <summary>
        /// Conduit and cable-tray segments report the run they belong to, and that run id is
        /// returned when it is valid; otherwise the element's own id is returned. Any other element
        /// is keyed by its own id.
        /// </summary>
        public ElementId GetElementRunId(Element element)
        {
            var cableTrayConduitBase = element as CableTrayConduitBase;
            if (cableTrayConduitBase is null) return element.Id;
            var elementId = cableTrayConduitBase.RunId;
            if (elementId is not null && elementId != ElementId.InvalidElementId)
            {
                return elementId;
            }
            return element.Id;
        }
        /// <summary>
        /// Bounding box of the tag's type element in the tag's view, not of the tag instance; the
        /// arranging methods use only its Min.X and Max.X, as distances from the tag head.
        /// </summary>
        public BoundingBoxXYZ GetBoundingBoxType(IndependentTag independentTag)
        {
            var document = independentTag.Document;
            var view = GetView(independentTag);

            var type = document.GetElement(independentTag.GetTypeId());

            var boundingBoxXYZ = type.get_BoundingBox(view);
            return boundingBoxXYZ;
        }
        public void ChangeType(IndependentTag independentTag, FamilySymbol familySymbol)
        {
            independentTag.ChangeTypeId(familySymbol.Id);
        }
        public void SetLocation(IndependentTag independentTag, XYZ location)
        {
            independentTag.TagHeadPosition = location;
        }
        public void SetLeaderElbow(IndependentTag independentTag, XYZ location)
        {
            // Leader elbow and end are addressed per tagged reference; these helpers use the first
            // reference, through GetReference.
            independentTag.SetLeaderElbow(GetReference(independentTag), location);
        }
        public void SetLeaderEnd(IndependentTag independentTag, XYZ location)
        {
            independentTag.SetLeaderEnd(GetReference(independentTag), location);
        }
        public XYZ GetLeaderElbow(IndependentTag independentTag)
        {
            return independentTag.GetLeaderElbow(GetReference(independentTag));
        }
        public XYZ GetLeaderEnd(IndependentTag independentTag)
        {
            return independentTag.GetLeaderEnd(GetReference(independentTag));
        }
        public bool HasLeader(IndependentTag independentTag)
        {
            return independentTag.HasLeader;
        }
        public bool HasElbow(IndependentTag independentTag)
        {
            // Checked first, so HasLeaderElbow is only queried on tags that have a leader; a tag
            // without one reports false.
            if (!independentTag.HasLeader) return false;
            return independentTag.HasLeaderElbow(GetReference(independentTag));
        }
        public Reference GetReference(IndependentTag independentTag)
        {
            // First throws on a tag with no tagged references, unlike GetHostElementId, which
            // returns null.
            return independentTag.GetTaggedReferences().First();
        }
        public XYZ GetSpecialPosition(IndependentTag independentTag)
        {
            var view = GetView(independentTag);

            // With its origin zeroed, the crop-box transform maps view-local directions to model
            // directions. Scaling the basis by view.Scale turns paper-size offsets into model
            // lengths. Example: at scale 100, a paper offset of 0.01 becomes 1.0 in the model.
            var tto = view.CropBox.Transform;
            tto.Origin = new XYZ(0, 0, 0);
            tto = tto.ScaleBasis(view.Scale);

            XYZ elementPosition = independentTag.TagHeadPosition;
            XYZ bboxOffset = new XYZ();

            // 5 / 304.8 ≈ 0.0164, before view scaling.
            double TAG_OFFSET_FROM_EDGE = Convert.ToDouble(5) / 304.8;
            double angle = 0.0;

            var hostElement = GetHostElement(independentTag);
            GetElementAngleByView(out angle, hostElement, view);

            // A quarter turn makes the offset perpendicular to the host's direction. Angle 0 gives
            // rot (0, 1, 0), that is 0.0164 along the view's up axis, or 1.64 model units at scale
            // 100.
            angle += Math.PI / 2.0;

            var rot = new XYZ(Math.Cos(angle), Math.Sin(angle), 0d);
            rot = rot.Multiply(TAG_OFFSET_FROM_EDGE);

            var offsetBoundingBox = GetBoundingBoxType(independentTag);

            // The result is the current head moved by that perpendicular offset; nothing on the
            // tag is changed.
            var location = elementPosition + tto.OfPoint(rot);

            return location;
        }
        public void SetLeaderLine(IndependentTag independentTag, bool turnOnOff = false)
        {
            //NoLeader => 0: Do not display a line between the element and the tag. // SHARED_TAG_LINE_INVISIBLE
            //LineWithElbow => 1: Display a line between the element and the tag. // SHARED_TAG_LINE_VISIBLE
            const BuiltInParameter SHARED_TAG_LINE_VISIBLE = (BuiltInParameter)(-1006502L);
            independentTag.get_Parameter(SHARED_TAG_LINE_VISIBLE).Set(turnOnOff ? 1 : 0);
        }
        public void SetLeaderAttachedEnd(IndependentTag independentTag)
        {
            // Turns the line on before choosing the end kind, so both this setter and
            // SetLeaderFreeEnd leave a visible leader.
            SetLeaderLine(independentTag, true);

            //AttachedEnd => 0: The end of the leader that attaches to the element. // SHARED_TAG_LINE_END
            const BuiltInParameter SHARED_TAG_LINE_END = (BuiltInParameter)(-1007006L);
            independentTag.get_Parameter(SHARED_TAG_LINE_END).Set(0);
        }
        public void SetLeaderFreeEnd(IndependentTag independentTag)
        {
            // Same pattern as SetLeaderAttachedEnd, writing the free-end value instead.
            SetLeaderLine(independentTag, true);

            //FreeEnd => 1: The end of the leader that is free to be moved by you. // SHARED_TAG_LINE_END
            const BuiltInParameter SHARED_TAG_LINE_END = (BuiltInParameter)(-1007006L);
            independentTag.get_Parameter(SHARED_TAG_LINE_END).Set(1);
        }
        /// <summary>
        /// Lays out tlist left to right, or right to left when orderDescending is set, along the
        /// view's x axis, starting from the first tag's current head, all in one transaction. The
        /// first tag keeps its head and gets an attached leader whose elbow sits one bounding-box
        /// edge away. Each later tag is placed beside its predecessor and given a free-ended
        /// leader. An empty list only opens and commits an empty transaction.
        /// </summary>
        public void UpdateTagOnElement(Document doc, View view, IList<IndependentTag> tlist, bool orderDescending = true, bool firstFree = false)
        {
            // Same view-to-model transform as in GetSpecialPosition, without rotation.
            var tto = view.CropBox.Transform;
            tto.Origin = new XYZ(0, 0, 0);
            tto = tto.ScaleBasis(view.Scale);

            using (var trans = new Transaction(doc))
            {
                trans.Start("Create Tag");

                XYZ curve_1_newLocation;
                for (int i = 0; i < tlist.Count; i++)
                {
                    if (i == 0)
                    {
                        var offset = new XYZ();

                        var curveTagType = tlist[i];
                        var offsetBoundingBox = GetBoundingBoxType(curveTagType);
                        // Ascending uses -Min.X, descending uses -Max.X. Example: Min.X = -0.01
                        // gives offset (0.01, 0, 0), so the elbow lands 0.01 paper units (scaled)
                        // to the left of the head along the view's x axis.
                        if (!orderDescending)
                            offset -= offsetBoundingBox.Min.X * XYZ.BasisX;
                        else
                            offset -= offsetBoundingBox.Max.X * XYZ.BasisX;
                        // The line is hidden here and turned back on by SetLeaderAttachedEnd just
                        // after.
                        SetLeaderLine(curveTagType, false);

                        SetLeaderAttachedEnd(curveTagType);
                        // The elbow is first placed at the head and then moved to its final spot.
                        SetLeaderElbow(curveTagType, curveTagType.TagHeadPosition);
                        SetLeaderElbow(curveTagType, curveTagType.TagHeadPosition - tto.OfPoint(offset));

                        // With firstFree, the first tag's leader end is also released and moved to
                        // the elbow point, so end and elbow coincide.
                        if (firstFree)
                        {
                            SetLeaderFreeEnd(curveTagType);
                            SetLeaderEnd(curveTagType, curveTagType.TagHeadPosition - tto.OfPoint(offset));
                            SetLeaderElbow(curveTagType, curveTagType.TagHeadPosition - tto.OfPoint(offset));
                        }
                        else if (tlist.Count == 1 && GetFamily(curveTagType).Name == WireInUtil.TagInConduit)
                        {
                            //Fix Label for TagInConduit and MultipleElementTagsInConduit // Workaround
                            SetLeaderLine(curveTagType, false);
                            // Reached only for a lone tag of the WireInUtil.TagInConduit family,
                            // whose leader is switched off and then on again.
                            SetLeaderLine(curveTagType, true);
                        }
                    }
                    else
                    {
                        var offset_1 = new XYZ();
                        var offset_2 = new XYZ();

                        var curveTagType_1 = tlist[i - 1];
                        var curveTagType_2 = tlist[i];
                        // Hides the line through the same parameter that SetLeaderLine uses;
                        // SetLeaderFreeEnd below turns it back on.
                        curveTagType_2.get_Parameter((BuiltInParameter)(-1006502L)).Set(0);

                        // Chain step: the new head is the previous tag's head plus the previous
                        // box's far edge and the new box's near edge. Example, ascending: previous
                        // Max.X 0.02 and new Min.X -0.01 give offset_2 = 0.02 and offset_1 = 0.01,
                        // so the head moves 0.03 paper units (scaled) along the view's x axis.
                        // Because the previous head was set on the last pass, list order is
                        // placement order.
                        curve_1_newLocation = curveTagType_1.TagHeadPosition;
                        var offsetBoundingBox_1 = GetBoundingBoxType(curveTagType_1);
                        var offsetBoundingBox_2 = GetBoundingBoxType(curveTagType_2);

                        if (!orderDescending)
                        {
                            offset_1 -= offsetBoundingBox_2.Min.X * XYZ.BasisX;
                            offset_2 += offsetBoundingBox_1.Max.X * XYZ.BasisX;
                        }
                        else
                        {
                            offset_1 -= offsetBoundingBox_2.Max.X * XYZ.BasisX;
                            offset_2 += offsetBoundingBox_1.Min.X * XYZ.BasisX;
                        }

                        curve_1_newLocation += tto.OfPoint(offset_1 + offset_2);
                        curveTagType_2.TagHeadPosition = curve_1_newLocation;
                        SetLeaderFreeEnd(curveTagType_2);
                        // The leader end and elbow both go to head minus offset_1, which equals
                        // the previous head plus offset_2, the previous tag's far edge.
                        SetLeaderEnd(curveTagType_2, curveTagType_2.TagHeadPosition - tto.OfPoint(offset_1));
                        SetLeaderElbow(curveTagType_2, curveTagType_2.TagHeadPosition - tto.OfPoint(offset_1));
                    }
                }

                trans.Commit();
            }
        }
        public void UpdateTagOnElementRotation(Document doc, View view, IList<IndependentTag> tags, bool orderDescending = false)
        {
            // Uses the first tag's host for the whole list; an empty list throws from First.
            var element = GetHostElement(tags.First());
            UpdateTagOnElementRotation(doc, view, element, tags, orderDescending);
        }
        /// <summary>
        /// Works like UpdateTagOnElement, with four differences. It rotates the row to follow the
        /// host's direction in the view and starts from the host's position rather than the first
        /// head. It only hides leaders, and at the end it centers the whole row on the host.
        /// </summary>
        public void UpdateTagOnElementRotation(Document doc, View view, Element element, IList<IndependentTag> tags, bool orderDescending = false)
        {
            var tto = view.CropBox.Transform;
            tto.Origin = new XYZ(0, 0, 0);
            tto = tto.ScaleBasis(view.Scale);

            var angle = 0.0;
            GetElementAngleByView(out angle, element, view);
            // Rotating about Z by the host angle turns the row along the host; the angle stays 0
            // when the host has neither a point nor a curve location.
            tto = tto.Multiply(Transform.CreateRotation(XYZ.BasisZ, angle));

            using (var trans = new Transaction(doc))
            {
                trans.Start("Create Tag");

                XYZ curve_1_newLocation;
                for (int i = 0; i < tags.Count; i++)
                {
                    if (i == 0)
                    {
                        var offset = new XYZ();

                        var curveTagType = tags[i];
                        var offsetBoundingBox = GetBoundingBoxType(curveTagType);
                        if (!orderDescending)
                            offset -= offsetBoundingBox.Min.X * XYZ.BasisX;
                        else
                            offset -= offsetBoundingBox.Max.X * XYZ.BasisX;
                        SetLeaderLine(curveTagType, false); //Workaround to change from black arrow to white dot.

                        // First head: host position plus the first box's near-edge offset, so the
                        // row starts at the host before centering.
                        curve_1_newLocation = GetElementPosition(element);
                        curve_1_newLocation += tto.OfPoint(offset);
                        curveTagType.TagHeadPosition = curve_1_newLocation;
                    }
                    else
                    {
                        var offset_1 = new XYZ();
                        var offset_2 = new XYZ();

                        var curveTagType_1 = tags[i - 1];
                        var curveTagType_2 = tags[i];
                        SetLeaderLine(curveTagType_2, false); //Workaround to change from black arrow to white dot.

                        // Same chaining as in UpdateTagOnElement, through the rotated transform.
                        curve_1_newLocation = curveTagType_1.TagHeadPosition;
                        var offsetBoundingBox_1 = GetBoundingBoxType(curveTagType_1);
                        var offsetBoundingBox_2 = GetBoundingBoxType(curveTagType_2);

                        if (!orderDescending)
                        {
                            offset_1 -= offsetBoundingBox_2.Min.X * XYZ.BasisX;
                            offset_2 += offsetBoundingBox_1.Max.X * XYZ.BasisX;
                        }
                        else
                        {
                            offset_1 -= offsetBoundingBox_2.Max.X * XYZ.BasisX;
                            offset_2 += offsetBoundingBox_1.Min.X * XYZ.BasisX;
                        }
                        curve_1_newLocation += tto.OfPoint(offset_1 + offset_2);
                        curveTagType_2.TagHeadPosition = curve_1_newLocation;
                    }
                }

                // Sums each box width (Max.X - Min.X), negated when descending, then moves every
                // head back by half the total, so the row's middle falls on the host. Example:
                // widths 0.02 and 0.03 give 0.05, and every head shifts back 0.025 paper units
                // along the row, scaled and rotated.
                XYZ centerOffset = XYZ.Zero;
                foreach (var independentTag in tags)
                {
                    var offsetBoundingBox_1 = GetBoundingBoxType(independentTag);
                    if (!orderDescending)
                    {
                        centerOffset -= offsetBoundingBox_1.Min.X * XYZ.BasisX;
                        centerOffset += offsetBoundingBox_1.Max.X * XYZ.BasisX;
                    }
                    else
                    {
                        centerOffset += offsetBoundingBox_1.Min.X * XYZ.BasisX;
                        centerOffset -= offsetBoundingBox_1.Max.X * XYZ.BasisX;
                    }
                }

                foreach (var independentTag in tags)
                {
                    independentTag.TagHeadPosition -= tto.OfPoint(centerOffset / 2);
                }

                trans.Commit();
            }
        }
        /// <summary>
        /// Returns true, with a in radians, when the element has a point or curve location;
        /// otherwise returns false with a = 0. A point location gives its model rotation as is. A
        /// curve's direction (a line's direction, or the unit tangent at the curve's middle) is
        /// first expressed in the view's axes. Example: a line running along the view's up axis
        /// gives π/2.
        /// </summary>
        public bool GetElementAngleByView(out double a, Element e, View view)
        {
            var doc = e.Document;

            a = 0d;
            var turnedToLocationPoint = false;
            var l = e.Location;
            if (l != null)
            {
                var locationPoint = l as LocationPoint;
                if (locationPoint is not null)
                {
                    a = locationPoint.Rotation;
                    turnedToLocationPoint = true;
                }
                else if (l is LocationCurve locationCurve)
                {
                    // ComputeDerivatives at normalized parameter 0.5 samples the middle of the
                    // curve; BasisX is the first derivative, normalized into a unit tangent.
                    var dir = (locationCurve.Curve as Line)?.Direction ?? locationCurve.Curve.ComputeDerivatives(0.5, true).BasisX.Normalize();

                    var tto = view.CropBox.Transform;
                    tto.Origin = new XYZ(0, 0, 0);

                    // With the origin zeroed, OfPoint on the inverse acts on the direction alone,
                    // turning model axes into view axes.
                    dir = tto.Inverse.OfPoint(dir);

                    a = Math.Atan2(dir.Y, dir.X);
                    turnedToLocationPoint = true;
                }
            }
            return turnedToLocationPoint;
        }
        /// <summary>
        /// Delegates to a new FamilyEditService with the tag's family, building a fresh service on
        /// each call.
        /// </summary>
        public bool IsFamilyRotateWithComponent(IndependentTag independentTag)
        {
            var FamilyEditService = new FamilyEditService();
            return FamilyEditService.IsFamilyRotateWithComponent(GetFamily(independentTag));
        }
        public bool IsLeaderAttachedEnd(IndependentTag independentTag)
        {
            // Both values are checked because they are set independently: SetLeaderLine can hide
            // the line while the end parameter still reads 0.
            var parameterEnd = independentTag.get_Parameter((BuiltInParameter)(-1007006L)); // SHARED_TAG_LINE_END
            var parameterLine = independentTag.get_Parameter((BuiltInParameter)(-1006502L)); // SHARED_TAG_LINE_VISIBLE
            return parameterEnd.AsInteger() == 0 &&  //AttachedEnd => 0: The end of the leader that attaches to the element.
                parameterLine.AsInteger() == 1; //LineWithElbow => 1: Display a line between the element and the tag.
        }
        public bool IsLeaderLine(IndependentTag independentTag)
        {
            var parameterLine = independentTag.get_Parameter((BuiltInParameter)(-1006502L)); // SHARED_TAG_LINE_VISIBLE
            return parameterLine.AsInteger() == 1; //LineWithElbow => 1: Display a line between the element and the tag.
        }
        public bool IsLeaderFree(IndependentTag independentTag)
        {
            //FreeEnd => 1: The end of the leader that is free to be moved by you. // SHARED_TAG_LINE_END
            var parameterEnd = independentTag.get_Parameter((BuiltInParameter)(-1007006L)); // SHARED_TAG_LINE_END
            // Reads only the end mode; unlike IsLeaderAttachedEnd, it does not check that the line
            // is shown.
            return parameterEnd.AsInteger() == 1;
        }
    }
}
