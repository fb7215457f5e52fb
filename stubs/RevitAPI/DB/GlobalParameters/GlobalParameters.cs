// Part of the stand-in for Autodesk Revit: global parameters of a project and their values.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class ParameterValue
    {
        internal abstract object Raw { get; }
        internal static ParameterValue Of(StorageType storage, object raw)
        {
            switch (storage)
            {
                case StorageType.Integer: return new IntegerParameterValue(raw is int i ? i : 0);
                case StorageType.String: return new StringParameterValue(raw as string ?? "");
                case StorageType.ElementId: return new ElementIdParameterValue(raw as ElementId ?? ElementId.InvalidElementId);
                default: return new DoubleParameterValue(raw is double d ? d : 0.0);
            }
        }
    }

    public partial class IntegerParameterValue : ParameterValue
    {
        public IntegerParameterValue() { }
        public IntegerParameterValue(int value) { Value = value; }
        public int Value { get; set; }
        internal override object Raw => Value;
    }

    public partial class DoubleParameterValue : ParameterValue
    {
        public DoubleParameterValue() { }
        public DoubleParameterValue(double value) { Value = value; }
        public double Value { get; set; }
        internal override object Raw => Value;
    }

    public partial class StringParameterValue : ParameterValue
    {
        public StringParameterValue() { }
        public StringParameterValue(string value) { Value = value; }
        public string Value { get; set; }
        internal override object Raw => Value;
    }

    public partial class ElementIdParameterValue : ParameterValue
    {
        public ElementIdParameterValue() { }
        public ElementIdParameterValue(ElementId value) { Value = value; }
        public ElementId Value { get; set; }
        internal override object Raw => Value;
    }

    public partial class GlobalParameter : ParameterElement
    {
        internal object Value { get; set; }

        public static GlobalParameter Create(Document document, string name, ForgeTypeId specTypeId)
        {
            if (!GlobalParametersManager.AreGlobalParametersAllowed(document)) throw new Exceptions.InvalidOperationException("Global parameters are not allowed in the document.");
            if (!GlobalParametersManager.IsUniqueName(document, name)) throw new Exceptions.ArgumentException($"A global parameter {name} already exists.");
            var element = new GlobalParameter { Definition = new InternalDefinition { Name = name, DataType = specTypeId } };
            element.Value = ParameterValue.Of(StorageOf(specTypeId), null).Raw;
            document.CreateElement(element);
            element.Definition.Id = element.Id;
            return element;
        }

        public ParameterValue GetValue() => ParameterValue.Of(StorageOf(Definition.GetDataType()), Value);

        public void SetValue(ParameterValue value)
        {
            if (value == null || value.GetType() != GetValue().GetType())
                throw new Exceptions.ArgumentException($"The value does not fit the global parameter {Name}.");
            Document?.EnsureModifiable();
            var old = Value;
            Value = value.Raw;
            Document?.Record(() => Value = old);
            Document?.Modified(this);
        }
    }

    public static partial class GlobalParametersManager
    {
        public static bool AreGlobalParametersAllowed(Document document) => !document.IsFamilyDocument;

        public static ISet<ElementId> GetAllGlobalParameters(Document document) =>
            new HashSet<ElementId>(document.Elements.OfType<GlobalParameter>().Select(e => e.Id));

        public static ElementId FindByName(Document document, string name) =>
            document.Elements.OfType<GlobalParameter>().FirstOrDefault(e => e.Name == name)?.Id ?? ElementId.InvalidElementId;

        public static bool IsUniqueName(Document document, string name) => FindByName(document, name) == ElementId.InvalidElementId;
    }
}
