/*
 * Presents a string global parameter as a string plus a Values list. The constructor seeds that
 * list with the current value only.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    public class GlobalParameterModelStringList : GlobalParameterModel
    {
        private List<string> m_uniques = null;

        public GlobalParameterModelStringList(GlobalParameter globalParameter) : base(globalParameter)
        {
            Values = new List<string>
            {
                Value
            };
        }

        /// <summary>
        /// Reports the list type, whereas the Integer, String and Bool models report the value's
        /// own type.
        /// </summary>
        public Type ValueType => Values.GetType();

        public List<string> Values { get => m_uniques; set => m_uniques = value; }

        public string Value
        {
            get
            {
                string str = "";
                if (GetGlobalParameter().GetValue() is StringParameterValue idValue)
                {
                    str = idValue.Value;
                }
                return str;
            }
            // Stores the string untrimmed, unlike GlobalParameterModelString. The formula is
            // cleared first, and any exception from either call is swallowed.
            set
            {
                try
                {
                    GetGlobalParameter().SetFormula("");
                    GetGlobalParameter().SetValue(new StringParameterValue(value));
                }
                catch { }
            }
        }
    }
}
