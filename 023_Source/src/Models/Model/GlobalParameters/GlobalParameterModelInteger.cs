/*
 * Presents an integer global parameter as an int. A stored value that is not an
 * IntegerParameterValue reads as 0.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    public class GlobalParameterModelInteger : GlobalParameterModel
    {
        public GlobalParameterModelInteger(GlobalParameter globalParameter) : base(globalParameter)
        {
        }

        public Type ValueType => this.Value.GetType();

        public override string ToString() => string.Format("{0}", Value);

        public int Value
        {
            get
            {
                int d = 0;
                if (GetGlobalParameter().GetValue() is IntegerParameterValue k)
                {
                    d = k.Value;
                }
                return d;
            }
            // Both calls share one try, so if clearing the formula throws, the value is not
            // written. No error reaches the caller.
            set
            {
                try
                {
                    GetGlobalParameter().SetFormula("");
                    GetGlobalParameter().SetValue(new IntegerParameterValue(value));
                }
                catch { }
            }
        }
    }
}
