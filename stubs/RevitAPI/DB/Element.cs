// Part of the stand-in for Autodesk Revit: elements, element types and locations.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element : IDisposable
    {
        internal readonly List<Parameter> parameters = new List<Parameter>();
        string name;

        protected internal Element() { }

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId { get; internal set; }
        public virtual string Name { get => name ?? ""; set { Document?.Record(NameUndo(name)); name = value; Document?.Modified(this); } }
        public Category Category { get; internal set; }
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public Location Location { get; internal set; }
        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;
        internal ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public ParameterSet Parameters => new ParameterSet(parameters);

        public ElementId GetTypeId() => TypeId;
        public virtual Element ChangeTypeId(ElementId typeId) { Document?.EnsureModifiable(); var old = TypeId; TypeId = typeId; Document?.Record(() => TypeId = old); Document?.Modified(this); Document?.TypeChanged(this); return this; }

        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);
        public IList<Parameter> GetParameters(string name) => parameters.Where(p => p.Definition.Name == name).ToList();
        public IList<Parameter> GetOrderedParameters() => parameters.ToList();
        public Parameter get_Parameter(BuiltInParameter builtIn) => parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && BuiltInParameters.Same(d.BuiltInParameter, builtIn) && builtIn != BuiltInParameter.INVALID);
        public Parameter get_Parameter(Guid guid) => parameters.FirstOrDefault(p => p.SharedGuid == guid);
        public Parameter get_Parameter(Definition definition) => parameters.FirstOrDefault(p => p.Definition == definition) ?? parameters.FirstOrDefault(p => (definition is ExternalDefinition e && p.SharedGuid == e.GUID) || (definition is InternalDefinition d && d.BuiltInParameter == BuiltInParameter.INVALID && d.Id != ElementId.InvalidElementId && p.Definition.Name == d.Name));

        public void Dispose() { }
        public override string ToString() => $"{GetType().Name} {Id} {Name}";

        Action NameUndo(string old) => () => name = old;

        /// <summary>The stand-in's own: adds a parameter to this element (model loading, parameter bindings, built-in parameters).</summary>
        internal Parameter AddParameter(Definition definition, StorageType storageType, object value = null, Guid? guid = null)
        {
            var parameter = new Parameter(this, definition, storageType, value) { SharedGuid = guid };
            parameters.Add(parameter);
            return parameter;
        }

        internal Parameter AddParameter(string name, StorageType storageType, object value = null)
        {
            BuiltInParameter builtIn;
            var definition = Enum.TryParse(name, out builtIn) && builtIn != BuiltInParameter.INVALID
                ? new InternalDefinition { Name = name, BuiltInParameter = builtIn, Id = new ElementId(builtIn) }
                : new InternalDefinition { Name = name, Id = this is FamilySymbol || this is FamilyInstance ? InternalDefinition.FamilyParameterId(name) : ElementId.InvalidElementId };
            return AddParameter(definition, storageType, value);
        }

        internal void RemoveParameter(Parameter parameter) => parameters.Remove(parameter);

        /// <summary>The stand-in's own: reads and writes the class-specific fields of the JSON model.</summary>
        internal virtual void ReadJson(Newtonsoft.Json.Linq.JObject json) { }
        internal virtual void WriteJson(Newtonsoft.Json.Linq.JObject json) { }
    }

    public partial class ElementType : Element
    {
        public string FamilyName { get; internal set; }
    }

    public partial class ProjectInfo : Element
    {
    }

    public abstract partial class Location
    {
        internal Element Owner { get; set; }
    }

    public partial class LocationPoint : Location
    {
        public XYZ Point { get; set; }
        public double Rotation { get; internal set; }
    }

    public partial class LocationCurve : Location
    {
        Curve curve;
        public Curve Curve { get => curve; set { var old = curve; var document = Owner?.Document; document?.EnsureModifiable(); curve = value; document?.Record(() => { curve = old; CurveChanged(); }); CurveChanged(); document?.Modified(Owner); } }
        partial void CurveChanged();
    }

    public partial class ParameterSet : IEnumerable<Parameter>
    {
        readonly List<Parameter> items;
        internal ParameterSet(IEnumerable<Parameter> items) { this.items = items.ToList(); }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IEnumerator<Parameter> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class ElementSet : IEnumerable<Element>
    {
        readonly List<Element> items = new List<Element>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Insert(Element element) { if (items.Contains(element)) return false; items.Add(element); return true; }
        public bool Contains(Element element) => items.Contains(element);
        public void Clear() => items.Clear();
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
