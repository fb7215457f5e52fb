// Part of the stand-in for Autodesk Revit: parameter elements (shared parameters bound in a project) and the
// parameters they put on the elements of their categories.
using System;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ParameterElement : Element
    {
        internal InternalDefinition Definition { get; set; }

        public InternalDefinition GetDefinition() { if (Definition != null) Definition.Id = Id; return Definition; }
        public override string Name { get => Definition?.Name ?? base.Name; set { base.Name = value; if (Definition != null) Definition.Name = value; } }

        /// <summary>The parameter element of a definition that gets bound: the shared parameter of an external definition is made once per GUID.</summary>
        internal static ParameterElement For(Document document, Definition definition)
        {
            if (definition is ExternalDefinition external)
                return SharedParameterElement.Lookup(document, external.GUID) ?? SharedParameterElement.Create(document, external);
            return document.Elements.OfType<ParameterElement>().FirstOrDefault(e => e.Definition == definition)
                ?? throw new Exceptions.ArgumentException($"The definition {definition?.Name} is not a parameter of the document.");
        }

        internal virtual Guid? Guid => null;

        internal static StorageType StorageOf(ForgeTypeId spec) =>
            spec == SpecTypeId.String.Text ? StorageType.String : spec == SpecTypeId.Reference.Material ? StorageType.ElementId :
            spec == SpecTypeId.Boolean.YesNo || spec == SpecTypeId.Int.Integer ? StorageType.Integer : StorageType.Double;

        internal void AddTo(Element target)
        {
            if (target.parameters.Any(p => p.Definition == Definition)) return;
            var parameter = target.AddParameter(Definition, StorageOf(Definition.GetDataType()), null, Guid);
            Document.Record(() => target.RemoveParameter(parameter));
            Document.Modified(target);
        }

        internal void RemoveFrom(Element target)
        {
            foreach (var parameter in target.parameters.Where(p => p.Definition == Definition).ToList())
            {
                var index = target.parameters.IndexOf(parameter);
                target.RemoveParameter(parameter);
                Document.Record(() => target.parameters.Insert(index, parameter));
                Document.Modified(target);
            }
        }

        /// <summary>A deleted parameter element takes its parameters off the elements.</summary>
        internal override void OnDelete()
        {
            foreach (var target in Document.Elements) RemoveFrom(target);
        }
    }

    public partial class SharedParameterElement : ParameterElement
    {
        public Guid GuidValue { get; internal set; }
        internal override Guid? Guid => GuidValue;

        public static SharedParameterElement Lookup(Document document, Guid guid) =>
            document.Elements.OfType<SharedParameterElement>().FirstOrDefault(e => e.GuidValue == guid);

        internal static SharedParameterElement Create(Document document, ExternalDefinition definition)
        {
            var element = new SharedParameterElement { GuidValue = definition.GUID };
            element.Definition = new InternalDefinition { Name = definition.Name, DataType = definition.GetDataType() };
            document.CreateElement(element);
            element.Definition.Id = element.Id;
            return element;
        }
    }

    public partial class Element
    {
        /// <summary>The stand-in's own: called when the element is deleted, before it leaves the document.</summary>
        internal virtual void OnDelete() { }
    }
}
