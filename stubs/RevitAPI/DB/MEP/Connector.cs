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
    public enum Domain { DomainUndefined, DomainHvac, DomainElectrical, DomainPiping, DomainCableTrayConduit }

    public enum ConnectorType { Invalid = 0, End = 1, Curve = 2, Physical = 19, Logical = 64, Reference = 128, NodeReference = 256, MasterSurface = 512 }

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
            var mine = refs.Select(r => Connectors.Of(document.GetElement(r.element)).FirstOrDefault(c => c.Id == r.index)).Where(c => c != null);
            var theirs = document.Elements.SelectMany(Connectors.Of).Where(c => c.refs.Contains((Owner.Id, Id)));
            return mine.Union(theirs).Where(c => c != this).ToList();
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
        public ConnectorSet UnusedConnectors => new ConnectorSet(DB.Connectors.Of(Owner).Where(c => !c.IsConnected));
        public Connector Lookup(int index) => DB.Connectors.Of(Owner).FirstOrDefault(c => c.Id == index);
    }

    public partial class MEPModel
    {
        public ConnectorManager ConnectorManager => Connectors.ManagerOf(Owner);
    }

    /// <summary>The stand-in's own: the connectors of each element, read from and written to the JSON model.</summary>
    internal static class Connectors
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Element, List<Connector>> table = new System.Runtime.CompilerServices.ConditionalWeakTable<Element, List<Connector>>();

        internal static List<Connector> Of(Element element)
        {
            if (element == null) return new List<Connector>();
            return table.GetValue(element, e =>
            {
                var list = new List<Connector>();
                if (e is MEPCurve && e.Location is LocationCurve curve)
                    for (var i = 0; i < 2; i++)
                        list.Add(new Connector(e, i) { Origin = curve.Curve.GetEndPoint(i) });
                return list;
            });
        }

        internal static ConnectorManager ManagerOf(Element element) => element is FamilyInstance || element is MEPCurve ? new ConnectorManager(element) : null;

        internal static void Read(Element element, JObject json)
        {
            if (!(json["connectors"] is JArray array)) return;
            var list = Of(element);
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
            var list = Of(element);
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
