/*
 * Wraps one Revit ElectricalSystem as a bindable row model. Each property reads straight from the
 * wrapped circuit, and each setter writes back to it and then reports old and new values through
 * the base class's OnPropertyChanged. Setters that change a value another property derives from
 * also report that property: Name after a panel or load name change, and WireSize after a wire
 * type change. Panels and WireTypes supply the choices a view can offer, while Background and
 * ToolTip are computed once in the constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.ElectricalUtils.Extensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Models.Model
{
    public class DataElectricalSystemModel : BaseTransactionModel
    {
        public DataElectricalSystemModel(ElectricalSystem electricalSystem)
        {
            SetDocument(electricalSystem.Document);
            // The field must be assigned before the next lines, since WireType and GetBackground
            // read through it. Assigning WireType here meets its own current value, so that setter
            // returns without writing.
            this.electricalSystem = electricalSystem;
            this.WireType = electricalSystem.WireType;
            this.ToolTip = electricalSystem.LoadName;
            // Background is a plain auto-property, so it keeps this colour even if the system type
            // changes later.
            this.Background = this.GetBackground();
        }

        #region Name

        /// <summary>
        /// Electrical System Name
        /// </summary>
        [DisplayName(nameof(Name))]
        [ReadOnly(true)]
        public string Name => electricalSystem.GetCircuitName();

        #endregion

        #region ElectricalSystem

        /// <summary>
        /// Apart from toolTip and Background, no circuit data is stored in this class; every other
        /// property reads this field on each access.
        /// </summary>
        private ElectricalSystem electricalSystem;

        /// <summary>
        /// Panel
        /// </summary>
        [DisplayName(nameof(Panel))]
        [Browsable(true)]
        public FamilyInstance Panel
        {
            get => electricalSystem.BaseEquipment;
            set
            {
                if (object.Equals(Panel, value))
                    return;
                var oldValue = Panel;
                // Name is snapshotted before the change and re-read after it, so its notification
                // carries both values.
                var oldval2 = Name;
                // A null value disconnects the circuit from its panel instead of selecting one.
                if (value != null)
                    electricalSystem.SelectPanel(value);
                else
                    electricalSystem.DisconnectPanel();
                OnPropertyChanged(nameof(Name), oldval2, Name);
                OnPropertyChanged(nameof(Panel), oldValue, Panel);
            }
        }

        /// <summary>
        /// Panel Name
        /// </summary>
        [DisplayName(nameof(PanelName))]
        [Browsable(false)]
        public string PanelName
        {
            get => electricalSystem.BaseEquipment?.Name;
            set
            {
                // The ordinal comparison is case-sensitive, so renaming LP-1 to lp-1 still writes
                // the parameter.
                if (string.Equals(PanelName, value, global::System.StringComparison.Ordinal))
                    return;
                var oldValue = PanelName;
                // Renames the panel element itself through its panel-name parameter, not anything
                // stored on the circuit.
                electricalSystem.BaseEquipment.SetParameter(BuiltInParameter.RBS_ELEC_PANEL_NAME, value);
                OnPropertyChanged(nameof(PanelName), oldValue, PanelName);
            }
        }

        /// <summary>
        /// Load Name
        /// </summary>
        [DisplayName(nameof(LoadName))]
        [Browsable(true)]
        public string LoadName
        {
            get => electricalSystem.LoadName;
            set
            {
                if (string.Equals(LoadName, value, global::System.StringComparison.Ordinal))
                    return;
                var oldValue = LoadName;
                var oldValue2 = Name;
                electricalSystem.LoadName = value;
                // Name is reported first, then LoadName, each with values taken before and after
                // the write.
                OnPropertyChanged(nameof(Name), oldValue2, Name);
                OnPropertyChanged(nameof(LoadName), oldValue, LoadName);
            }
        }

        /// <summary>
        /// System
        /// </summary>
        [DisplayName(nameof(System))]
        [ReadOnly(true)]
        public string System => GetSystem();

        /// <summary>
        /// WireType
        /// </summary>
        [DisplayName(nameof(WireType))]
        [Browsable(true)]
        public WireType WireType
        {
            get => electricalSystem.WireType;
            set
            {
                if (object.Equals(WireType, value))
                    return;
                var oldValue = WireType;
                // WireSize is read before and after the wire type change, so its notification
                // carries both values.
                var oldValue2 = WireSize;
                electricalSystem.WireType = value;
                OnPropertyChanged(nameof(WireSize), oldValue2, WireSize);
                OnPropertyChanged(nameof(WireType), oldValue, WireType);
            }
        }

        /// <summary>
        /// WireTypes
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public IList<WireType> WireTypes => electricalSystem.Document.Settings.ElectricalSetting.GetWireTypes();

        /// <summary>
        /// Wire size Max AWG
        /// </summary>
        [DisplayName(nameof(WireSize))]
        [Browsable(true)]
        public string WireSize => electricalSystem.GetWireSizeMax();

        /// <summary>
        /// Length
        /// </summary>
        [DisplayName(nameof(Length))]
        [Browsable(false)]
        public string Length => GetLength();

        /// <summary>
        /// Panels in the document
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public IList<FamilyInstance> Panels => GetPanels();

        /// <summary>
        /// Runs a new collector on each access of Panels and keeps electrical-equipment family
        /// instances whose family part type equals the numeric value 17, returning a fresh list
        /// each time.
        /// </summary>
        private List<FamilyInstance> GetPanels()
        {
            return new FilteredElementCollector(electricalSystem.Document)
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .Where(f => f.GetFamilyPartType() == (PartType)17)
                .ToList();
        }

        private string GetLength()
        {
            // The API length is multiplied by the document's length conversion factor, and if that
            // call throws, the unconverted value is formatted instead. The custom format .00
            // rounds to two decimals and drops a leading zero, so 3.456 gives 3.46 and 0.5 gives
            // .50.
            var length = electricalSystem.Length;
            var doc = electricalSystem.Document;
            try
            {
                length *= doc.UnitsConvertFactorLength();
            }
            catch { }
            return $"{length:.00}";
        }

        private string GetSystem()
        {
            // Prefers the display string of the circuit-type parameter; when the element has no
            // such parameter, the enum name of SystemType is returned.
            var system = electricalSystem.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_TYPE);
            if (system != null)
                return system.AsValueString();
            else
                return electricalSystem.SystemType.ToString();
        }

        #endregion ElectricalSystem

        #region ToolTip

        /// <summary>
        /// Holds the load name copied at construction; the LoadName setter does not update it.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public string ToolTip
        {
            get => toolTip;
            set
            {
                if (string.Equals(toolTip, value, global::System.StringComparison.Ordinal))
                    return;
                var oldValue = ToolTip;
                this.toolTip = value;
                OnPropertyChanged(nameof(ToolTip), oldValue, ToolTip);
            }
        }

        private string toolTip;

        #endregion ToolTip

        #region Background

        [ReadOnly(true)]
        [Browsable(false)]
        public string Background { get; set; }

        private string GetBackground()
        {
            // Each listed numeric system type maps to its own colour, for example 5 to pure green,
            // and any other type gets black, all at the default alpha of 64.
            switch (electricalSystem.SystemType)
            {
                case (ElectricalSystemType)5:
                    return GetColor(0, 255, 0);
                case (ElectricalSystemType)9:
                    return GetColor(0, 0, 255);
                case (ElectricalSystemType)10:
                    return GetColor(0, 128, 255);
                case (ElectricalSystemType)11:
                    return GetColor(255, 0, 0);
                case (ElectricalSystemType)12:
                    return GetColor(255, 0, 255);
                case (ElectricalSystemType)13:
                    return GetColor(0, 255, 255);
                case (ElectricalSystemType)14:
                    return GetColor(255, 255, 0);
                default:
                    return GetColor(0, 0, 0);
            }
        }

        /// <summary>
        /// Builds an #AARRGGBB hex string, zero-padding any single-digit component. For example,
        /// GetColor(0, 128, 255) gives #400080FF, with A = 64 written as 40.
        /// </summary>
        private string GetColor(byte R, byte G, byte B, byte A = 64)
        {
            return string.Format("#{0}{1}{2}{3}",
                $"{A:X}".Length == 1 ? string.Format("0{0}", $"{A:X}") : $"{A:X}",
                $"{R:X}".Length == 1 ? string.Format("0{0}", $"{R:X}") : $"{R:X}",
                $"{G:X}".Length == 1 ? string.Format("0{0}", $"{G:X}") : $"{G:X}",
                $"{B:X}".Length == 1 ? string.Format("0{0}", $"{B:X}") : $"{B:X}");
        }

        #endregion Background

        #region Override

        public override string ToString()
        {
            // When no panel is connected, PanelName is null and interpolates as empty, leaving a
            // leading space before the circuit name.
            return $"{PanelName} {Name}";
        }

        #endregion Override
    }
}
