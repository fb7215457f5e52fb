/*
 * Wraps an electrical equipment FamilyInstance as an editable row. Name, prefix and separator read
 * and write the instance's built-in parameters directly; supply, level and part type are read-only
 * lookups; Naming holds the selected CircuitNamingModel. Every get reads Revit again, so nothing
 * is cached. Setters skip unchanged text and raise PropertyChanged after writing. A missing
 * parameter reads as an empty string and turns a write into a no-op.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.CircuitName.Models
{
    public class ElectricalEquipmentModel : NotifyPropertyBase, IElectricalEquipmentModel
    {
        private readonly FamilyInstance familyInstance;

        public ElectricalEquipmentModel(FamilyInstance familyInstance)
        {
            this.familyInstance = familyInstance;
            // Takes the first entry of the document's naming list that Equal reports as matching
            // the panel's current setting, or null if none matches.
            this.naming = Namings.FirstOrDefault(e => e.Equal(familyInstance.MEPModel));
        }

        public ElementId Id => familyInstance.Id;
        public string Name
        {
            get => GetPanelName();
            set
            {
                // Compares with the current parameter value, so an unchanged edit neither writes
                // to the element nor raises a notification.
                if (string.Equals(Name, value, StringComparison.Ordinal)) return;
                SetPanelName(value);
                RefreshProperty(nameof(Name));
            }
        }

        public string Supply => GetSupply();

        public string Level => GetLevel();

        public string Type => GetPartType();

        public string Prefix
        {
            get => GetPrefix();
            set
            {
                if (string.Equals(Prefix, value, StringComparison.Ordinal)) return;
                SetPrefix(value);
                RefreshProperty(nameof(Prefix));
            }
        }
        public string Separator
        {
            get => GetSeparator();
            set
            {
                if (string.Equals(Separator, value, StringComparison.Ordinal)) return;
                SetSeparator(value);
                RefreshProperty(nameof(Separator));
            }
        }

        private CircuitNamingModel naming;
        public CircuitNamingModel Naming
        {
            get => naming;
            set
            {
                // Reference comparison. Because Namings builds new objects on every read, an entry
                // from a fresh list differs from the stored one even when it is the same choice.
                if (Equals(naming, value)) return;
                // Null is ignored, so a binding that clears the selection leaves both the panel
                // and the stored naming unchanged.
                if (value is null) return;
                // The panel is changed before the field is set, so if Update throws, the stored
                // naming keeps its old value.
                value.Update(familyInstance.MEPModel);
                naming = value;
                RefreshProperty(nameof(Naming));
            }
        }
        /// <summary>
        /// Recomputed on each read: every access runs a document collector and builds new model
        /// objects.
        /// </summary>
        public List<CircuitNamingModel> Namings => CircuitNamingModel.GetAll(familyInstance.Document);
        #region GetParameter
        private string GetPartType()
        {
            // Part type is a family parameter reached through the symbol; when the parameter is
            // null, an empty string is returned.
            var parameter = familyInstance?.Symbol?.Family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
            // AsValueString returns the parameter's display text rather than its raw stored value.
            if (parameter is not null) return parameter.AsValueString();
            return "";
        }
        private string GetSupply()
        {
            var parameter = familyInstance.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_SUPPLY_FROM_PARAM);
            if (parameter is not null) return parameter.AsString();
            return "";
        }
        private void SetPrefix(string value)
        {
            var parameter = familyInstance.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_PREFIX);
            // Writes happen only when the instance has the prefix parameter; otherwise the value
            // is silently dropped.
            if (parameter is not null) parameter.Set(value);
        }
        private string GetPrefix()
        {
            var parameter = familyInstance.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_PREFIX);
            if (parameter is not null) return parameter.AsString();
            return "";
        }

        private void SetSeparator(string value)
        {
            var parameter = familyInstance.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_PREFIX_SEPARATOR);
            if (parameter is not null) parameter.Set(value);
        }
        private string GetSeparator()
        {
            var parameter = familyInstance.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_PREFIX_SEPARATOR);
            if (parameter is not null) return parameter.AsString();
            return "";
        }
        private string GetLevel()
        {
            // The schedule-only level parameter, when the instance has one, overrides the family
            // level. With neither parameter the result is empty.
            var level = "";
            var parameter = familyInstance.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM);
            if (parameter is not null) level = parameter.AsValueString();
            var parameterLevel = familyInstance.get_Parameter(BuiltInParameter.INSTANCE_SCHEDULE_ONLY_LEVEL_PARAM);
            if (parameterLevel is not null) level = parameterLevel.AsValueString();
            return level;
        }
        private string GetPanelName()
        {
            // The panel name is read as the raw string stored in the parameter.
            var parameter = familyInstance.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME);
            if (parameter is not null) return parameter.AsString();
            return "";
        }
        private void SetPanelName(string value)
        {
            var parameter = familyInstance.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NAME);
            if (parameter is not null) parameter.Set(value);
        }
        #endregion
    }
}
