// Part of the stand-in for Autodesk Revit: the older parameter map and element-set iterator that the add-ins still use.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ParameterMap : IEnumerable
    {
        readonly List<Parameter> items;
        internal ParameterMap(IEnumerable<Parameter> items) { this.items = items.ToList(); }
        public int Size => items.Count;
        public bool Contains(string key) => items.Any(p => p.Definition.Name == key);
        public Parameter get_Item(string key) => items.FirstOrDefault(p => p.Definition.Name == key);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public partial class Element
    {
        public ParameterMap ParametersMap => new ParameterMap(parameters);
    }

    public partial class ElementSetIterator
    {
        readonly IEnumerator<Element> items;
        internal ElementSetIterator(IEnumerator<Element> items) { this.items = items; }
        public object Current => items.Current;
        public bool MoveNext() => items.MoveNext();
        public void Reset() => items.Reset();
    }

    public partial class ElementSet
    {
        public ElementSetIterator ForwardIterator() => new ElementSetIterator(this.ToList().GetEnumerator());
    }
}
