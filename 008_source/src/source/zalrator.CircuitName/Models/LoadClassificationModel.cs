/*
 * Presents an ElectricalLoadClassification element as a classification row whose abbreviation
 * lives on the element itself. An empty abbreviation is stored as "." and shown as empty. A failed
 * write reports its exception message through ToolTip.
 */
using Autodesk.Revit.DB.Electrical;
using System;

namespace zalrator.CircuitName.Models
{
    public class LoadClassificationModel : NotifyPropertyBase, ILoadClassificationModel
    {
        private readonly ElectricalLoadClassification element;

        public LoadClassificationModel(ElectricalLoadClassification element)
        {
            this.element = element;
        }

        public string Name => element.Name;
        public string Abbreviation
        {
            get => GetAbbreviation();
            set
            {
                // Skips text equal to what is already shown, so no write or notification happens.
                if (string.Equals(Abbreviation, value, StringComparison.Ordinal)) return;
                SetAbbreviation(value);
                RefreshProperty(nameof(Abbreviation));
            }
        }
        private string GetAbbreviation()
        {
            var value = element.Abbreviation;
            // Undoes the placeholder written by SetAbbreviation, so a stored "." reads back as "".
            if (value == ".") value = "";
            return value;
        }

        public string Type => element.Category.Name;
        private void SetAbbreviation(string value)
        {
            // Null and whitespace-only input both become the placeholder; for example "  " trims
            // to "" and is stored as ".".
            if (value is null) value = "";

            value = value.Trim();

            if (value == "") value = ".";

            try
            {
                // If Revit rejects the value, the old abbreviation stays and the message goes to
                // ToolTip; the setter still raises PropertyChanged afterwards.
                element.Abbreviation = value;
            }
            catch (Exception ex)
            {
                ToolTip = ex.Message;
            }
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
