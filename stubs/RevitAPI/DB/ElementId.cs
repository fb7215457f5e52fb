// Part of the stand-in for Autodesk Revit: element ids (Revit 2024 shape, 64-bit values).
using System;

namespace Autodesk.Revit.DB
{
    public partial class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public ElementId(long id) { Value = id; }
        public ElementId(int id) : this((long)id) { }
        public ElementId(BuiltInCategory category) : this((long)category) { }
        public ElementId(BuiltInParameter parameter) : this((long)parameter) { }

        public static ElementId InvalidElementId { get; } = new ElementId(-1L);
        public long Value { get; }
        public int IntegerValue => (int)Value;

        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(ElementId other) => Value.CompareTo(other?.Value ?? long.MinValue);
        public override string ToString() => Value.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public static bool operator <(ElementId a, ElementId b) => a.CompareTo(b) < 0;
        public static bool operator >(ElementId a, ElementId b) => a.CompareTo(b) > 0;
    }
}
