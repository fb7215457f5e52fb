/*
 * Finds, groups, creates and arranges Revit independent tags. Tags are collected with
 * FilteredElementCollector, filtered by tag family name and grouped by the run id of the element
 * they tag, so all segments of one conduit or cable tray run share a key. The remaining methods
 * read or change a tag's type, leader and head position. The two layout methods place a list of
 * tags edge to edge in a row. They convert paper-space offsets from each tag type's bounding box
 * into model space through the view's crop box rotation and scale, and they open and commit their
 * own Transaction, so callers must not already have one open; the other setters need a transaction
 * supplied by the caller.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    /// <summary>
    /// Has no fields, so each call works only from its arguments and the document those arguments
    /// belong to.
    /// </summary>
    public class IndependentTagService
    {
        #region Select

        /// <summary>
        /// Keeps tags whose type's family name appears in the list. The query is lazy, so the type
        /// lookup runs only when the result is enumerated.
        /// </summary>
        private IEnumerable<Autodesk.Revit.DB.IndependentTag> Filter(IEnumerable<Autodesk.Revit.DB.IndependentTag> independentTags, List<string> familyNames)
        {
            return independentTags.Where(s => familyNames.Contains(GetFamilySymbol(s).FamilyName));
        }

        /// <summary>
        /// Groups tags under the run id of their host. For example, tags on conduits 11 and 12 that
        /// both have RunId 50, plus a tag on a box with id 30, give two keys: 50 with two tags and
        /// 30 with one. Tags whose host cannot be resolved all fall under InvalidElementId.
        /// </summary>
        private Dictionary<ElementId, List<IndependentTag>> GetDictionary(IEnumerable<IndependentTag> independentTags)
        {
            return independentTags.GroupBy(s => GetHostRunId(s)).ToDictionary(m => m.Key, g => g.ToList());
        }

        /// <summary>
        /// Runs Select, then Filter, then GetDictionary. Nothing is evaluated until ToDictionary
        /// forces the lazy queries.
        /// </summary>
        public Dictionary<ElementId, List<Autodesk.Revit.DB.IndependentTag>> SelectDictionary(Document document, View view, List<string> familyNames)
        {
            var independentTags = Select(document, view);
            independentTags = Filter(independentTags, familyNames);
            var dict = GetDictionary(independentTags);
            return dict;
        }

        /// <summary>
        /// Wraps the single name in a one-element list, so the result equals that of the list
        /// overload.
        /// </summary>
        public Dictionary<ElementId, List<Autodesk.Revit.DB.IndependentTag>> SelectDictionary(Document document, View view, string familyName)
        {
            var independentTags = Select(document, view);
            independentTags = Filter(independentTags, new List<string> { familyName });
            var dict = GetDictionary(independentTags);
            return dict;
        }

        /// <summary>
        /// With a null view the whole document is searched. Otherwise the collector is rebuilt to
        /// cover only the elements visible in that view.
        /// </summary>
        public IEnumerable<Autodesk.Revit.DB.IndependentTag> Select(Document document, View view = null)
        {
            var fec = new FilteredElementCollector(document);
            if (view != null)
            {
                fec = new FilteredElementCollector(document, view.Id);

            }
            fec = fec.WhereElementIsNotElementType();
            fec = fec.OfClass(typeof(Autodesk.Revit.DB.IndependentTag));

            // The cast is lazy, and each enumeration runs the collector again.
            var result = fec.Cast<Autodesk.Revit.DB.IndependentTag>();
            return result;
        }
        /// <summary>
        /// The view is required here, because view.Id is read before any filter is applied. The
        /// category and class filters must both match.
        /// </summary>
        public IEnumerable<Autodesk.Revit.DB.IndependentTag> Select(Document document, View view, BuiltInCategory builtInCategory)
        {
            var fec = new FilteredElementCollector(document, view.Id);
            fec = fec.WhereElementIsNotElementType();
            fec = fec.OfCategory(builtInCategory);
            fec = fec.OfClass(typeof(Autodesk.Revit.DB.IndependentTag));

            var result = fec.Cast<Autodesk.Revit.DB.IndependentTag>();
            return result;
        }
        /// <summary>
        /// Document-wide form of the category query: no view restriction is applied.
        /// </summary>
        public IEnumerable<Autodesk.Revit.DB.IndependentTag> Select(Document document, BuiltInCategory builtInCategory)
        {
            var fec = new FilteredElementCollector(document);
            fec = fec.WhereElementIsNotElementType();
            fec = fec.OfCategory(builtInCategory);
            fec = fec.OfClass(typeof(Autodesk.Revit.DB.IndependentTag));

            var result = fec.Cast<Autodesk.Revit.DB.IndependentTag>();
            return result;
        }
        private IEnumerable<IndependentTag> OfType(IEnumerable<IndependentTag> independentTags, string familyName)
        {
            return independentTags.Where(s => GetFamilySymbol(s).FamilyName == familyName);
        }
        private IEnumerable<IndependentTag> OfAnyType(IEnumerable<IndependentTag> independentTags, IEnumerable<string> names)
        {
            return independentTags.Where(s => names.Contains(GetFamilySymbol(s).FamilyName));
        }
        /// <summary>
        /// Matches on the first tagged reference only, as returned by GetHostElementId.
        /// </summary>
        private IEnumerable<IndependentTag> OfHost(IEnumerable<IndependentTag> independentTags, Autodesk.Revit.DB.ElementId elementId)
        {
            return independentTags.Where(s => GetHostElementId(s) == elementId);
        }

        /// <summary>
        /// The second OrderBy becomes the primary key, and because LINQ ordering is stable the
        /// earlier type-name order survives within each family. For example, types (Wire, "B"),
        /// (Box, "A") and (Wire, "A") come out as (Box, "A"), (Wire, "A"), (Wire, "B").
        /// </summary>
        public IEnumerable<IndependentTag> OrderByFamilyName(IEnumerable<IndependentTag> independentTags)
        {
            independentTags = independentTags.OrderBy(s => GetFamilySymbol(s).Name)
                .OrderBy(s => GetFamily(s).Name);
            return independentTags;
        }

        #endregion

        #region Copy & Create

        /// <summary>
        /// The new tag goes into the original's owner view, on its first tagged host and with the
        /// same type. Its position comes from the host's location, not from the old tag head.
        /// </summary>
        public IndependentTag Copy(Document document, IndependentTag independentTag)
        {
            var view = GetView(independentTag);
            var element = GetHostElement(independentTag);
            var tagType = GetFamilySymbol(independentTag);
            return Create(document, view, element, tagType);
        }

        /// <summary>
        /// Lazy: tags are created only when the result is enumerated, and again on every
        /// enumeration. The caller must have a transaction open at that time.
        /// </summary>
        public IEnumerable<IndependentTag> Copy(Document document, IEnumerable<IndependentTag> independentTags)
        {
            return independentTags.Select(d => Copy(document, d));
        }

        /// <summary>
        /// Modifies the document, so an open transaction is required. The tag is placed without a
        /// leader and with horizontal orientation.
        /// </summary>
        public IndependentTag Create(Document document, View view, Element element, FamilySymbol tagType)
        {
            // Do we already have a default type for this family ?                           
            var ecid = tagType.Category.Id;
            // An existing default type is left unchanged; only a missing default is filled in.
            if (document.GetDefaultFamilyTypeId(ecid).Equals(ElementId.InvalidElementId))
            {
                // No; we set our new family type as a default type for this family.              
                document.SetDefaultFamilyTypeId(ecid, tagType.Id);
            }

            // Hosts with neither a point nor a curve location give the origin.
            var pos = GetElementPosition(element);
            return IndependentTag.Create(document, tagType.Id, view.Id, new Reference(element), false, TagOrientation.Horizontal, pos);
        }

        #endregion
        #region Element

        /// <summary>
        /// For a curve, the midpoint of its two end points is used. For example, (0,0,0) and
        /// (10,4,0) give (5,2,0); for an arc this point lies on the chord, not on the curve.
        /// </summary>
        public XYZ GetElementPosition(Element element)
        {
            var pos = new XYZ();
            // Location Point
            if (element.Location is LocationPoint locationPoint)
                pos = (locationPoint as LocationPoint).Point;
            // Location Curve
            else
            if (element.Location is LocationCurve locationCurve)
                pos = ((locationCurve as LocationCurve).Curve.GetEndPoint(0) + (locationCurve as LocationCurve).Curve.GetEndPoint(1)) / 2;

            return pos;
        }
        /// <summary>
        /// Returns null when the tag has no references, because FirstOrDefault yields null and the
        /// ?. operator passes it through.
        /// </summary>
        public ElementId GetHostElementId(Autodesk.Revit.DB.IndependentTag independentTag)
        {
            var references = independentTag.GetTaggedReferences();
            var elementId = references.FirstOrDefault()?.ElementId;
            return elementId;
        }
        public Element GetHostElement(Autodesk.Revit.DB.IndependentTag independentTag)
        {
            var document = independentTag.Document;
            var elementId = GetHostElementId(independentTag);
            return document.GetElement(elementId);
        }
        /// <summary>
        /// The `as` cast yields null when the owner id does not resolve to a View.
        /// </summary>
        public View GetView(Autodesk.Revit.DB.IndependentTag independentTag)
        {
            var document = independentTag.Document;
            return document.GetElement(independentTag.OwnerViewId) as View;
        }
        /// <summary>
        /// The `as` cast yields null when the tag's type is not a FamilySymbol.
        /// </summary>
        public FamilySymbol GetFamilySymbol(Autodesk.Revit.DB.IndependentTag independentTag)
        {
            var document = independentTag.Document;
            return document.GetElement(independentTag.GetTypeId()) as FamilySymbol;
        }
        public Family GetFamily(Autodesk.Revit.DB.IndependentTag independentTag)
        {
            return GetFamilySymbol(independentTag).Family;
        }
        /// <summary>
        /// Conduits and cable trays answer with their run id; any other element, or a conduit whose
        /// RunId is null or invalid, answers with its own id. For example, a conduit with id 12 in
        /// run 50 gives 50, and a junction box with id 30 gives 30.
        /// </summary>
        public ElementId GetElementRunId(Element element)
        {
            var conduit = element as CableTrayConduitBase;

            if (conduit == null) return element.Id;

            // Get the run id if the element is a conduit
            var runId = conduit.RunId;
            if (runId != null && runId != ElementId.InvalidElementId) return runId;

            return element.Id;
        }
        /// <summary>
        /// InvalidElementId serves as the shared key for tags whose host cannot be found.
        /// </summary>
        private ElementId GetHostRunId(Autodesk.Revit.DB.IndependentTag independentTag)
        {
            var host = GetHostElement(independentTag);
            if (host != null) return GetElementRunId(host);

            return ElementId.InvalidElementId;
        }

        #endregion

        #region Transform 
        /// <returns>Returns the Bounding Box of the Family Type.</returns>
        public BoundingBoxXYZ GetBoundingBoxType(Autodesk.Revit.DB.IndependentTag independentTag)
        {
            // The box belongs to the tag's type element, measured in the tag's owner view. The
            // layout code reads only Min.X and Max.X, as the extents left and right of the tag
            // head, and scales them by the view scale.
            var document = independentTag.Document;
            var view = GetView(independentTag);
            return document.GetElement(independentTag.GetTypeId()).get_BoundingBox(view);
        }
        #endregion

        #region Change

        /// <summary>
        /// Tag Type
        /// </summary>
        public void ChangeType(IndependentTag independentTag, FamilySymbol familySymbol)
        {
            // Changes the document, so the caller must hold an open transaction.
            independentTag.ChangeTypeId(familySymbol.Id);
        }

        #endregion

        #region Location

        public void SetLocation(IndependentTag independentTag, XYZ location)
        {
            // The head position is in model coordinates.
            independentTag.TagHeadPosition = location;
        }
        public void SetLeaderElbow(IndependentTag independentTag, XYZ location)
        {
            // Leader getters and setters act only on the first tagged reference, found through
            // GetReference.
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
        public bool HasLeader(Autodesk.Revit.DB.IndependentTag independentTag)
        {
            return independentTag.HasLeader;
        }

        public bool HasElbow(Autodesk.Revit.DB.IndependentTag independentTag)
        {
            // HasLeaderElbow is queried only after HasLeader is confirmed, because of the
            // short-circuit &&.
            return independentTag.HasLeader &&
                independentTag.HasLeaderElbow(GetReference(independentTag));
        }

        public Reference GetReference(IndependentTag independentTag)
        {
            // First throws InvalidOperationException for a tag with no references, whereas
            // GetHostElementId returns null in that case.
            return independentTag.GetTaggedReferences().First();
        }

        /// <summary>
        /// Returns the tag head moved 5 mm on paper, at right angles to the host's direction in the
        /// view. For example, a host along the view X gives angle 0 plus 90°, so the unit vector
        /// (0,1,0) times 0.016404 ft. At scale 50 the scaled basis turns that into about 0.82 ft in
        /// the model along the view's up direction.
        /// </summary>
        public XYZ GetSpecialPosition(IndependentTag independentTag)
        {
            var view = GetView(independentTag);
            var viewTransform = view.CropBox.Transform;
            // Zeroing the origin makes OfPoint act only as rotation and scale on the offset
            // vector, not as a translation.
            viewTransform.Origin = new XYZ(0, 0, 0);
            viewTransform = viewTransform.ScaleBasis(view.Scale);

            var position = independentTag.TagHeadPosition;
            var offsetPosition = new XYZ();
            var dist = 5.0; // 5.0 mm
            dist /= 304.8; // convert to feet

            double elementrotation = 0;
            var host = GetHostElement(independentTag);
            // The boolean result is ignored. A host with no usable location leaves the angle at 0.
            GetElementAngleByView(out elementrotation, host, view);
            elementrotation += Math.PI / 2; // Add 90 º
            var offsetTagHead = new XYZ(Math.Cos(elementrotation), Math.Sin(elementrotation), 0);
            offsetTagHead = offsetTagHead.Multiply(dist);

            var boundingBox = GetBoundingBoxType(independentTag);

            return position + viewTransform.OfPoint(offsetTagHead);
        }

        #endregion

        #region Update

        public bool IsLeaderLine(IndependentTag independentTag)
        {
            // Returns false when the tag lacks the parameter, instead of throwing.
            return independentTag.get_Parameter(BuiltInParameter.LEADER_LINE) is Parameter leaderLine &&
                    leaderLine.AsInteger() == 1;
        }
        public void SetLeaderLine(IndependentTag independentTag, bool turnOnOff = false)
        {
            // Called with no flag, this turns the leader off, since the default argument is false.
            independentTag.get_Parameter(BuiltInParameter.LEADER_LINE).Set(turnOnOff ? 1 : 0);
        }

        public bool IsLeaderAttachedEnd(IndependentTag independentTag)
        {
            var p_end = independentTag.get_Parameter(BuiltInParameter.LEADER_END_CONDITION);
            var p_line = independentTag.get_Parameter(BuiltInParameter.LEADER_LINE);
            // Compares raw integers: an end condition of 0 together with a leader flag of 1.
            var isAttached = p_end.AsInteger() == 0 && p_line.AsInteger() == 1;
            return isAttached;
        }

        public void SetLeaderAttachedEnd(IndependentTag independentTag)
        {
            // Turns the leader on first, then writes the Attached enum as an integer to the
            // end-condition parameter.
            SetLeaderLine(independentTag, true);
            independentTag.get_Parameter(BuiltInParameter.LEADER_END_CONDITION).Set((int)LeaderEndCondition.Attached);
        }

        public bool IsLeaderFree(IndependentTag independentTag)
        {
            // Looks only at the end condition; the leader-line flag is not checked.
            return independentTag.get_Parameter(BuiltInParameter.LEADER_END_CONDITION) is Parameter endCondition &&
                    endCondition.AsInteger() == 1;
        }

        public void SetLeaderFreeEnd(IndependentTag independentTag)
        {
            // Same order as SetLeaderAttachedEnd: leader on, then the Free end condition.
            SetLeaderLine(independentTag, true);
            independentTag.get_Parameter(BuiltInParameter.LEADER_END_CONDITION).Set((int)LeaderEndCondition.Free);
        }

        #endregion

        #region Update OnElement

        /// <summary>
        /// Lays out tags in list order, each placed from the previous one's head. The first tag
        /// keeps its head and gets an attached leader whose elbow sits at its left edge (or right
        /// edge when descending). With firstFree, that tag's leader becomes a free end at the same
        /// point. Every later tag gets a free-end leader whose end and elbow are at its own near
        /// edge.
        /// </summary>
        public void UpdateTagOnElement(Document doc, View view, IList<IndependentTag> tlist, bool orderDescending = true, bool firstFree = false)
        {
            // Turns paper-space offsets into model-space vectors: the crop box rotation with its
            // origin removed, then each basis scaled by the view scale.
            var viewTransform = view.CropBox.Transform;
            viewTransform.Origin = new XYZ(0, 0, 0);
            viewTransform = viewTransform.ScaleBasis(view.Scale);

            // Disposing a transaction that was not committed rolls it back, so an exception in the
            // loop undoes all tag changes made here.
            using (Transaction transactionRun = new Transaction(doc))
            {
                transactionRun.Start(Resources.StringTable.Text320());
                for (int i = 0; i < tlist.Count; i++)
                {
                    if (i == 0)
                    {
                        var posHead = new XYZ();
                        var independentTag = tlist[i];
                        var boundingBox = GetBoundingBoxType(independentTag);
                        if (!orderDescending)
                            posHead -= boundingBox.Min.X * XYZ.BasisX;
                        else
                            posHead -= boundingBox.Max.X * XYZ.BasisX;

                        SetLeaderLine(independentTag, false);

                        SetLeaderAttachedEnd(independentTag);
                        SetLeaderElbow(independentTag, independentTag.TagHeadPosition);
                        SetLeaderElbow(independentTag, independentTag.TagHeadPosition - viewTransform.OfPoint(posHead));

                        if (firstFree)
                        {
                            SetLeaderFreeEnd(independentTag);
                            SetLeaderEnd(independentTag, independentTag.TagHeadPosition - viewTransform.OfPoint(posHead));
                            SetLeaderElbow(independentTag, independentTag.TagHeadPosition - viewTransform.OfPoint(posHead));
                        }
                        else
                        {
                            // For a single tag whose family name matches the label resource, the
                            // leader is switched off and back on.
                            if (tlist.Count == 1 && GetFamily(independentTag).Name == CircuitParameterHelpers.TextResources.GetLabelFour())
                            {
                                SetLeaderLine(independentTag, false);
                                SetLeaderLine(independentTag, true);
                            }
                        }
                    }
                    else
                    {
                        var posHead = new XYZ();
                        var posElbow = new XYZ();

                        // Offsets are measured from the previous tag's head, which this loop has
                        // already moved, so positions add up along the list.
                        var independentTag = tlist[i - 1];
                        var independentTagCurrent = tlist[i];

                        independentTagCurrent.get_Parameter(BuiltInParameter.LEADER_LINE).Set(0);

                        var position = independentTag.TagHeadPosition;
                        var boundingBox = GetBoundingBoxType(independentTag);
                        var boundingBoxCurrent = GetBoundingBoxType(independentTagCurrent);

                        if (!orderDescending)
                        {
                            // Ascending: the new head lies at the previous tag's Max.X plus the
                            // current tag's -Min.X, so the two edges touch. For example, previous
                            // X extents -0.02..0.03 and current -0.01..0.04 give 0.04 paper feet,
                            // which is 4 ft at scale 100 along the view X.
                            posHead -= boundingBoxCurrent.Min.X * XYZ.BasisX;
                            posElbow += boundingBox.Max.X * XYZ.BasisX;
                        }
                        else
                        {
                            // Descending mirrors this: it uses the previous tag's Min.X and the
                            // current tag's -Max.X, so the row grows toward view -X.
                            posHead -= boundingBoxCurrent.Max.X * XYZ.BasisX;
                            posElbow += boundingBox.Min.X * XYZ.BasisX;
                        }

                        position += viewTransform.OfPoint(posHead + posElbow);
                        independentTagCurrent.TagHeadPosition = position;

                        SetLeaderFreeEnd(independentTagCurrent);
                        // Subtracting the current tag's posHead puts the leader end and elbow at
                        // the tag's near edge, next to the previous tag.
                        SetLeaderEnd(independentTagCurrent, independentTagCurrent.TagHeadPosition - viewTransform.OfPoint(posHead));
                        SetLeaderElbow(independentTagCurrent, independentTagCurrent.TagHeadPosition - viewTransform.OfPoint(posHead));
                    }
                }
                transactionRun.Commit();
            }
        }

        /// <summary>
        /// UpdateTagOnElementRotation
        /// </summary>
        public void UpdateTagOnElementRotation(Document doc, View view, IList<IndependentTag> tags, bool orderDescending = false)
        {
            // The host comes from the first tag, so an empty list throws. The flag passed in is
            // replaced by false, so this overload always lays the row out ascending.
            var element = GetHostElement(tags.First());

            orderDescending = false;
            UpdateTagOnElementRotation(doc, view, element, tags, orderDescending);
        }

        /// <summary>
        /// UpdateTagOnElementRotation
        /// </summary>
        public void UpdateTagOnElementRotation(Document doc, View view, Element element, IList<IndependentTag> tags, bool orderDescending = false)
        {
            // Builds a row of leaderless tags along the host's direction in the view, then shifts
            // the whole row back by half its width so that it is centred on the host position.
            var viewTransform = view.CropBox.Transform;
            viewTransform.Origin = new XYZ(0, 0, 0);
            viewTransform = viewTransform.ScaleBasis(view.Scale);

            double elementrotation = 0;
            GetElementAngleByView(out elementrotation, element, view);
            // The combined transform rotates an offset by the host's angle within the view plane,
            // then maps it through the crop box basis and the view scale.
            viewTransform = viewTransform.Multiply(Transform.CreateRotation(XYZ.BasisZ, elementrotation));

            using (Transaction transactionRun = new Transaction(doc))
            {
                transactionRun.Start(Resources.StringTable.Text320());
                var positionElbow = new XYZ();
                for (int i = 0; i < tags.Count; i++)
                {
                    if (i == 0)
                    {
                        var posHead = new XYZ();
                        var independentTag = tags[i];
                        var boundingBox = GetBoundingBoxType(independentTag);
                        if (!orderDescending)
                            posHead -= boundingBox.Min.X * XYZ.BasisX;
                        else
                            posHead -= boundingBox.Max.X * XYZ.BasisX;

                        SetLeaderLine(independentTag, false);

                        // The first tag's head is the host position plus the tag's own edge
                        // offset, so its left edge starts at the host (its right edge when
                        // descending).
                        positionElbow = GetElementPosition(element);
                        positionElbow += viewTransform.OfPoint(posHead);
                        independentTag.TagHeadPosition = positionElbow;
                    }
                    else
                    {
                        var posHead = new XYZ();
                        var posElbow = new XYZ();

                        var independentTag = tags[i - 1];
                        var independentTagCurrent = tags[i];

                        SetLeaderLine(independentTagCurrent, false);

                        // Each later head starts from the previous tag's head, already set in this
                        // loop.
                        positionElbow = independentTag.TagHeadPosition;

                        var boundingBox = GetBoundingBoxType(independentTag);
                        var boundingBoxCurrent = GetBoundingBoxType(independentTagCurrent);

                        if (!orderDescending)
                        {
                            posHead -= boundingBoxCurrent.Min.X * XYZ.BasisX;
                            posElbow += boundingBox.Max.X * XYZ.BasisX;
                        }
                        else
                        {
                            posHead -= boundingBoxCurrent.Max.X * XYZ.BasisX;
                            posElbow += boundingBox.Min.X * XYZ.BasisX;
                        }

                        positionElbow += viewTransform.OfPoint(posHead + posElbow);
                        independentTagCurrent.TagHeadPosition = positionElbow;
                    }
                }
                // Adds up every tag's width, Max.X - Min.X, along X; when descending the sum is
                // negated. For example, widths 0.05 and 0.03 give 0.08, and each head then moves
                // back 0.04 paper feet, scaled and rotated.
                var totalBoundingBox = XYZ.Zero;
                foreach (var independentTag in tags)
                {
                    var boundingBox = GetBoundingBoxType(independentTag);
                    if (!orderDescending)
                    {
                        totalBoundingBox -= boundingBox.Min.X * XYZ.BasisX;
                        totalBoundingBox += boundingBox.Max.X * XYZ.BasisX;
                    }
                    else
                    {
                        totalBoundingBox += boundingBox.Min.X * XYZ.BasisX;
                        totalBoundingBox -= boundingBox.Max.X * XYZ.BasisX;
                    }
                }
                foreach (var independentTag in tags)
                {
                    // The same shift is applied to every tag, so the spacing between tags is kept
                    // while the row is centred.
                    independentTag.TagHeadPosition -= viewTransform.OfPoint(totalBoundingBox / 2);
                }
                transactionRun.Commit();
            }
        }
        #endregion

        #region Orientation

        /// <summary>
        /// Returns false with the angle left at 0 when the element has neither a point nor a curve
        /// location. For a point location, the element's own Rotation is returned.
        /// </summary>
        public bool GetElementAngleByView(out double a, Element e, View view)
        {
            var document = e.Document;
            a = 0.0;

            bool hasRotationAngle = false;
            var _Location = e.Location;
            if (_Location != null)
            {
                var _LocationPoint = _Location as LocationPoint;
                if (_LocationPoint != null)
                {
                    a = _LocationPoint.Rotation;
                    hasRotationAngle = true;
                }
                else if (_Location is LocationCurve)
                {
                    var viewTransform = view.CropBox.Transform;
                    viewTransform.Origin = new XYZ(0, 0, 0);
                    // A straight line gives its direction; any other curve gives the normalised
                    // tangent at the middle of its normalised parameter range.
                    var _Direction = (((_Location as LocationCurve).Curve as Line)?.Direction ?? (_Location as LocationCurve).Curve.ComputeDerivatives(0.5, true).BasisX.Normalize());
                    // The direction is expressed in the view's crop box axes. For example, a curve
                    // along the view's X gives 0 and one along the view's Y gives π/2.
                    _Direction = viewTransform.Inverse.OfPoint(_Direction);
                    a = Math.Atan2(_Direction.Y, _Direction.X); ;
                    hasRotationAngle = true;
                }
            }

            return hasRotationAngle;
        }

        public bool IsFamilyRotateWithComponent(IndependentTag independentTag)
        {
            var impl = new CircuitParameterHelpers.FamilyRotationChecker();
            // Passes the tag's family to the checker's A and returns that result unchanged.
            return impl.A(GetFamily(independentTag));
        }
        #endregion

    }
}
