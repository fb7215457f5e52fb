/*
 * Presents an integer Yes/No global parameter as a bool.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    public class GlobalParameterModelBool : GlobalParameterModel
    {
        public GlobalParameterModelBool(GlobalParameter globalParameter) : base(globalParameter)
        {
        }

        public Type ValueType => this.Value.GetType();

        /// <summary>
        /// A stored 1 reads as true. Every other stored integer reads as false, and so does a value
        /// that is not an integer.
        /// </summary>
        public bool Value
        {
            get
            {
                bool d = false;
                if (this.GetGlobalParameter().GetValue() is IntegerParameterValue k)
                {
                    d = k.Value == 1 ? true : false;
                }
                return d;
            }
            // Clears any formula before writing, then stores true as 1 and false as 0. Any
            // exception is swallowed.
            set
            {
                try
                {
                    this.GetGlobalParameter().SetFormula("");
                    this.GetGlobalParameter().SetValue(new IntegerParameterValue(value == true ? 1 : 0));
                }
                catch { }
            }
        }
    }
}
