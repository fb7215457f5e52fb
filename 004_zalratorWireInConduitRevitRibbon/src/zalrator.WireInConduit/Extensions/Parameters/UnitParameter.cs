using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.WireInConduit.Extensions.Parameters
{
    /// <summary>
    /// A shared parameter of the electrical circuits with the unit it is shown in
    /// </summary>
    public interface IUnitParameter
    {
        string Name { get; }
        Guid Guid { get; }
        UtilUnits.TheUnit UnitSymbol { get; }
        bool Create(Document document);
    }

    /// <summary>
    /// A shared instance parameter of the electrical circuits, with its default value
    /// </summary>
    public class UnitParameter<T> : IUnitParameter
    {
        public string Name { get; set; }
        public Guid Guid { get; set; }
        public ForgeParameterType Type { get; set; }
        public ForgeGroupType Group { get; set; }
        public BuiltInCategory Category { get; set; }
        public T Value { get; set; }
        public UtilUnits.TheUnit UnitSymbol { get; set; }

        public bool Create(Document document)
        {
            return new SharedParameterService().CreateOrUpdate(document, new SharedParameterSetting()
            {
                Name = Name,
                Guid = Guid,
                Type = Type,
                Group = Group,
                Categories = new[] { Category },
                Instance = true,
                UserModifiable = true,
            });
        }

        public UnitParameterFactory<T> Factory(Element element)
        {
            return new UnitParameterFactory<T>(new ParameterFactory<T>(element, Guid), Value);
        }
    }

    /// <summary>
    /// The value of a <see cref="UnitParameter{T}"/> on an element
    /// </summary>
    public class UnitParameterFactory<T>
    {
        private readonly ParameterFactory<T> parameterFactory;
        private readonly T defaultValue;

        public UnitParameterFactory(ParameterFactory<T> parameterFactory, T defaultValue)
        {
            this.parameterFactory = parameterFactory;
            this.defaultValue = defaultValue;
        }

        public T Value { get => parameterFactory.Value; set => parameterFactory.Value = value; }

        public void ValueClear() => parameterFactory.ClearValue();

        /// <summary>
        /// True when the element has no value (or no such parameter)
        /// </summary>
        public bool IsValueClear() => parameterFactory.IsValueClear() != false;

        public void ValueDefault() => Value = defaultValue;

        public override string ToString() => $"{Value}";
    }
}
