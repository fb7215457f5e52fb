/*
 * Wraps a Revit GlobalParameter for display in a property grid. The factory New picks a typed
 * subclass from the kind of the parameter's current value. Subclasses read and write the wrapped
 * parameter through GetGlobalParameter, while this base keeps the name taken at construction. Each
 * subclass declares its own Value and ValueType, which hide these base members instead of
 * overriding them. Which one runs therefore depends on the static type of the reference used.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    public abstract class GlobalParameterModel
    {
        private GlobalParameter globalParameter;
        private string name;
        private string toolTip;

        internal GlobalParameter GetGlobalParameter()
        {
            return globalParameter;
        }

        internal void SetGlobalParameter(GlobalParameter d)
        {
            globalParameter = d;
        }

        /// <summary>
        /// Name is copied once here, so it is not re-read from the parameter later.
        /// </summary>
        public GlobalParameterModel(GlobalParameter globalParameter)
        {
            this.SetGlobalParameter(globalParameter);
            this.Name = GetGlobalParameter().Name;
        }

        [System.ComponentModel.DisplayName("Parameter")]
        [System.ComponentModel.ReadOnly(true)]
        public string Name { get => name; set => name = value; }

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        public string ToolTip { get => toolTip; set => toolTip = value; }

        /// <summary>
        /// Base-level store. The typed subclasses never assign it, because their hiding Value
        /// properties go to the parameter instead.
        /// </summary>
        private object value;

        [System.ComponentModel.DisplayName("Value")]
        public object Value { get => value; set => this.value = value; }

        [System.ComponentModel.Browsable(false)]
        public Type ValueType => typeof(GlobalParameterModel);

        /// <summary>
        /// Value kinds are tested in this order: double, string, integer, element id. An integer
        /// whose definition has the Yes/No forge type becomes a Bool model, and any other integer
        /// becomes an Integer model. Any other value kind returns null, so callers must handle a
        /// missing model.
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
                if (globalParameter.GetDefinition().GetForgeParameterType() == Autodesk.Revit.DB.ForgeParameterTypeId.Boolean.YesNo)
                    return new GlobalParameterModelBool(globalParameter);
                return new GlobalParameterModelInteger(globalParameter);
            }
            if (globalParameter.GetValue() is ElementIdParameterValue)
            {
                return new GlobalParameterModelElement(globalParameter);
            }
            return null;
        }

        /// <summary>
        /// Formats the base Value field. The Integer, String and Double models supply their own
        /// ToString.
        /// </summary>
        public override string ToString() => string.Format("{0}", Value);
    }
}
