/*
 * Wraps a Revit global parameter for editing as text. Reading returns its value string, and
 * writing clears any formula, then sets a string value and discards any exception.
 */
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.Mvvm;
using System;

namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    public class GlobalParameterExtensibleModelString : GlobalParameterModel
    {
        public GlobalParameterExtensibleModelString(Autodesk.Revit.DB.GlobalParameter globalParameter) : base(globalParameter)
        {
        }

        /// <summary>
        /// Calls GetType on Value, so it throws when AsValueString returns null.
        /// </summary>
        public Type ValueType => Value.GetType();

        public override string ToString()
        {
            return $"{Value}";
        }

        public string Value
        {
            get => GlobalParameter.AsValueString();
            set
            {
                try
                {
                    GlobalParameter.SetFormula(string.Empty);
                    GlobalParameter.SetValue<string>(value);
                }
                catch
                {
                }
            }
        }
    }
}
