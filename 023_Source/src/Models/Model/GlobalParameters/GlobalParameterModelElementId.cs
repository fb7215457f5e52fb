/*
 * Presents an element-id global parameter as a raw ElementId, together with a Values list of
 * choices.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    public class GlobalParameterModelElementId : GlobalParameterModel
    {
        private List<ElementId> m_uniques = null;

        /// <summary>
        /// Values always starts with InvalidElementId, followed by the current id. A parameter
        /// holding no element id therefore yields InvalidElementId twice.
        /// </summary>
        public GlobalParameterModelElementId(GlobalParameter globalParameter) : base(globalParameter)
        {
            Values = new List<ElementId>
            {
                ElementId.InvalidElementId
            };
            Values.Add(Value);
        }

        public Type ValueType => typeof(List<object>);

        public List<ElementId> Values { get => m_uniques; set => m_uniques = value; }

        /// <summary>
        /// Any stored value that is not an element id reads as InvalidElementId.
        /// </summary>
        public ElementId Value
        {
            get
            {
                ElementId id = ElementId.InvalidElementId;
                if (GetGlobalParameter().GetValue() is ElementIdParameterValue idValue)
                {
                    id = idValue.Value;
                }
                return id;
            }
            // Clearing the formula and writing the id are tried separately, and a failure in
            // either is swallowed.
            set
            {
                try
                {
                    GetGlobalParameter().SetFormula("");
                }
                catch { }
                try
                {
                    GetGlobalParameter().SetValue(new ElementIdParameterValue(value));
                }
                catch { }
            }
        }
    }
}
