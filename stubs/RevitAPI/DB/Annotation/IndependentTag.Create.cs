// Part of the stand-in for Autodesk Revit: placing tags on elements in a view, the tag head and the leader.
// A tag is an element of the view (OwnerViewId) of its tag type (FamilySymbol); the leader is kept in the built-in
// parameters LEADER_LINE (0/1) and LEADER_END_CONDITION (LeaderEndCondition), its elbow and end per tagged reference.
// JSON: {"class":"IndependentTag","type":symbolId,"view":viewId,"tagged":[elementId],"head":[x,y,z]}
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public enum TagOrientation { Horizontal, Vertical, AnyModelDirection }

    public enum LeaderEndCondition { Attached, Free }

    public partial class IndependentTag
    {
        List<ElementId> tagged = new List<ElementId>();
        XYZ head = XYZ.Zero;
        readonly Dictionary<ElementId, XYZ> elbows = new Dictionary<ElementId, XYZ>();
        readonly Dictionary<ElementId, XYZ> ends = new Dictionary<ElementId, XYZ>();

        public static IndependentTag Create(Document document, ElementId symbolId, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagOrientation tagOrientation, XYZ pnt)
        {
            var symbol = document.GetElement(symbolId) as FamilySymbol
                ?? throw new Exceptions.ArgumentException("The symbol is not a tag type of the document.");
            if (!(document.GetElement(ownerDBViewId) is View))
                throw new Exceptions.ArgumentException("The view is not a view of the document.");
            if (document.GetElement(referenceToTag.ElementId) == null)
                throw new Exceptions.ArgumentException("The reference is not an element of the document.");
            var tag = new IndependentTag { TypeId = symbolId, OwnerViewId = ownerDBViewId, Category = symbol.Category, head = pnt };
            tag.tagged.Add(referenceToTag.ElementId);
            tag.AddLeaderParameters(addLeader ? 1 : 0);
            return document.CreateElement(tag);
        }

        void AddLeaderParameters(int leader)
        {
            if (get_Parameter(BuiltInParameter.LEADER_LINE) == null) AddParameter(nameof(BuiltInParameter.LEADER_LINE), StorageType.Integer, leader);
            if (get_Parameter(BuiltInParameter.LEADER_END_CONDITION) == null) AddParameter(nameof(BuiltInParameter.LEADER_END_CONDITION), StorageType.Integer, (int)LeaderEndCondition.Free);
        }

        /// <summary>As Revit's: the name of the tag's type.</summary>
        public override string Name { get => Document?.GetElement(TypeId)?.Name ?? base.Name; set => base.Name = value; }

        public XYZ TagHeadPosition
        {
            get => head;
            set { Document?.EnsureModifiable(); var old = head; head = value; Document?.Record(() => head = old); Document?.Modified(this); }
        }

        public bool HasLeader => get_Parameter(BuiltInParameter.LEADER_LINE)?.AsInteger() == 1;

        public LeaderEndCondition LeaderEndCondition
        {
            get => (LeaderEndCondition)(get_Parameter(BuiltInParameter.LEADER_END_CONDITION)?.AsInteger() ?? 0);
            set => get_Parameter(BuiltInParameter.LEADER_END_CONDITION).Set((int)value);
        }

        public IList<Reference> GetTaggedReferences() => tagged.Select(id => Document.GetElement(id)).Where(e => e != null).Select(e => new Reference(e)).ToList();

        public ICollection<ElementId> GetTaggedLocalElementIds() => tagged.ToList();

        public bool HasLeaderElbow(Reference referenceTagged) => HasLeader && elbows.ContainsKey(referenceTagged.ElementId);

        public XYZ GetLeaderElbow(Reference referenceTagged) =>
            HasLeaderElbow(referenceTagged) ? elbows[referenceTagged.ElementId] : throw new Exceptions.InvalidOperationException("The tag has no leader elbow for this reference.");

        public void SetLeaderElbow(Reference referenceTagged, XYZ elbowPosition) => SetLeaderPoint(elbows, referenceTagged, elbowPosition);

        public XYZ GetLeaderEnd(Reference referenceTagged) =>
            HasLeader && LeaderEndCondition == LeaderEndCondition.Free && ends.ContainsKey(referenceTagged.ElementId) ? ends[referenceTagged.ElementId]
            : throw new Exceptions.InvalidOperationException("The tag has no free leader end for this reference.");

        public void SetLeaderEnd(Reference referenceTagged, XYZ pnt)
        {
            if (LeaderEndCondition != LeaderEndCondition.Free) throw new Exceptions.InvalidOperationException("The leader end of the tag is attached.");
            SetLeaderPoint(ends, referenceTagged, pnt);
        }

        void SetLeaderPoint(Dictionary<ElementId, XYZ> points, Reference reference, XYZ point)
        {
            if (!HasLeader) throw new Exceptions.InvalidOperationException("The tag has no leader.");
            if (!tagged.Contains(reference.ElementId)) throw new Exceptions.ArgumentException("The reference is not tagged by this tag.");
            Document?.EnsureModifiable();
            var id = reference.ElementId;
            var had = points.TryGetValue(id, out var old);
            points[id] = point;
            Document?.Record(() => { if (had) points[id] = old; else points.Remove(id); });
            Document?.Modified(this);
        }

        internal override void ReadJson(JObject json)
        {
            if (json["tagged"] is JArray ids) tagged = ids.Select(i => new ElementId((long)i)).ToList();
            if (json["head"] is JArray h) head = JsonModel.ReadXYZ(h);
            AddLeaderParameters(0);
        }

        internal override void WriteJson(JObject json)
        {
            json["tagged"] = new JArray(tagged.Select(i => i.Value));
            json["head"] = JsonModel.WriteXYZ(head);
        }
    }

    public partial class Transform
    {
        public Transform ScaleBasis(double scale) => new Transform(this) { BasisX = BasisX * scale, BasisY = BasisY * scale, BasisZ = BasisZ * scale };
    }
}
