/*
 * Presents an ElectricalSystemType as a classification row under the Electrical Circuits category.
 * Its name comes from the first electrical system of that type in the document and falls back to
 * the enum name. Its abbreviation is stored in the document through CategoryStorageFactory. Name,
 * Type and Abbreviation are all recomputed on each read.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.CircuitName.Extensions;
using zalrator.CircuitName.Services;
using zalrator.CircuitName.Storages;
using System;
using System.Linq;

namespace zalrator.CircuitName.Models
{
    public class SystemTypeClassificationModel : NotifyPropertyBase, ILoadClassificationModel
    {
        private readonly Document document;
        private readonly ElectricalSystemType electricalSystemType;

        public SystemTypeClassificationModel(Document document, ElectricalSystemType electricalSystemType)
        {
            this.document = document;
            this.electricalSystemType = electricalSystemType;
        }

        public string Name => GetName();
        /// <summary>
        /// The category is looked up on every read, so the label follows the document's category
        /// name.
        /// </summary>
        public string Type => Category.GetCategory(document, BuiltInCategory.OST_ElectricalCircuit).Name;
        private string GetName()
        {
            var electricalSystemService = new ElectricalSystemService();
            // Selects all electrical systems on each read of Name and takes the first one whose
            // SystemType matches.
            var electricalSystem = electricalSystemService.Select(document).FirstOrDefault(e => e.SystemType == electricalSystemType);
            if (electricalSystem is not null) return electricalSystemService.GetSystemName(electricalSystem);
            // Used when the document has no system of this type, so the row still gets a label.
            return electricalSystemType.ToString().ToSentence();
        }

        public string Abbreviation
        {
            get => GetAbbreviation();
            set
            {
                // Skips identical text, which avoids a document write and a redundant
                // notification.
                if (string.Equals(Abbreviation, value, StringComparison.Ordinal)) return;
                SetAbbreviation(value);
                RefreshProperty(nameof(Abbreviation));
            }
        }
        private void SetAbbreviation(string value)
        {
            // The stored value is keyed by the system type value, and a new factory is created on
            // every call.
            new CategoryStorageFactory().Set(document, electricalSystemType, value);
        }
        private string GetAbbreviation()
        {
            return new CategoryStorageFactory().Get(document, electricalSystemType);
        }

        private string toolTip;
        /// <summary>
        /// Held only in this object; none of the abbreviation code in this class sets it.
        /// </summary>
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
