/*
 * Adapts Revit global parameters for display in a property grid. A factory picks a subclass by the
 * kind of value the parameter stores, and each subclass exposes a typed Value that reads straight
 * from the parameter and writes back to it. Writes first clear any formula, then store the new
 * value, and swallow exceptions, so a failed write raises no error. The attributes on the base
 * members set the grid's captions, read-only state and visibility. Subclasses that declare Value
 * and ValueType hide the base members rather than override them, so which member runs depends on
 * the static type of the reference.
 */
using Autodesk.Revit.DB;
using zalrator.WireInConduit.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    public abstract class GlobalParameterModel
    {
        internal GlobalParameter GlobalParameter { get; set; }

        public GlobalParameterModel(GlobalParameter globalParameter)
        {
            GlobalParameter = globalParameter;
            // The name is copied once here, so a later rename of the parameter is not reflected.
            Name = GlobalParameter.Name;
        }

        [DisplayName("Parameter")]
        [ReadOnly(true)]
        public string Name { get; set; }

        [ReadOnly(true)]
        [Browsable(false)]
        public string ToolTip { get; set; }

        /// <summary>
        /// Plain storage, separate from the typed Value each subclass declares. Code holding a
        /// GlobalParameterModel reference reads this one, and so does the base ToString.
        /// </summary>
        [DisplayName("Value")]
        public object Value { get; set; }

        [Browsable(false)]
        public Type ValueType => typeof(GlobalParameterModel);

        /// <summary>
        /// Chooses the wrapper from the kind of value stored. A double goes to
        /// GlobalParameterExtensibleModelString, a string to the string model, and an element id to
        /// the element model. An integer goes to the bool model when the definition's type, as
        /// reported by ExtensionForgeParameterTypeId, is Yes/No, and to the integer model
        /// otherwise. Any other kind of value returns null, so callers must check. GetValue is
        /// called again for each test.
        /// </summary>
        public static GlobalParameterModel New(GlobalParameter globalParameter)
        {
            if (globalParameter.GetValue() is DoubleParameterValue)
            {
                return new GlobalParameterExtensibleModelString(globalParameter);
            }

            if (globalParameter.GetValue() is StringParameterValue)
            {
                return new GlobalParameterModelString(globalParameter);
            }

            if (globalParameter.GetValue() is IntegerParameterValue)
            {
                if (ExtensionForgeParameterTypeId.GetForgeParameterType(globalParameter.GetDefinition()) == ForgeParameterTypeId.Boolean.YesNo)
                {
                    return new GlobalParameterModelBool(globalParameter);
                }

                return new GlobalParameterModelInteger(globalParameter);
            }

            if (globalParameter.GetValue() is ElementIdParameterValue)
            {
                return new GlobalParameterModelElement(globalParameter);
            }

            return null;
        }

        public override string ToString()
        {
            return $"{Value}";
        }
    }

    public class GlobalParameterModelBool : GlobalParameterModel
    {
        public GlobalParameterModelBool(GlobalParameter globalParameter) : base(globalParameter)
        {
        }

        public Type ValueType => Value.GetType();

        /// <summary>
        /// Yes/No is stored as an integer. A stored 1 reads true, and any other number or a
        /// non-integer value reads false. Writes store 1 or 0.
        /// </summary>
        public bool Value
        {
            get
            {
                bool value = false;
                var parameterValue = GlobalParameter.GetValue() as IntegerParameterValue;
                if (parameterValue != null)
                {
                    value = parameterValue.Value == 1;
                }
                return value;
            }
            set
            {
                // Clearing the formula and setting the value share one try, so if clearing fails
                // the value is not written.
                try
                {
                    GlobalParameter.SetFormula(string.Empty);
                    GlobalParameter.SetValue(new IntegerParameterValue(value ? 1 : 0));
                }
                catch { }
            }
        }
    }

    public class GlobalParameterModelDouble : GlobalParameterModel
    {
        /// <summary>
        /// The multiplier from the stored internal value to the displayed one, with Label as its
        /// unit text. If the unit lookup throws, they stay 1 and empty, and values pass through
        /// unchanged.
        /// </summary>
        private double Factor { get; set; } = 1;

        private string Label { get; set; } = "";

        public GlobalParameterModelDouble(GlobalParameter globalParameter) : base(globalParameter)
        {
            var document = globalParameter.Document;
            try
            {
                Factor = UtilUnits.UnitsConvertFactor(document, globalParameter.GetDefinition());
                Label = UtilUnits.UnitsConvertLabel(document, globalParameter.GetDefinition());
            }
            catch { }
        }

        public Type ValueType => Value.GetType();

        public override string ToString()
        {
            return $"{Value} {Label}";
        }

        /// <summary>
        /// Reads multiply by Factor and writes divide by it, so the two are inverses. With Factor
        /// 2, a stored 1.5 reads as 3, and writing 3 stores 1.5.
        /// </summary>
        public double Value
        {
            get
            {
                double value = 0;
                var parameterValue = GlobalParameter.GetValue() as DoubleParameterValue;
                if (parameterValue != null)
                {
                    value = parameterValue.Value * Factor;
                }
                return value;
            }
            set
            {
                try
                {
                    GlobalParameter.SetFormula(string.Empty);
                    GlobalParameter.SetValue(new DoubleParameterValue(value / Factor));
                }
                catch { }
            }
        }
    }

    public class GlobalParameterModelElement : GlobalParameterModel
    {
        /// <summary>
        /// Fills Values with every element in the document of the same runtime class as the current
        /// one, to serve as choices. When the parameter points at no element, the list holds the
        /// single null that Value returns.
        /// </summary>
        public GlobalParameterModelElement(GlobalParameter globalParameter) : base(globalParameter)
        {
            Values = new List<Element>();
            var document = GlobalParameter.Document;
            // Each read of Value looks the element up in the document again.
            var value = Value;
            if (value is not null)
            {
                var elements = new FilteredElementCollector(document).OfClass(value.GetType()).ToElements();
                Values.AddRange(elements);
            }
            else
            {
                Values.Add(Value);
            }
        }

        public Type ValueType => typeof(List<object>);
        public List<Element> Values { get; set; }

        public Element Value
        {
            get
            {
                Element value = null;
                var document = GlobalParameter.Document;
                // GetElement with the invalid id yields null, which is the result when the
                // parameter holds no element id.
                value = document.GetElement(ElementId.InvalidElementId);
                var parameterValue = GlobalParameter.GetValue() as ElementIdParameterValue;
                if (parameterValue != null)
                {
                    value = document.GetElement(parameterValue.Value);
                }
                return value;
            }
            set
            {
                try
                {
                    // Separate try blocks let the id write run even when clearing the formula
                    // fails. A null value throws on value.Id, and that exception is swallowed too.
                    GlobalParameter.SetFormula(string.Empty);
                }
                catch { }
                try
                {
                    GlobalParameter.SetValue(new ElementIdParameterValue(value.Id));
                }
                catch { }
            }
        }
    }

    public class GlobalParameterModelElementId : GlobalParameterModel
    {
        public GlobalParameterModelElementId(GlobalParameter globalParameter) : base(globalParameter)
        {
            // The choices start with the invalid id, which stands for no element, followed by the
            // current id. When the parameter holds no id, both entries are the invalid id.
            Values = new List<ElementId>() { ElementId.InvalidElementId };
            Values.Add(Value);
        }

        public Type ValueType => typeof(List<object>);
        public List<ElementId> Values { get; set; }

        public ElementId Value
        {
            get
            {
                ElementId value = ElementId.InvalidElementId;
                var parameterValue = GlobalParameter.GetValue() as ElementIdParameterValue;
                if (parameterValue != null)
                {
                    value = parameterValue.Value;
                }
                return value;
            }
            set
            {
                try
                {
                    GlobalParameter.SetFormula(string.Empty);
                }
                catch { }
                try
                {
                    GlobalParameter.SetValue(new ElementIdParameterValue(value));
                }
                catch { }
            }
        }
    }

    public class GlobalParameterModelInteger : GlobalParameterModel
    {
        public GlobalParameterModelInteger(GlobalParameter globalParameter) : base(globalParameter)
        {
        }

        public Type ValueType => Value.GetType();

        public override string ToString()
        {
            return $"{Value}";
        }

        /// <summary>
        /// A stored value that is not an integer reads as 0.
        /// </summary>
        public int Value
        {
            get
            {
                int value = 0;
                var parameterValue = GlobalParameter.GetValue() as IntegerParameterValue;
                if (parameterValue != null)
                {
                    value = parameterValue.Value;
                }
                return value;
            }
            set
            {
                try
                {
                    GlobalParameter.SetFormula(string.Empty);
                    GlobalParameter.SetValue(new IntegerParameterValue(value));
                }
                catch { }
            }
        }
    }

    public class GlobalParameterModelString : GlobalParameterModel
    {
        public GlobalParameterModelString(GlobalParameter globalParameter) : base(globalParameter)
        {
        }

        public Type ValueType => Value.GetType();

        public override string ToString()
        {
            return $"{Value}";
        }

        public string Value
        {
            get
            {
                string value = "";
                // A stored value that is not a string reads as empty text.
                var parameterValue = GlobalParameter.GetValue() as StringParameterValue;
                if (parameterValue != null)
                {
                    value = parameterValue.Value;
                }
                return value;
            }
            set
            {
                try
                {
                    GlobalParameter.SetFormula(string.Empty);
                    // Leading and trailing whitespace is trimmed before storing, so " a b " is
                    // stored as "a b". A null value throws inside the try and is swallowed.
                    GlobalParameter.SetValue(new StringParameterValue(value.Trim()));
                }
                catch { }
            }
        }
    }

    public class GlobalParameterModelStringList : GlobalParameterModel
    {
        /// <summary>
        /// Values starts with only the current string. Unlike GlobalParameterModelString, this
        /// model stores writes without trimming them.
        /// </summary>
        public GlobalParameterModelStringList(GlobalParameter globalParameter) : base(globalParameter)
        {
            Values = new List<string>();
            Values.Add(Value);
        }

        public Type ValueType => Values.GetType();
        public List<string> Values { get; set; }

        public string Value
        {
            get
            {
                string value = "";
                var parameterValue = GlobalParameter.GetValue() as StringParameterValue;
                if (parameterValue != null)
                {
                    value = parameterValue.Value;
                }
                return value;
            }
            set
            {
                try
                {
                    GlobalParameter.SetFormula(string.Empty);
                    GlobalParameter.SetValue(new StringParameterValue(value));
                }
                catch { }
            }
        }
    }
}
