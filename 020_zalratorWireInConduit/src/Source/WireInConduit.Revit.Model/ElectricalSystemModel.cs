/*
 * Wraps one Revit electrical circuit as a bindable row model. Its properties read and write the
 * circuit's built-in values and a set of extra parameters held in ParameterFactory objects. Every
 * setter follows the same pattern: it snapshots the old value of each property that depends on the
 * change, writes, and then raises OnPropertyChanged with the old and new value of each. Derived
 * values such as Ib, Iz and Background are recomputed on every read from FCA, FCT, the protection
 * current and the wire ampacity that WireAmpacityService reports. Choosing a wire size is turned
 * into a new circuit Rating through that same service.
 */
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Core.Circuit.Extensions;
using zalrator.WireInConduit.Revit.Extensions;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using wasGuid = Autodesk.Revit.DB.BuiltInParameter;

namespace zalrator.WireInConduit.Revit.Models.Model
{
    /// <summary>
    /// Holds no cached electrical values apart from the tooltip, so every getter reflects the
    /// current state of the circuit and its parameters.
    /// </summary>
    public class ElectricalSystemModel : BaseTransactionModel
    {
        /// <summary>
        /// The circuit that all getters and setters read from and write to. It is assigned only in
        /// the constructor.
        /// </summary>
        private Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem;
        /// <summary>
        /// Created per model. It supplies the ampacity and the hot-conductor sizes used by
        /// CurrentWire, Wire and Wires.
        /// </summary>
        private readonly WireAmpacityService wireAmpacityService;
        /// <summary>
        /// Each factory is bound to the circuit. Most are keyed by a Guid from Parameters; FCA, FCT
        /// and VD are keyed by parameter name instead.
        /// </summary>
        private readonly ParameterFactory<double> parameterDIcurrent;
        private readonly ParameterFactory<string> parameterDItype;
        private readonly ParameterFactory<double> parameterDIshort;
        private readonly ParameterFactory<int> parameterDRgroup;
        private readonly ParameterFactory<double> parameterDRcurrent;
        private readonly ParameterFactory<string> parameterDRtype;
        private readonly ParameterFactory<double> parameterDRprotection;
        private readonly ParameterFactory<int> parameterDRpoles;
        private readonly ParameterFactory<double> parameterDRDIcurrent;
        private readonly ParameterFactory<string> parameterDRDItype;
        private readonly ParameterFactory<double> parameterDRDIshort;
        private readonly ParameterFactory<double> parameterDPScurrent;
        private readonly ParameterFactory<string> parameterDPSvoltage;
        private readonly ParameterFactory<string> parameterDPStype;
        private readonly ParameterFactory<double> parameterFCA;
        private readonly ParameterFactory<double> parameterFCT;
        private readonly ParameterFactory<double> parameterVD;

        /// <summary>
        /// Backing field for ToolTip. It is set from LoadName in the constructor, and the LoadName
        /// setter does not refresh it afterwards.
        /// </summary>
        private string toolTip;

        /// <summary>
        /// Binds the document first, then creates the parameter factories, then takes the circuit
        /// reference, so every factory is given the circuit directly rather than through the field.
        /// </summary>
        public ElectricalSystemModel(Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem)
        {
            this.wireAmpacityService = new WireAmpacityService();
            SetDocument(electricalSystem.Document);
            this.parameterFCA = new ParameterFactory<double>(electricalSystem, "FCA");
            this.parameterFCT = new ParameterFactory<double>(electricalSystem, "FCT");
            // VD uses the ParameterDoubleFactory subtype, stored in a ParameterFactory<double>
            // field like the others.
            this.parameterVD = new ParameterDoubleFactory(electricalSystem, "VD");
            this.parameterDIcurrent = new ParameterFactory<double>(electricalSystem, Parameters.DI_Current.Guid);
            this.parameterDItype = new ParameterFactory<string>(electricalSystem, Parameters.DI_Type.Guid);
            this.parameterDIshort = new ParameterFactory<double>(electricalSystem, Parameters.DI_Short_Circuit.Guid);
            this.parameterDRgroup = new ParameterFactory<int>(electricalSystem, Parameters.DR_Group.Guid);
            this.parameterDRcurrent = new ParameterFactory<double>(electricalSystem, Parameters.DR_Current.Guid);
            this.parameterDRtype = new ParameterFactory<string>(electricalSystem, Parameters.DR_Type.Guid);
            this.parameterDRprotection = new ParameterFactory<double>(electricalSystem, Parameters.DR_Protection.Guid);
            this.parameterDRpoles = new ParameterFactory<int>(electricalSystem, Parameters.DR_Poles.Guid);
            this.parameterDRDIcurrent = new ParameterFactory<double>(electricalSystem, Parameters.DR_DI_Current.Guid);
            this.parameterDRDItype = new ParameterFactory<string>(electricalSystem, Parameters.DR_DI_Type.Guid);
            this.parameterDRDIshort = new ParameterFactory<double>(electricalSystem, Parameters.DR_DI_Short_Circuit.Guid);
            this.parameterDPScurrent = new ParameterFactory<double>(electricalSystem, Parameters.DPS_Current.Guid);
            this.parameterDPSvoltage = new ParameterFactory<string>(electricalSystem, Parameters.DPS_Voltage.Guid);
            this.parameterDPStype = new ParameterFactory<string>(electricalSystem, Parameters.DPS_Type.Guid);

            this.electricalSystem = electricalSystem;
            this.WireType = electricalSystem.WireType;
            // Goes through the ToolTip setter, so a change notification is raised when the load
            // name differs from the empty backing field.
            this.ToolTip = electricalSystem.LoadName;
        }

