// Part of the stand-in for Autodesk Revit: MEP connectors. A family instance (through its MEP model) or an MEP curve
// keeps its connectors; two connectors are connected when either lists the other in its "refs".
// JSON (on a FamilyInstance, Conduit, CableTray or fitting): "connectors": [ { "origin": [x,y,z], "domain":
// "DomainCableTrayConduit", "type": "End", "refs": [[elementId, connectorIndex], ...] } ]. An MEP curve without
// "connectors" gets one End connector at each end of its location curve.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public enum Domain { DomainUndefined, DomainElectrical, DomainCableTrayConduit }

    public enum ConnectorType { Invalid = 0, End = 1, Curve = 2, Logical = 64, Reference = 128, MasterSurface = 512 }

    public partial class Connector
    {
        internal readonly List<(ElementId element, int index)> refs = new List<(ElementId, int)>();

        internal Connector(Element owner, int id) { Owner = owner; Id = id; }

        public Element Owner { get; }
        public int Id { get; }
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public Domain Domain { get; internal set; } = Domain.DomainCableTrayConduit;
        public ConnectorType ConnectorType { get; internal set; } = ConnectorType.End;
        public ConnectorManager ConnectorManager => Connectors.ManagerOf(Owner);
        public bool IsConnected => Connected().Any();
        public bool IsValidObject => Owner?.IsValidObject ?? false;

        /// <summary>The connectors this one is joined to.</summary>
        public ConnectorSet AllRefs => new ConnectorSet(Connected());

        public bool IsConnectedTo(Connector other) => Connected().Contains(other);

        public void ConnectTo(Connector other)
        {
            Owner.Document.EnsureModifiable();
            if (IsConnectedTo(other)) return;
            var item = (other.Owner.Id, other.Id);
            refs.Add(item);
            Owner.Document.Record(() => refs.Remove(item));
            Owner.Document.Modified(Owner);
        }

        public void DisconnectFrom(Connector other)
        {
            Owner.Document.EnsureModifiable();
            foreach (var (a, b) in new[] { (this, other), (other, this) })
            {
                var item = (b.Owner.Id, b.Id);
                if (a.refs.Remove(item)) Owner.Document.Record(() => a.refs.Add(item));
            }
            Owner.Document.Modified(Owner);
        }

        IEnumerable<Connector> Connected()
        {
            var document = Owner?.Document;
            if (document == null) return Enumerable.Empty<Connector>();
            if (Owner is MEPSystem system)
                return Connectors.Electrical(document.GetElement(system.LogicalMember(this))).Take(1).ToList();
            var mine = refs.Select(r => Connectors.Of(document.GetElement(r.element)).FirstOrDefault(c => c.Id == r.index)).Where(c => c != null);
            var theirs = document.Elements.Where(e => !(e is MEPSystem)).SelectMany(Connectors.Of).Where(c => c.refs.Contains((Owner.Id, Id)));
            var systems = Domain == Domain.DomainElectrical && Connectors.Electrical(Owner).FirstOrDefault() == this
                ? document.Elements.OfType<MEPSystem>().Select(s => Connectors.Of(s).FirstOrDefault(c => s.LogicalMember(c) == Owner.Id)).Where(c => c != null)
                : Enumerable.Empty<Connector>();
            return mine.Union(theirs).Union(systems).Where(c => c != this).ToList();
        }

        public override string ToString() => $"Connector {Id} of {Owner?.Id}";
    }

    public partial class ConnectorSet : IEnumerable
    {
        readonly List<Connector> items;
        public ConnectorSet() { items = new List<Connector>(); }
        internal ConnectorSet(IEnumerable<Connector> items) { this.items = items.ToList(); }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Contains(Connector connector) => items.Contains(connector);
        public bool Insert(Connector connector) { if (items.Contains(connector)) return false; items.Add(connector); return true; }
        public ConnectorSetIterator ForwardIterator() => new ConnectorSetIterator(items);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public partial class ConnectorSetIterator : IEnumerator
    {
        readonly List<Connector> items;
        int index = -1;
        internal ConnectorSetIterator(List<Connector> items) { this.items = items; }
        public object Current => index >= 0 && index < items.Count ? items[index] : null;
        public bool MoveNext() => ++index < items.Count;
        public void Reset() => index = -1;
    }

    public partial class ConnectorManager
    {
        internal ConnectorManager(Element owner) { Owner = owner; }
        public Element Owner { get; }
        public ConnectorSet Connectors => new ConnectorSet(DB.Connectors.Of(Owner));
        public Connector Lookup(int index) => DB.Connectors.Of(Owner).FirstOrDefault(c => c.Id == index);
    }

    public partial class MEPModel
    {
        public ConnectorManager ConnectorManager => Connectors.ManagerOf(Owner);
    }

    public partial class MEPSystem
    {
        /// <summary>The base equipment and the members, in the order of the system's logical connectors.</summary>
        internal List<ElementId> LogicalMembers() => new[] { baseEquipmentId }.Concat(memberIds).Where(id => id != ElementId.InvalidElementId).Distinct().ToList();

        /// <summary>The element that a logical connector of this system stands for.</summary>
        internal ElementId LogicalMember(Connector connector)
        {
            var index = Connectors.Of(this).IndexOf(connector);
            var members = LogicalMembers();
            return index >= 0 && index < members.Count ? members[index] : ElementId.InvalidElementId;
        }
    }

    /// <summary>The stand-in's own: the connectors of each element, read from and written to the JSON model. An MEP
    /// system has one logical electrical connector for its base equipment and each member; a family instance in a
    /// system that the model gives no electrical connector gets one at its location, joined to the system.</summary>
    internal static class Connectors
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Element, List<Connector>> table = new System.Runtime.CompilerServices.ConditionalWeakTable<Element, List<Connector>>();
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Element, Dictionary<ElementId, Connector>> logical = new System.Runtime.CompilerServices.ConditionalWeakTable<Element, Dictionary<ElementId, Connector>>();
        const int ImplicitId = 1000;

        static List<Connector> Own(Element element) => table.GetValue(element, e =>
        {
            var list = new List<Connector>();
            if (e is MEPCurve && e.Location is LocationCurve curve)
                for (var i = 0; i < 2; i++)
                    list.Add(new Connector(e, i) { Origin = curve.Curve.GetEndPoint(i) });
            return list;
        });

        internal static List<Connector> Of(Element element)
        {
            if (element == null) return new List<Connector>();
            if (element is MEPSystem system)
            {
                var connectors = logical.GetValue(system, s => new Dictionary<ElementId, Connector>());
                var members = system.LogicalMembers();
                foreach (var id in members.Where(id => !connectors.ContainsKey(id)))
                    connectors[id] = new Connector(system, connectors.Count) { Domain = Domain.DomainElectrical, ConnectorType = ConnectorType.Logical, Origin = (system.Document?.GetElement(id)?.Location as LocationPoint)?.Point ?? XYZ.Zero };
                return members.Select(id => connectors[id]).ToList();
            }
            var own = Own(element);
            if (element is FamilyInstance && !own.Any(c => c.Domain == Domain.DomainElectrical) && InSystem(element))
                return own.Concat(new[] { logical.GetValue(element, e => new Dictionary<ElementId, Connector>()).Implicit(element) }).ToList();
            return own;
        }

        static Connector Implicit(this Dictionary<ElementId, Connector> cache, Element element)
        {
            if (!cache.TryGetValue(element.Id, out var connector))
                cache[element.Id] = connector = new Connector(element, ImplicitId) { Domain = Domain.DomainElectrical, ConnectorType = ConnectorType.End, Origin = (element.Location as LocationPoint)?.Point ?? XYZ.Zero };
            return connector;
        }

        static bool InSystem(Element element) => element.Document?.Elements.OfType<MEPSystem>().Any(s => s.baseEquipmentId == element.Id || s.memberIds.Contains(element.Id)) ?? false;

        internal static IEnumerable<Connector> Electrical(Element element) => Of(element).Where(c => c.Domain == Domain.DomainElectrical);

        internal static ConnectorManager ManagerOf(Element element) => element is FamilyInstance || element is MEPCurve || element is MEPSystem ? new ConnectorManager(element) : null;

        internal static void Read(Element element, JObject json)
        {
            if (!(json["connectors"] is JArray array)) return;
            var list = Own(element);
            list.Clear();
            foreach (JObject c in array)
            {
                var connector = new Connector(element, list.Count);
                if (c["origin"] is JArray origin) connector.Origin = JsonModel.ReadXYZ(origin);
                if (c["domain"] != null) connector.Domain = (Domain)System.Enum.Parse(typeof(Domain), (string)c["domain"]);
                if (c["type"] != null) connector.ConnectorType = (ConnectorType)System.Enum.Parse(typeof(ConnectorType), (string)c["type"]);
                foreach (JArray r in c["refs"] ?? new JArray()) connector.refs.Add((new ElementId((long)r[0]), (int)r[1]));
                connector.ReadJson(c);
                list.Add(connector);
            }
        }

        internal static void Write(Element element, JObject json)
        {
            var list = Own(element);
            if (list.Count == 0) return;
            json["connectors"] = new JArray(list.Select(c => c.WriteJson(new JObject
            {
                ["origin"] = JsonModel.WriteXYZ(c.Origin),
                ["domain"] = c.Domain.ToString(),
                ["type"] = c.ConnectorType.ToString(),
                ["refs"] = new JArray(c.refs.Select(r => new JArray(r.element.Value, r.index))),
            })));
        }
    }
}
