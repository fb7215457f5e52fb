using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.CircuitName.Extensions;
using zalrator.CircuitName.Storages;
using System;

namespace zalrator.CircuitName.Models
{
    /// <summary>
    /// Row for a CircuitType value. The name comes from the enum member text, and the abbreviation
    /// is kept through CategoryStorageFactory keyed by the circuit type.
    /// </summary>
    public class CircuitTypeClassificationModel : NotifyPropertyBase, ILoadClassificationModel
    {
        private readonly Document document;
        private readonly CircuitType circuitType;

        public CircuitTypeClassificationModel(Document document, CircuitType electricalSystemType)
        {
            this.document = document;
            circuitType = electricalSystemType;
        }

        public string Name => GetName();
        /// <summary>
        /// Shows the Electrical Circuits category name, looked up again on every read.
        /// </summary>
        public string Type => Category.GetCategory(document, BuiltInCategory.OST_ElectricalCircuit).Name;
        private string GetName()
        {
            return circuitType.ToString().ToSentence();
        }

        public string Abbreviation
        {
            get => GetAbbreviation();
            set
            {
                // Unchanged values are neither written nor notified.
                if (string.Equals(Abbreviation, value, StringComparison.Ordinal)) return;
                SetAbbreviation(value);
                RefreshProperty(nameof(Abbreviation));
            }
        }
        private void SetAbbreviation(string value)
        {
            new CategoryStorageFactory().Set(document, circuitType, value);
        }
        private string GetAbbreviation()
        {
            return new CategoryStorageFactory().Get(document, circuitType);
        }

        private string toolTip;
        public string ToolTip
        {
            get => toolTip;
            set
            {
                if (string.Equals(toolTip, value, StringComparison.Ordinal)) return;
                toolTip = value;
                RefreshProperty(nameof(ToolTip));
            }
        }
    }
}