        [DisplayName("Name")]
        [ReadOnly(true)]
        public string Name => this.electricalSystem.Name;

        /// <summary>
        /// Hidden from the property grid. It shows the circuit number when that parameter exists,
        /// otherwise the system type name.
        /// </summary>
        [DisplayName("System")]
        [ReadOnly(true)]
        [Browsable(false)]
        public string System => GetSystem();

        /// <summary>
        /// Writing this property reassigns the circuit to another panel, or detaches it when the
        /// value is null.
        /// </summary>
        [DisplayName("Panel")]
        [Browsable(true)]
        public Autodesk.Revit.DB.FamilyInstance Panel
        {
            get => this.electricalSystem.BaseEquipment;
            set
            {
                // Equals compares the current base equipment with the new value, so assigning the
                // same panel writes nothing and raises nothing.
                if (Equals(Panel, value)) return;
                // Background, Name and Phases are captured before the change because they can read
                // differently once the panel changes, and each notification needs both its before
                // and after values.
                var oldPanel = Panel;
                var oldPhases = Phases;
                var oldName = Name;
                var oldBackground = Background;
                // Any exception from SelectPanel or DisconnectPanel is swallowed. The
                // notifications below are still raised, but their old and new values are then
                // equal.
                try
                {
                    if (value != null)
                        this.electricalSystem.SelectPanel(value);
                    else
                        this.electricalSystem.DisconnectPanel();
                }
                catch { }
                // Raised after the write, with Panel last, so listeners that react to Panel see
                // the dependent values already announced.
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(Name), oldName, Name);
                OnPropertyChanged(nameof(Phases), oldPhases, Phases);
                OnPropertyChanged(nameof(Panel), oldPanel, Panel);
            }
        }

        /// <summary>
        /// Each read runs a new document query through GetElectricalPanels. GetBackgroundByPanel
        /// reads it too, so every Background evaluation repeats that query.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public IList<Autodesk.Revit.DB.FamilyInstance> Panels
            => GetElectricalPanels();

        [DisplayName("PanelName")]
        [Browsable(false)]
        public string PanelName
        {
            // Null when the circuit has no base equipment.
            get => this.electricalSystem.BaseEquipment?.Name;
            set
            {
                if (string.Equals(PanelName, value, StringComparison.Ordinal)) return;
                var oldPanelName = PanelName;
                // The name is written to the panel element's RBS_ELEC_PANEL_NAME parameter, not to
                // the circuit, so it renames the panel for every circuit fed from it.
                UtilParameter.SetParameter(this.electricalSystem.BaseEquipment, wasGuid.RBS_ELEC_PANEL_NAME, value);
                OnPropertyChanged(nameof(PanelName), oldPanelName, PanelName);
            }
        }

        [DisplayName("LoadName")]
        [Browsable(true)]
        public string LoadName
        {
            get => this.electricalSystem.LoadName;
            set
            {
                // Ordinal comparison, so a change in letter case alone counts as a change and is
                // written.
                if (string.Equals(LoadName, value, StringComparison.Ordinal)) return;
                var oldLoadName = LoadName;
                // Phases and Name are snapshotted with LoadName and re-raised after the write
                // alongside it.
                var oldPhases = Phases;
                var oldName = Name;
                this.electricalSystem.LoadName = value;
                OnPropertyChanged(nameof(Name), oldName, Name);
                OnPropertyChanged(nameof(Phases), oldPhases, Phases);
                OnPropertyChanged(nameof(LoadName), oldLoadName, LoadName);
            }
        }

