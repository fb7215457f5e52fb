// Part of the stand-in for Autodesk Revit: parameters and their definitions; values live on the parameter.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public abstract partial class Definition
    {
        public string Name { get; internal set; }
    }

    public partial class InternalDefinition : Definition
    {
        public BuiltInParameter BuiltInParameter { get; internal set; } = BuiltInParameter.INVALID;
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
    }

    public partial class ExternalDefinition : Definition
    {
        public Guid GUID { get; internal set; }
    }

    public partial class Parameter
    {
        object value;

        internal Parameter(Element element, Definition definition, StorageType storageType, object value = null)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
            this.value = value;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; internal set; }
        public bool HasValue => value != null;
        public Guid? SharedGuid { get; internal set; }
        public bool IsShared => SharedGuid.HasValue;
        public Guid GUID => SharedGuid ?? throw new InvalidOperationException("The parameter is not shared.");
        public ElementId Id => (Definition as InternalDefinition)?.Id ?? ElementId.InvalidElementId;
        internal object RawValue => value;

        public string AsString() => StorageType == StorageType.String ? value as string : null;
        public double AsDouble() => value is double d ? d : value is int i ? i : 0.0;
        public int AsInteger() => value is int i ? i : 0;
        public ElementId AsElementId() => value as ElementId ?? ElementId.InvalidElementId;

        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double: return AsDouble().ToString("0.##", CultureInfo.InvariantCulture);
                case StorageType.Integer: return AsInteger().ToString(CultureInfo.InvariantCulture);
                case StorageType.ElementId:
                    var id = AsElementId();
                    return Element?.Document?.GetElement(id)?.Name ?? (id == ElementId.InvalidElementId ? null : id.ToString());
                default: return AsString();
            }
        }

        public bool Set(string v) => StorageType == StorageType.String && Assign(v);
        public bool Set(double v) => StorageType == StorageType.Double && Assign(v);
        public bool Set(int v) => (StorageType == StorageType.Integer ? Assign(v) : StorageType == StorageType.Double && Assign((double)v));
        public bool Set(ElementId v) => StorageType == StorageType.ElementId && Assign(v);

        public bool ClearValue() => Assign(null);

        bool Assign(object v)
        {
            if (IsReadOnly) throw new Exceptions.InvalidOperationException($"The parameter {Definition?.Name} is read-only.");
            var document = Element?.Document;
            var old = value;
            document?.EnsureModifiable();
            value = v;
            document?.Record(() => value = old);
            document?.Modified(Element);
            document?.ParameterChanged(this);
            return true;
        }

        /// <summary>Sets the value as the stand-in's model loader and built-in logic do: no transaction or read-only check.</summary>
        internal void SetRaw(object v) => value = v;
    }
}
