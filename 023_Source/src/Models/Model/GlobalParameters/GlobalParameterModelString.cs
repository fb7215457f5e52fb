/*
 * Presents a string global parameter as a string. A stored value that is not a
 * StringParameterValue reads as an empty string.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    public class GlobalParameterModelString : GlobalParameterModel
    {
        public GlobalParameterModelString(GlobalParameter globalParameter) : base(globalParameter)
        {
        }

        public Type ValueType => this.Value.GetType();

        public override string ToString() => string.Format("{0}", Value);

        public string Value
        {
            get
            {
                string d = "";
                if (GetGlobalParameter().GetValue() is StringParameterValue k)
                {
                    d = k.Value;
                }
                return d;
            }
            // Writes trim leading and trailing whitespace, so "  A1 " is stored as "A1". A null
            // value fails on Trim after the formula has already been cleared, and that error is
            // dropped.
            set
            {
                try
                {
                    GetGlobalParameter().SetFormula("");
                    GetGlobalParameter().SetValue(new StringParameterValue(value.Trim()));
                }
                catch { }
            }
        }
    }
}
