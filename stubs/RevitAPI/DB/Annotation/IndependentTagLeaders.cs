// Part of the stand-in for Autodesk Revit: placing a tag on an element of a view, its head and its leader (the
// LEADER_LINE and LEADER_END_CONDITION parameters hold the leader's state; elbow and free end are kept per reference).
// JSON: {"class":"IndependentTag","type":symbolId,"view":viewId,"tagged":elementId,"head":[x,y,z]} (its family, as
// ELEM_FAMILY_PARAM, in "parameters")
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public enum TagOrientation { Horizontal }

    public enum LeaderEndCondition { Attached, Free }

    public partial class IndependentTag
    {
        readonly List<Reference> tagged = new List<Reference>();
        readonly Dictionary<ElementId, XYZ> elbows = new Dictionary<ElementId, XYZ>();
        readonly Dictionary<ElementId, XYZ> ends = new Dictionary<ElementId, XYZ>();
        XYZ tagHeadPosition = XYZ.Zero;

        public static IndependentTag Create(Document document, ElementId symbolId, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagOrientation tagOrientation, XYZ pnt)
        {
            document.EnsureModifiable();
            var symbol = document.GetElement(symbolId) as FamilySymbol
                ?? throw new Exceptions.ArgumentException("The symbol is not a tag family type of the document.");
            if (!(document.GetElement(ownerDBViewId) is View))
                throw new Exceptions.ArgumentException("The owner view is not a view of the document.");
            if (referenceToTag == null || document.GetElement(referenceToTag.ElementId) == null)
                throw new Exceptions.ArgumentException("The reference is not an element of the document.");
            var tag = new IndependentTag { Name = symbol.Name, TypeId = symbolId, Category = symbol.Category, OwnerViewId = ownerDBViewId, tagHeadPosition = pnt };
            tag.tagged.Add(referenceToTag);
            tag.AddStateParameters(addLeader);
            return document.CreateElement(tag);
        }

        void AddStateParameters(bool addLeader)
        {
            AddParameter(nameof(BuiltInParameter.LEADER_LINE), StorageType.Integer, addLeader ? 1 : 0);
            AddParameter(nameof(BuiltInParameter.LEADER_END_CONDITION), StorageType.Integer, (int)LeaderEndCondition.Attached);
            AddParameter(nameof(BuiltInParameter.ELEM_FAMILY_PARAM), StorageType.ElementId, (Document?.GetElement(TypeId) as FamilySymbol)?.familyId ?? ElementId.InvalidElementId).IsReadOnly = true;
        }

        /// <summary>A tag takes the name and family of its new type.</summary>
        public override Element ChangeTypeId(ElementId typeId)
        {
            base.ChangeTypeId(typeId);
            var symbol = Document?.GetElement(typeId) as FamilySymbol;
            Name = symbol?.Name;
            var family = get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM);
            family.IsReadOnly = false;
            family.Set(symbol?.familyId ?? ElementId.InvalidElementId);
            family.IsReadOnly = true;
            return this;
        }

        public IList<Reference> GetTaggedReferences() => tagged.ToList();

        public XYZ TagHeadPosition
        {
            get => tagHeadPosition;
            set { Document?.EnsureModifiable(); var old = tagHeadPosition; tagHeadPosition = value; Document?.Record(() => tagHeadPosition = old); Document?.Modified(this); }
        }

        public bool HasLeader
        {
            get => get_Parameter(BuiltInParameter.LEADER_LINE).AsInteger() == 1;
            set => get_Parameter(BuiltInParameter.LEADER_LINE).Set(value ? 1 : 0);
        }

        public LeaderEndCondition LeaderEndCondition
        {
            get => (LeaderEndCondition)get_Parameter(BuiltInParameter.LEADER_END_CONDITION).AsInteger();
            set => get_Parameter(BuiltInParameter.LEADER_END_CONDITION).Set((int)value);
        }

        public bool HasLeaderElbow(Reference referenceTagged) => HasLeader && elbows.ContainsKey(Tagged(referenceTagged));

        public XYZ GetLeaderElbow(Reference referenceTagged) =>
            HasLeaderElbow(referenceTagged) ? elbows[Tagged(referenceTagged)] : throw new Exceptions.InvalidOperationException("The tag has no leader elbow.");

        public void SetLeaderElbow(Reference referenceTagged, XYZ elbowPosition)
        {
            if (!HasLeader) throw new Exceptions.InvalidOperationException("The tag has no leader.");
            Keep(elbows, Tagged(referenceTagged), elbowPosition);
        }

        /// <summary>The leader's end: the free end set, or (attached) the middle of the tagged element.</summary>
        public XYZ GetLeaderEnd(Reference referenceTagged)
        {
            if (!HasLeader) throw new Exceptions.InvalidOperationException("The tag has no leader.");
            var id = Tagged(referenceTagged);
            if (LeaderEndCondition == LeaderEndCondition.Free && ends.TryGetValue(id, out var end)) return end;
            var location = Document.GetElement(id)?.Location;
            return location is LocationPoint point ? point.Point
                : location is LocationCurve curve ? (curve.Curve.GetEndPoint(0) + curve.Curve.GetEndPoint(1)) / 2 : tagHeadPosition;
        }

        public void SetLeaderEnd(Reference referenceTagged, XYZ pntEnd)
        {
            if (!HasLeader || LeaderEndCondition != LeaderEndCondition.Free)
                throw new Exceptions.InvalidOperationException("The leader end can be set only on a leader with a free end.");
            Keep(ends, Tagged(referenceTagged), pntEnd);
        }

        ElementId Tagged(Reference reference) =>
            tagged.FirstOrDefault(r => r.ElementId == reference?.ElementId)?.ElementId
            ?? throw new Exceptions.ArgumentException("The reference is not tagged by this tag.");

        void Keep(Dictionary<ElementId, XYZ> points, ElementId id, XYZ point)
        {
            Document?.EnsureModifiable();
            var had = points.TryGetValue(id, out var old);
            points[id] = point;
            Document?.Record(() => { if (had) points[id] = old; else points.Remove(id); });
            Document?.Modified(this);
        }

        internal override void ReadJson(JObject json)
        {
            if (json["tagged"] != null) tagged.Add(new Reference(new ElementId((long)json["tagged"]), ElementReferenceType.REFERENCE_TYPE_NONE, -1));
            if (json["head"] is JArray head) tagHeadPosition = JsonModel.ReadXYZ(head);
            if (get_Parameter(BuiltInParameter.LEADER_LINE) == null) AddStateParameters(false);
        }

        internal override void WriteJson(JObject json)
        {
            if (tagged.Count > 0) json["tagged"] = tagged[0].ElementId.Value;
            json["head"] = JsonModel.WriteXYZ(tagHeadPosition);
        }
    }
}