        [DisplayName("WireType")]
        [Browsable(true)]
        public Autodesk.Revit.DB.Electrical.WireType WireType
        {
            get => this.electricalSystem.WireType;
            set
            {
                // A new wire type can change the reported size, the ampacity and therefore Iz and
                // the colour, so all of these are captured before the write.
                if (Equals(WireType, value)) return;
                var oldWireType = WireType;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                var oldWire = Wire;
                var oldWireSize = WireSize;
                this.electricalSystem.WireType = value;
                OnPropertyChanged(nameof(WireSize), oldWireSize, WireSize);
                OnPropertyChanged(nameof(Wire), oldWire, Wire);
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, CurrentWire);
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(WireType), oldWireType, WireType);
            }
        }

        /// <summary>
        /// Ip is the circuit's apparent current rounded to two decimals, for example 12.3456
        /// becomes 12.35.
        /// </summary>
        [DisplayName("Current (Ip)")]
        [Browsable(true)]
        public double Current
            => Math.Round(this.electricalSystem.ApparentCurrent, 2);

        /// <summary>
        /// Correction factor kept in the FCA parameter. It enters both Ib (as a divisor) and Iz (as
        /// a multiplier), which is why those values and Background are re-raised when it changes.
        /// </summary>
        [DisplayName("FCA")]
        [Browsable(true)]
        [MaxLength(32)]
        public double FCA
        {
            get => this.parameterFCA.Value;
            set
            {
                // Exact double equality, so only a bit-identical value skips the write.
                if (FCA == value) return;
                var oldFCA = FCA;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                var oldCurrentCalc = CurrentCalc;
                this.parameterFCA.Value = value;
                OnPropertyChanged(nameof(CurrentCalc), oldCurrentCalc, CurrentCalc);
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, CurrentWire);
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(FCA), oldFCA, FCA);
            }
        }

        /// <summary>
        /// Second correction factor. It is handled exactly like FCA and combined with it as the
        /// product FCT * FCA.
        /// </summary>
        [DisplayName("FCT")]
        [Browsable(true)]
        [MaxLength(32)]
        public double FCT
        {
            get => this.parameterFCT.Value;
            set
            {
                if (FCT == value) return;
                var oldFCT = FCT;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                var oldCurrentCalc = CurrentCalc;
                this.parameterFCT.Value = value;
                OnPropertyChanged(nameof(CurrentCalc), oldCurrentCalc, CurrentCalc);
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, CurrentWire);
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(FCT), oldFCT, FCT);
            }
        }

        [DisplayName("Ib")]
        [Browsable(false)]
        public double CurrentCalc
            => GetCurrentCalc();

        /// <summary>
        /// Ib = apparent current / (FCT * FCA), rounded to two decimals. For example, 20 A with FCT
        /// 0.8 and FCA 1.0 gives 25. If either factor is 0, the double division yields Infinity, or
        /// NaN when the current is also 0.
        /// </summary>
        private double GetCurrentCalc()
        {
            return Math.Round(this.electricalSystem.ApparentCurrent / (FCT * FCA), 2);
        }

        /// <summary>
        /// Hidden circuit rating. It is written directly here and also indirectly when a wire is
        /// chosen through the Wire property.
        /// </summary>
        [DisplayName("Rating")]
        [Browsable(false)]
        public double Rating
        {
            get => this.electricalSystem.Rating;
            set
            {
                if (Rating == value) return;
                var oldRating = Rating;
                var oldWire = Wire;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                var oldCurrentCalc = CurrentCalc;
                var oldWireSize = WireSize;
                // After this write the setter re-raises WireSize, Ib, Iz, Background and Wire as
                // well as Rating itself.
                this.electricalSystem.Rating = value;
                OnPropertyChanged(nameof(WireSize), oldWireSize, WireSize);
                OnPropertyChanged(nameof(CurrentCalc), oldCurrentCalc, CurrentCalc);
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, CurrentWire);
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(Wire), oldWire, Wire);
                OnPropertyChanged(nameof(Rating), oldRating, Rating);
            }
        }

        /// <summary>
        /// Protection current In. GetBackground compares it with both Iz and Ip, so this setter
        /// re-raises every value that feeds those comparisons along with the colour.
        /// </summary>
        [DisplayName("Protection (In)")]
        [Browsable(true)]
        public double DIcurrent
        {
            get => this.parameterDIcurrent.Value;
            set
            {
                if (DIcurrent == value) return;
                var oldDIcurrent = DIcurrent;
                var oldCurrentCalc = CurrentCalc;
                var oldWire = Wire;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                var oldRating = Rating;
                var oldWireSize = WireSize;
                this.parameterDIcurrent.Value = value;
                OnPropertyChanged(nameof(WireSize), oldWireSize, WireSize);
                OnPropertyChanged(nameof(Rating), oldRating, Rating);
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, CurrentWire);
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(Wire), oldWire, Wire);
                OnPropertyChanged(nameof(CurrentCalc), oldCurrentCalc, CurrentCalc);
                OnPropertyChanged(nameof(DIcurrent), oldDIcurrent, DIcurrent);
            }
        }

        [DisplayName("Curve")]
        [MaxLength(40)]
        [Browsable(true)]
        public string DItype
        {
            get => this.parameterDItype.Value;
            set
            {
                if (string.Equals(DItype, value, StringComparison.Ordinal)) return;
                var oldValue = DItype;
                this.parameterDItype.Value = value;
                OnPropertyChanged(nameof(DItype), oldValue, DItype);
            }
        }

        /// <summary>
        /// Stored value divided by 1000 for display. A stored 6000 shows as 6, and entering 10
        /// stores 10000.
        /// </summary>
        [DisplayName("Short")]
        [MaxLength(40)]
        [Browsable(true)]
        public double DIshort
        {
            get => this.parameterDIshort.Value / 1000d;
            set
            {
                // The comparison is made in display units, before scaling back up.
                if (DIshort == value) return;
                var oldValue = DIshort;
                this.parameterDIshort.Value = value * 1000d;
                OnPropertyChanged(nameof(DIshort), oldValue, DIshort);
            }
        }

        [global::System.ComponentModel.DataAnnotations.Display(Name = "DR Group", GroupName = "DR")]
        [Browsable(true)]
        public int DRgroup
        {
            get => this.parameterDRgroup.Value;
            set
            {
                if (DRgroup == value) return;
                var oldValue = DRgroup;
                this.parameterDRgroup.Value = value;
                OnPropertyChanged(nameof(DRgroup), oldValue, DRgroup);
            }
        }

        [global::System.ComponentModel.DataAnnotations.Display(Name = "DR Current", GroupName = "DR")]
        [Browsable(true)]
        public double DRcurrent
        {
            get => this.parameterDRcurrent.Value;
            set
            {
                if (DRcurrent == value) return;
                var oldValue = DRcurrent;
                this.parameterDRcurrent.Value = value;
                OnPropertyChanged(nameof(DRcurrent), oldValue, DRcurrent);
            }
        }

        [global::System.ComponentModel.DataAnnotations.Display(Name = "DR Type", GroupName = "DR")]
        [Browsable(true)]
        public string DRtype
        {
            get => this.parameterDRtype.Value;
            set
            {
                if (string.Equals(DRtype, value, StringComparison.Ordinal)) return;
                var oldValue = DRtype;
                this.parameterDRtype.Value = value;
                OnPropertyChanged(nameof(DRtype), oldValue, DRtype);
            }
        }

        /// <summary>
        /// Scaled the opposite way from the Short values. A stored 0.03 shows as 30, and entering
        /// 30 stores 0.03.
        /// </summary>
        [global::System.ComponentModel.DataAnnotations.Display(Name = "DR Protection", GroupName = "DR")]
        [Browsable(true)]
        public double DRprotection
        {
            get => this.parameterDRprotection.Value * 1000d;
            set
            {
                if (DRprotection == value) return;
                var oldValue = DRprotection;
                this.parameterDRprotection.Value = value / 1000d;
                OnPropertyChanged(nameof(DRprotection), oldValue, DRprotection);
            }
        }

        /// <summary>
        /// ReadOnly only affects property-grid editing. The setter below still writes the parameter
        /// when called from code.
        /// </summary>
        [global::System.ComponentModel.DataAnnotations.Display(Name = "DR Poles", GroupName = "DR")]
        [Browsable(true)]
        [ReadOnly(true)]
        public int DRpoles
        {
            get => this.parameterDRpoles.Value;
            set
            {
                if (DRpoles == value) return;
                var oldValue = DRpoles;
                this.parameterDRpoles.Value = value;
                OnPropertyChanged(nameof(DRpoles), oldValue, DRpoles);
            }
        }

        [global::System.ComponentModel.DataAnnotations.Display(Name = "DR DI Current", GroupName = "DRDI")]
        [Browsable(true)]
        public double DRDIcurrent
        {
            get => this.parameterDRDIcurrent.Value;
            set
            {
                if (DRDIcurrent == value) return;
                var oldValue = DRDIcurrent;
                this.parameterDRDIcurrent.Value = value;
                OnPropertyChanged(nameof(DRDIcurrent), oldValue, DRDIcurrent);
            }
        }

        [global::System.ComponentModel.DataAnnotations.Display(Name = "DR DI Type", GroupName = "DRDI")]
        [Browsable(true)]
        public string DRDItype
        {
            get => this.parameterDRDItype.Value;
            set
            {
                if (string.Equals(DRDItype, value, StringComparison.Ordinal)) return;
                var oldValue = DRDItype;
                this.parameterDRDItype.Value = value;
                OnPropertyChanged(nameof(DRDItype), oldValue, DRDItype);
            }
        }

        /// <summary>
        /// Same ×1000 storage scaling as DIshort. A stored 4500 shows as 4.5.
        /// </summary>
        [global::System.ComponentModel.DataAnnotations.Display(Name = "DR DI Short", GroupName = "DRDI")]
        [Browsable(true)]
        public double DRDIshort
        {
            get => this.parameterDRDIshort.Value / 1000d;
            set
            {
                if (DRDIshort == value) return;
                var oldValue = DRDIshort;
                this.parameterDRDIshort.Value = value * 1000d;
                OnPropertyChanged(nameof(DRDIshort), oldValue, DRDIshort);
            }
        }

        /// <summary>
        /// Also stored ×1000. Entering 0.5 stores 500.
        /// </summary>
        [global::System.ComponentModel.DataAnnotations.Display(Name = "DPS Current", GroupName = "DPS")]
        [Browsable(true)]
        public double DPScurrent
        {
            get => this.parameterDPScurrent.Value / 1000d;
            set
            {
                if (DPScurrent == value) return;
                var oldValue = DPScurrent;
                this.parameterDPScurrent.Value = value * 1000d;
                OnPropertyChanged(nameof(DPScurrent), oldValue, DPScurrent);
            }
        }

        [global::System.ComponentModel.DataAnnotations.Display(Name = "DPS Voltage", GroupName = "DPS")]
        [Browsable(true)]
        public string DPSvoltage
        {
            get => this.parameterDPSvoltage.Value;
            set
            {
                if (string.Equals(DPSvoltage, value, StringComparison.Ordinal)) return;
                var oldValue = DPSvoltage;
                this.parameterDPSvoltage.Value = value;
                OnPropertyChanged(nameof(DPSvoltage), oldValue, DPSvoltage);
            }
        }

        [global::System.ComponentModel.DataAnnotations.Display(Name = "DPS Type", GroupName = "DPS")]
        [Browsable(true)]
        public string DPStype
        {
            get => this.parameterDPStype.Value;
            set
            {
                if (string.Equals(DPStype, value, StringComparison.Ordinal)) return;
                var oldValue = DPStype;
                this.parameterDPStype.Value = value;
                OnPropertyChanged(nameof(DPStype), oldValue, DPStype);
            }
        }

        [DisplayName("Iz")]
        [Browsable(true)]
        public double CurrentWire
            => GetCurrentWire();

        /// <summary>
        /// Iz = ampacity reported for the circuit × FCT × FCA, rounded to two decimals. For
        /// example, 32 × 0.87 × 0.8 = 22.272, which gives 22.27.
        /// </summary>
        private double GetCurrentWire()
        {
            return Math.Round(this.wireAmpacityService.GetWireAmpacity(this.electricalSystem) * (FCT * FCA), 2);
        }

        /// <summary>
        /// Formats with at most two decimals and no trailing zeros: 2.5 gives "2.5", 3.456 gives
        /// "3.46" and 4 gives "4".
        /// </summary>
        [DisplayName("VD")]
        [global::System.ComponentModel.DataAnnotations.Display(Name = "Δ", GroupName = "VD")]
        [Browsable(true)]
        private string VD
            => this.parameterVD.Value.ToString("0.##");

        /// <summary>
        /// The getter builds a new WireModel on every read, named after the hot-conductor size the
        /// service reports for the circuit.
        /// </summary>
        [DisplayName("Wire")]
        [Browsable(true)]
        public WireModel Wire
        {
            get => GetWire2SizeHot();
            set
            {
                if (Equals(Wire, value)) return;
                var oldWire = Wire;
                var oldRating = Rating;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                // This assigns Rating through its property, so the Rating setter raises its own
                // notifications first. The ones below then follow with the values captured before
                // the change.
                SetWire2SizeHot(value);
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, CurrentWire);
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(Rating), oldRating, Rating);
                OnPropertyChanged(nameof(Wire), oldWire, Wire);
            }
        }

        [Browsable(false)]
        public IList<WireModel> Wires
            => GetWire2SizeHots();

        private WireModel GetWire2SizeHot()
        {
            var size = this.wireAmpacityService.GetWireSizeHot(this.electricalSystem);
            return new WireModel() { Name = size };
        }

        /// <summary>
        /// Selecting a size is stored only as the ampacity of that size written to the circuit
        /// Rating. A null wireModel throws when Name is read.
        /// </summary>
        private void SetWire2SizeHot(WireModel wireModel)
        {
            var size = wireModel.Name;
            this.Rating = this.wireAmpacityService.GetWireAmpacity(this.electricalSystem, size);
        }

        /// <summary>
        /// Wraps each size name the service offers for this circuit in its own WireModel, keeping
        /// the service's order.
        /// </summary>
        private IList<WireModel> GetWire2SizeHots()
        {
            return this.wireAmpacityService.GetWireSizeHots(this.electricalSystem)
                .Select(size => new WireModel() { Name = size })
                .ToList();
        }

        /// <summary>
        /// Private and hidden. It is read only so that the setters can capture and announce the
        /// circuit's wire size string.
        /// </summary>
        [DisplayName("WireSize")]
        [Browsable(false)]
        private string WireSize
            => this.electricalSystem.WireSizeString;

        /// <summary>
        /// Phase text comes from the PhaseLabel extension on the circuit.
        /// </summary>
        [DisplayName("ABC")]
        [Browsable(true)]
        [MaxLength(32)]
        public string Phases
        => this.electricalSystem.PhaseLabel();

        [DisplayName("Length")]
        [Browsable(false)]
        private string Length
            => GetLength();

        /// <summary>
        /// All wire types defined in the document's electrical settings, read fresh on each access.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public IList<Autodesk.Revit.DB.Electrical.WireType> WireTypes =>
            this.electricalSystem.Document.Settings.ElectricalSetting.GetWireTypes();

        [ReadOnly(true)]
        [Browsable(false)]
        public string ToolTip
        {
            get => this.toolTip;
            set
            {
                if (string.Equals(this.toolTip, value, StringComparison.Ordinal)) return;
                var oldToolTip = ToolTip;
                this.toolTip = value;
                OnPropertyChanged(nameof(ToolTip), oldToolTip, ToolTip);
            }
        }

        /// <summary>
        /// An ARGB hex string, recomputed from Iz, In, Ip and the panel list on every read.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public string Background
            => GetBackground();

        /// <summary>
        /// Checks are ordered by priority. If Iz &lt; In the result is "#40FF0000"; otherwise, if
        /// In &lt; Ip, it is "#40C80000"; otherwise the colour comes from the panel. For example,
        /// Iz 22.27 with In 25 hits the first rule, and Iz 32, In 25, Ip 26 hits the second.
        /// </summary>
        private string GetBackground()
        {
            if (CurrentWire < DIcurrent)
                return GetColor(255, 0, 0, 0x40);
            if (DIcurrent < Current)
                return GetColor(200, 0, 0, 0x40);
            return GetBackgroundByPanel();
        }

        /// <summary>
        /// Returns electrical-equipment family instances whose part type is panelboard,
        /// transformer, switchboard or equipment switch and whose panel name is set. Elements
        /// without a panel name parameter, or with an empty name, are left out.
        /// </summary>
        private List<Autodesk.Revit.DB.FamilyInstance> GetElectricalPanels()
        {
            var partTypes = new List<Autodesk.Revit.DB.PartType>()
                {
                    Autodesk.Revit.DB.PartType.PanelBoard,
                    Autodesk.Revit.DB.PartType.Transformer,
                    Autodesk.Revit.DB.PartType.SwitchBoard,
                    Autodesk.Revit.DB.PartType.EquipmentSwitch,
                };

            var panelIDs = new Autodesk.Revit.DB.FilteredElementCollector(this.electricalSystem.Document)
                .OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalEquipment)
                .OfClass(typeof(Autodesk.Revit.DB.FamilyInstance))
                .Cast<Autodesk.Revit.DB.FamilyInstance>()
                .Where(f => partTypes.Contains(f.GetFamilyPartType()))
                .Where(f =>
                {
                    var parameterPanelName = f.get_Parameter(wasGuid.RBS_ELEC_PANEL_NAME);
                    if (parameterPanelName == null) return false;
                    var panelName = parameterPanelName.AsString();
                    return !string.IsNullOrEmpty(panelName);
                })
                .ToList();
            return panelIDs;
        }

        /// <summary>
        /// Converts the circuit length with the document's length factor. If that conversion
        /// throws, the unconverted internal value is formatted instead.
        /// </summary>
        private string GetLength()
        {
            var length = this.electricalSystem.Length;
            var document = this.electricalSystem.Document;
            try
            {
                length *= document.UnitsConvertFactorLength();
            }
            catch { }
            // The custom format "{0:.00}" always shows two decimals but no leading zero below 1,
            // so 3 gives "3.00" and 0.5 gives ".50".
            return string.Format("{0:.00}", length);
        }

        private string GetSystem()
        {
            // Prefers the display string of the circuit number parameter and falls back to the
            // SystemType enum name only when that parameter is absent.
            var parameterSYSname = this.electricalSystem.get_Parameter(wasGuid.RBS_ELEC_CIRCUIT_NUMBER);
            if (parameterSYSname is not null)
                return parameterSYSname.AsValueString();

            return this.electricalSystem.SystemType.ToString();
        }

        /// <summary>
        /// Spreads hues evenly over the panel list. With 4 panels the step is 90°, so the circuit
        /// on the panel at index 2 gets hue 180. When no listed panel matches, it returns white
        /// "#40FFFFFF". With an empty list the step is Infinity, but the loop does not run.
        /// </summary>
        private string GetBackgroundByPanel()
        {
            var panels = Panels;
            var angle = 360d / panels.Count;
            for(int i = 0; i < panels.Count; i++)
            {
                // Matches by element id against the circuit's current base equipment. Panel?.Id is
                // null when the circuit has no panel.
                if(panels[i].Id == Panel?.Id)
                {
                    return GetColor(angle * i);
                }
            }
            return GetColor(255, 255, 255, 0x40);
        }

        /// <summary>
        /// The panel colour uses full saturation and 0.8 lightness, converted through the setHsl
        /// and toHex extensions. The alpha default of 32 applies because GetBackgroundByPanel
        /// passes only a hue.
        /// </summary>
        private string GetColor(double hue, int alpha = 32)
        {
            const double saturation = 1;
            const double lightness = 0.8;
            return new global::System.Drawing.Color().setHsl(alpha, hue, saturation, lightness).toHex();
        }

        /// <summary>
        /// Writes each channel as uppercase hex padded to two digits, in A, R, G, B order. For
        /// example, (200, 0, 0, 0x40) gives "#40C80000".
        /// </summary>
        private string GetColor(byte R, byte G, byte B, byte A = 64)
        {
            return string.Format("#{0}{1}{2}{3}",
                A.ToString("X").Length == 1 ? string.Format("0{0}", A.ToString("X")) : A.ToString("X"),
                R.ToString("X").Length == 1 ? string.Format("0{0}", R.ToString("X")) : R.ToString("X"),
                G.ToString("X").Length == 1 ? string.Format("0{0}", G.ToString("X")) : G.ToString("X"),
                B.ToString("X").Length == 1 ? string.Format("0{0}", B.ToString("X")) : B.ToString("X"));
        }

        /// <summary>
        /// When the circuit has no panel, PanelName is null and interpolates as empty, leaving a
        /// leading space before the name.
        /// </summary>
        public override string ToString()
        {
            return $"{this.PanelName} {this.Name}";
        }

        /// <summary>
        /// Carries only a size name. It is used as the item type for Wire and Wires.
        /// </summary>
        public class WireModel
        {
            public string Name { get; set; }
        }
    }
}
