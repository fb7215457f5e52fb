/*
 * Wraps one Revit electrical circuit as a row model for a property grid. Each public property
 * reads or writes either the circuit itself or one of its parameters, through ParameterFactory
 * wrappers created once in the constructor. Setters snapshot every property whose value depends on
 * the changed input, apply the change, then raise OnPropertyChanged with old and new values, so
 * derived cells such as CurrentCalc, CurrentWire, Wire and Background refresh with it.
 * WireAmpacityService supplies the conductor ampacity and the wire-size choices. Background picks
 * a row colour from comparisons of ampacity, protection rating and load current, or else from the
 * panel's position among the document's panels.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.ElectricalUtils.Extensions;
using zalrator.WireInConduit.Revit.Core.Circuit.Extensions;
using zalrator.WireInConduit.Revit.Extensions;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;

namespace zalrator.WireInConduit.Revit.Models.Model
{
    /// <summary>
    /// Bound to a single circuit for its lifetime; all reads go straight to the circuit or its
    /// parameters, so values are never cached here except the tooltip.
    /// </summary>
    public class ElectricalSystemModelSpeed : BaseTransactionModel
    {
        Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem;
        /// <summary>
        /// One service instance per row; it computes ampacity and lists or sets the hot conductor
        /// size for this circuit.
        /// </summary>
        private readonly WireAmpacityService wireAmpacityService;

        /// <summary>
        /// Parameter wrappers bound to this circuit: FCA and FCT are located by parameter name,
        /// every other one by the GUID from Parameters.
        /// </summary>
        private readonly ParameterFactory<double> parameterFCA;
        private readonly ParameterFactory<double> parameterFCT;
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

        public ElectricalSystemModelSpeed(Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem)
        {
            // Hands the circuit's document to the base class before any property can be read or
            // written.
            SetDocument(electricalSystem.Document);
            this.electricalSystem = electricalSystem;
            wireAmpacityService = new WireAmpacityService();

            parameterFCA = new ParameterFactory<double>(electricalSystem, "FCA");
            parameterFCT = new ParameterFactory<double>(electricalSystem, "FCT");

            parameterDIcurrent = new ParameterFactory<double>(electricalSystem, Parameters.DI_Current.Guid);
            parameterDItype = new ParameterFactory<string>(electricalSystem, Parameters.DI_Type.Guid);
            parameterDIshort = new ParameterFactory<double>(electricalSystem, Parameters.DI_Short_Circuit.Guid);

            parameterDRgroup = new ParameterFactory<int>(electricalSystem, Parameters.DR_Group.Guid);
            parameterDRcurrent = new ParameterFactory<double>(electricalSystem, Parameters.DR_Current.Guid);
            parameterDRtype = new ParameterFactory<string>(electricalSystem, Parameters.DR_Type.Guid);
            parameterDRprotection = new ParameterFactory<double>(electricalSystem, Parameters.DR_Protection.Guid);
            parameterDRpoles = new ParameterFactory<int>(electricalSystem, Parameters.DR_Poles.Guid);

            parameterDRDIcurrent = new ParameterFactory<double>(electricalSystem, Parameters.DR_DI_Current.Guid);
            parameterDRDItype = new ParameterFactory<string>(electricalSystem, Parameters.DR_DI_Type.Guid);
            parameterDRDIshort = new ParameterFactory<double>(electricalSystem, Parameters.DR_DI_Short_Circuit.Guid);

            parameterDPScurrent = new ParameterFactory<double>(electricalSystem, Parameters.DPS_Current.Guid);
            parameterDPSvoltage = new ParameterFactory<string>(electricalSystem, Parameters.DPS_Voltage.Guid);
            parameterDPStype = new ParameterFactory<string>(electricalSystem, Parameters.DPS_Type.Guid);
        }

        [DisplayName("Name")]
        public string Name => electricalSystem.GetCircuitName();

        /// <summary>
        /// Null when the circuit has no base equipment; only ToString uses it.
        /// </summary>
        private string PanelName
        {
            get
            {
                return electricalSystem.BaseEquipment?.Name;
            }
        }

        [DisplayName("Panel")]
        public FamilyInstance Panel
        {
            get
            {
                return electricalSystem.BaseEquipment;
            }
            // Changing the panel can change the circuit name, phase label and row colour, so those
            // are snapshotted before the change and re-announced after it.
            set
            {
                // object.Equals treats two nulls as equal, so disconnecting an already
                // disconnected circuit does nothing.
                if (Equals(Panel, value))
                {
                    return;
                }
                var wasPanel = Panel;
                var wasBackground = Background;
                var wasName = Name;
                var wasPhases = Phases;
                try
                {
                    // A null value means disconnect rather than select.
                    if (value is not null)
                    {
                        electricalSystem.SelectPanel(value);
                    }
                    else
                    {
                        electricalSystem.DisconnectPanel();
                    }
                }
                catch
                {

                }
                OnPropertyChanged("Background", wasBackground, Background);
                OnPropertyChanged("Name", wasName, Name);
                OnPropertyChanged("Phases", wasPhases, Phases);
                OnPropertyChanged("Panel", wasPanel, Panel);
            }
        }

        /// <summary>
        /// Rebuilt by a collector query on every access; Background reads it each time it is
        /// evaluated.
        /// </summary>
        [Browsable(false)]
        public IList<FamilyInstance> Panels => GetElectricalPanels();

        [DisplayName("LoadName")]
        public string LoadName
        {
            get
            {
                return electricalSystem.LoadName;
            }
            set
            {
                // Ordinal comparison, so a change in letter case counts as a change.
                if (string.Equals(LoadName, value, StringComparison.Ordinal))
                {
                    return;
                }
                var wasLoadName = LoadName;
                electricalSystem.LoadName = value;
                OnPropertyChanged("LoadName", wasLoadName, LoadName);
            }
        }


        [DisplayName("WireType")]
        [MinLength(196)]
        public WireType WireType
        {
            get
            {
                return electricalSystem.WireType;
            }
            set
            {
                // A different wire type changes ampacity, so Wire, CurrentWire and Background are
                // snapshotted and re-announced.
                if (Equals(WireType, value))
                {
                    return;
                }
                var wasWireType = WireType;
                var wasBackground = Background;
                var wasCurrentWire = CurrentWire;
                var wasWire = Wire;

                electricalSystem.WireType = value;

                OnPropertyChanged("Wire", wasWire, Wire);
                OnPropertyChanged("CurrentWire", wasCurrentWire, CurrentWire);
                OnPropertyChanged("Background", wasBackground, Background);
                OnPropertyChanged("WireType", wasWireType, WireType);
            }
        }

        /// <summary>
        /// Choices for the WireType column, taken from the document's electrical settings.
        /// </summary>
        [Browsable(false)]
        public IList<WireType> WireTypes => electricalSystem.Document.Settings.ElectricalSetting.GetWireTypes();

        [DisplayName("Current (Ip)")]
        public double Current
        {
            get
            {
                // Apparent current rounded to two decimals, e.g. 15.678 shows as 15.68; Background
                // compares against this rounded value.
                return Math.Round(electricalSystem.ApparentCurrent, 2);
            }
        }

        [DisplayName("FCA")]
        [MaxLength(32)]
        public double FCA
        {
            get
            {
                return parameterFCA.Value;
            }
            // FCA scales both Ib (CurrentCalc) and Iz (CurrentWire), so those and the colour
            // derived from Iz are snapshotted before the write.
            set
            {
                if (FCA == value)
                {
                    return;
                }
                var wasFCA = FCA;
                var wasBackground = Background;
                var wasCurrentWire = CurrentWire;
                var wasCurrentCalc = CurrentCalc;

                parameterFCA.Value = value;

                OnPropertyChanged("CurrentCalc", wasCurrentCalc, CurrentCalc);
                OnPropertyChanged("CurrentWire", wasCurrentWire, CurrentWire);
                OnPropertyChanged("Background", wasBackground, Background);
                OnPropertyChanged("FCA", wasFCA, FCA);
            }
        }

        [DisplayName("FCT")]
        [Browsable(true)]
        [MaxLength(32)]
        public double FCT
        {
            get
            {
                return parameterFCT.Value;
            }
            // Same dependency chain as FCA: FCT multiplies into both CurrentCalc and CurrentWire.
            set
            {
                if (FCT == value)
                {
                    return;
                }
                var wasFCT = FCT;
                var wasBackground = Background;
                var wasCurrentWire = CurrentWire;
                var wasCurrentCalc = CurrentCalc;

                parameterFCT.Value = value;

                OnPropertyChanged("CurrentCalc", wasCurrentCalc, CurrentCalc);
                OnPropertyChanged("CurrentWire", wasCurrentWire, CurrentWire);
                OnPropertyChanged("Background", wasBackground, Background);
                OnPropertyChanged("FCT", wasFCT, FCT);
            }
        }

        [DisplayName("Ib")]
        [Browsable(false)]
        public double CurrentCalc => GetCurrentCalc();
        /// <summary>
        /// Ib = apparent current / (FCT × FCA), rounded to two decimals. Example: 20 A with FCT 0.8
        /// and FCA 1.0 gives 25. A zero factor makes the double division yield infinity instead of
        /// throwing.
        /// </summary>
        private double GetCurrentCalc()
        {
            return Math.Round(electricalSystem.ApparentCurrent / (FCT * FCA), 2);
        }

        private double Rating
        {
            get
            {
                return electricalSystem.Rating;
            }
            set
            {
                if (Rating == value)
                {
                    return;
                }
                var wasRating = Rating;
                electricalSystem.Rating = value;
                OnPropertyChanged("Rating", wasRating, Rating);
            }
        }


        [DisplayName("Protection (In)")]
        [Browsable(true)]
        public double DIcurrent
        {
            get
            {
                return parameterDIcurrent.Value;
            }
            // Writes the value both to the protection parameter and to the circuit's Rating,
            // keeping the two in step. Background is re-announced because it compares DIcurrent
            // with CurrentWire and Current.
            set
            {
                if (DIcurrent == value)
                {
                    return;
                }
                var wasDIcurrent = DIcurrent;
                var wasBackground = Background;

                parameterDIcurrent.Value = value;
                electricalSystem.Rating = value;

                OnPropertyChanged("Background", wasBackground, Background);
                OnPropertyChanged("DIcurrent", wasDIcurrent, DIcurrent);
            }
        }

        [DisplayName("Curve")]
        [MaxLength(40)]
        [Browsable(true)]
        public string DItype
        {
            get
            {
                return parameterDItype.Value;
            }
            set
            {
                if (string.Equals(DItype, value, StringComparison.Ordinal))
                {
                    return;
                }
                var wasDItype = DItype;
                parameterDItype.Value = value;
                OnPropertyChanged("DItype", wasDItype, DItype);
            }
        }

        /// <summary>
        /// Stored value is divided by 1000 for display and multiplied back on write, e.g. a stored
        /// 6000 shows as 6.
        /// </summary>
        [DisplayName("Short")]
        [MaxLength(40)]
        [Browsable(true)]
        public double DIshort
        {
            get
            {
                return parameterDIshort.Value / 1000;
            }
            // The equality check runs on the scaled value, so the comparison is in display units.
            set
            {
                if (DIshort == value)
                {
                    return;
                }
                var wasDIshort = DIshort;
                parameterDIshort.Value = value * 1000;
                OnPropertyChanged("DIshort", wasDIshort, DIshort);
            }
        }

        [Display(Name = "DR Group", GroupName = "DR")]
        [Browsable(true)]
        public int DRgroup
        {
            get
            {
                return parameterDRgroup.Value;
            }
            set
            {
                if (DRgroup == value)
                {
                    return;
                }
                var wasDRgroup = DRgroup;
                parameterDRgroup.Value = value;
                OnPropertyChanged("DRgroup", wasDRgroup, DRgroup);
            }
        }

        [Display(Name = "DR Current", GroupName = "DR")]
        [Browsable(true)]
        public double DRcurrent
        {
            get
            {
                return parameterDRcurrent.Value;
            }
            set
            {
                if (DRcurrent == value)
                {
                    return;
                }
                var wasDRcurrent = DRcurrent;
                parameterDRcurrent.Value = value;
                OnPropertyChanged("DRcurrent", wasDRcurrent, DRcurrent);
            }
        }

        [Display(Name = "DR Type", GroupName = "DR")]
        [Browsable(true)]
        public string DRtype
        {
            get
            {
                return parameterDRtype.Value;
            }
            set
            {
                if (string.Equals(DRtype, value, StringComparison.Ordinal))
                {
                    return;
                }
                var wasDRtype = DRtype;
                parameterDRtype.Value = value;
                OnPropertyChanged("DRtype", wasDRtype, DRtype);
            }
        }

        /// <summary>
        /// Scaled the opposite way to DIshort: the stored value is multiplied by 1000 for display,
        /// e.g. a stored 0.03 shows as 30, and divided by 1000 on write.
        /// </summary>
        [Display(Name = "DR Protection", GroupName = "DR")]
        [Browsable(true)]
        public double DRprotection
        {
            get
            {
                return parameterDRprotection.Value * 1000;
            }
            set
            {
                if (DRprotection == value)
                {
                    return;
                }
                var wasDRprotection = DRprotection;
                parameterDRprotection.Value = value / 1000;
                OnPropertyChanged("DRprotection", wasDRprotection, DRprotection);
            }
        }

        /// <summary>
        /// Marked read-only for the grid; the setter is still available to code.
        /// </summary>
        [Display(Name = "DR Poles", GroupName = "DR")]
        [Browsable(true)]
        [ReadOnly(true)]
        public int DRpoles
        {
            get
            {
                return parameterDRpoles.Value;
            }
            set
            {
                if (DRpoles == value)
                {
                    return;
                }
                var wasDRpoles = DRpoles;
                parameterDRpoles.Value = value;
                OnPropertyChanged("DRpoles", wasDRpoles, DRpoles);
            }
        }

        [Display(Name = "DR DI Current", GroupName = "DRDI")]
        [Browsable(true)]
        public double DRDIcurrent
        {
            get
            {
                return parameterDRDIcurrent.Value;
            }
            set
            {
                if (DRDIcurrent == value)
                {
                    return;
                }
                var wasDRDIcurrent = DRDIcurrent;
                parameterDRDIcurrent.Value = value;
                OnPropertyChanged("DRDIcurrent", wasDRDIcurrent, DRDIcurrent);
            }
        }

        [Display(Name = "DR DI Type", GroupName = "DRDI")]
        [Browsable(true)]
        public string DRDItype
        {
            get
            {
                return parameterDRDItype.Value;
            }
            set
            {
                if (string.Equals(DRDItype, value, StringComparison.Ordinal))
                {
                    return;
                }
                var wasDRDItype = DRDItype;
                parameterDRDItype.Value = value;
                OnPropertyChanged("DRDItype", wasDRDItype, DRDItype);
            }
        }

        /// <summary>
        /// Stored value divided by 1000 for display and multiplied back on write, as with DIshort.
        /// </summary>
        [Display(Name = "DR DI Short", GroupName = "DRDI")]
        [Browsable(true)]
        public double DRDIshort
        {
            get
            {
                return parameterDRDIshort.Value / 1000;
            }
            set
            {
                if (DRDIshort == value)
                {
                    return;
                }
                var wasDRDIshort = DRDIshort;
                parameterDRDIshort.Value = value * 1000;
                OnPropertyChanged("DRDIshort", wasDRDIshort, DRDIshort);
            }
        }

        /// <summary>
        /// Also shown as the stored value divided by 1000, e.g. a stored 20000 shows as 20.
        /// </summary>
        [Display(Name = "DPS Current", GroupName = "DPS")]
        [Browsable(true)]
        public double DPScurrent
        {
            get
            {
                return parameterDPScurrent.Value / 1000;
            }
            set
            {
                if (DPScurrent == value)
                {
                    return;
                }
                var wasDPScurrent = DPScurrent;
                parameterDPScurrent.Value = value * 1000;
                OnPropertyChanged("DPScurrent", wasDPScurrent, DPScurrent);
            }
        }

        [Display(Name = "DPS Voltage", GroupName = "DPS")]
        [Browsable(true)]
        public string DPSvoltage
        {
            get
            {
                return parameterDPSvoltage.Value;
            }
            set
            {
                if (string.Equals(DPSvoltage, value, StringComparison.Ordinal))
                {
                    return;
                }
                var wasDPSvoltage = DPSvoltage;
                parameterDPSvoltage.Value = value;
                OnPropertyChanged("DPSvoltage", wasDPSvoltage, DPSvoltage);
            }
        }

        [Display(Name = "DPS Type", GroupName = "DPS")]
        [Browsable(true)]
        public string DPStype
        {
            get
            {
                return parameterDPStype.Value;
            }
            set
            {
                if (string.Equals(DPStype, value, StringComparison.Ordinal))
                {
                    return;
                }
                var wasDPStype = DPStype;
                parameterDPStype.Value = value;
                OnPropertyChanged("DPStype", wasDPStype, DPStype);
            }
        }

        #region Wire2

        [DisplayName("Iz")]
        [Browsable(true)]
        public double CurrentWire => GetCurrentWire();
        /// <summary>
        /// Iz = service ampacity × FCT × FCA, rounded to two decimals. Example: ampacity 32 with
        /// FCT 0.8 and FCA 0.7 gives 17.92.
        /// </summary>
        private double GetCurrentWire()
        {
            return Math.Round(wireAmpacityService.GetWireAmpacity(electricalSystem) * (FCT * FCA), 2);
        }

        [DisplayName("Wire")]
        [Browsable(true)]
        public WireModel Wire
        {
            get { return GetWire2SizeHot(); }
            // WireModel does not override Equals and the getter builds a new instance each time,
            // so this comparison is by reference.
            set
            {
                if (Equals(Wire, value))
                {
                    return;
                }
                var wasWire = Wire;
                var wasBackground = Background;
                var wasCurrentWire = CurrentWire;

                // Setting the size changes ampacity, hence the CurrentWire and Background
                // notifications that follow.
                SetWire2SizeHot(value);

                OnPropertyChanged("CurrentWire", wasCurrentWire, CurrentWire);
                OnPropertyChanged("Background", wasBackground, Background);
                OnPropertyChanged("Wire", wasWire, Wire);
            }
        }

        [Browsable(false)]
        public IList<WireModel> Wires => GetWire2SizeHots();

        /// <summary>
        /// Carries only a size name for binding; equality is by reference.
        /// </summary>
        public class WireModel
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Wraps the circuit's current hot conductor size, as reported by the service, in a fresh
        /// WireModel.
        /// </summary>
        private WireModel GetWire2SizeHot()
        {
            string wire = wireAmpacityService.GetWireSizeHot(electricalSystem);

            return new WireModel()
            {
                Name = wire,
            };
        }

        /// <summary>
        /// The value must not be null, because its Name is read without a check; the size string is
        /// handed to the service, which applies it to the circuit.
        /// </summary>
        private void SetWire2SizeHot(WireModel wireModel)
        {
            string wireAmpacity = wireModel.Name;

            wireAmpacityService.SetWireAmpacity(electricalSystem, wireAmpacity);
        }

        /// <summary>
        /// Choices for the Wire column: one new WireModel per size string the service reports for
        /// this circuit.
        /// </summary>
        private IList<WireModel> GetWire2SizeHots()
        {
            return wireAmpacityService.GetWireSizeHots(electricalSystem)
                .Select(size => new WireModel()
                {
                    Name = size,
                }).ToList();
        }

        #endregion

        /// <summary>
        /// Phase label from the PhaseLabel extension; it is re-announced when the panel changes.
        /// </summary>
        [DisplayName("ABC")]
        [Browsable(true)]
        [MaxLength(32)]
        public string Phases => electricalSystem.PhaseLabel();

        #region String/Tooltip

        /// <summary>
        /// Formats as panel name, a space, then circuit name; with no panel the text starts with a
        /// space.
        /// </summary>
        public override string ToString()
        {
            return $"{PanelName} {Name}";
        }

        /// <summary>
        /// Collects every family instance in the electrical equipment category whose family part
        /// type is one of the four board types listed and whose circuit-count parameter exists and
        /// has a value.
        /// </summary>
        private List<FamilyInstance> GetElectricalPanels()
        {
            var partTypes = new List<PartType>
            {
                PartType.DistributionBoard,
                PartType.PanelboardLoadCenter,
                PartType.PanelMDP,
                PartType.SwitchboardSwitchgear
            };

            var familySymbols = electricalSystem.Elements;

            var panels = new FilteredElementCollector(electricalSystem.Document)
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .Where(f => partTypes.Contains(f.GetFamilyPartType()))
                .Where(f => f.get_Parameter(BuiltInParameter.RBS_ELEC_PANEL_NUMCIRCUITS_PARAM) is Parameter parameter && parameter.HasValue)
                .ToList();

            return panels;
        }

        /// <summary>
        /// Kept only in memory; it is never written to the circuit.
        /// </summary>
        private string toolTip;

        [ReadOnly(true)]
        [Browsable(false)]
        public string ToolTip
        {
            get
            {
                return toolTip;
            }
            set
            {
                if (string.Equals(toolTip, value, StringComparison.Ordinal))
                {
                    return;
                }
                var wasToolTip = ToolTip;
                toolTip = value;
                OnPropertyChanged("ToolTip", wasToolTip, ToolTip);
            }
        }

        #endregion

        #region Background

        [ReadOnly(true)]
        [Browsable(false)]
        public string Background => GetBackground();

        /// <summary>
        /// Checks run in order, and the first match wins. If ampacity is below the protection
        /// rating, e.g. Iz 17.92 and In 20, the row is bright red. Otherwise, if protection is
        /// below load current, e.g. In 16 and Ip 18, it is darker red. Otherwise the colour comes
        /// from the panel.
        /// </summary>
        public string GetBackground()
        {
            if (CurrentWire < DIcurrent)
            {
                // Alpha 64 with red 255 formats as "#40FF0000".
                return GetColor(255, 0, 0, 64);
            }

            if (DIcurrent < Current)
            {
                return GetColor(200, 0, 0, 64);
            }

            return GetBackgroundByPanel();
        }

        /// <summary>
        /// Hues are spread evenly over the panel list: with 4 panels, indices 0 to 3 get hues 0,
        /// 90, 180 and 270. With no panels, or when the circuit's panel is not in the list, the
        /// loop finds no match and the row is white "#40FFFFFF".
        /// </summary>
        private string GetBackgroundByPanel()
        {
            var panels = Panels;
            var hue = 360.0 / panels.Count;
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels[i].Id == Panel?.Id)
                {
                    return GetColor(hue * i, 32);
                }
            }
            return GetColor(255, 255, 255, 64);
        }

        /// <summary>
        /// Passes alpha, hue and the constants 1.0 and 0.80 to the setHsl extension, then formats
        /// the result with toHex.
        /// </summary>
        private string GetColor(double hue, int alpha = 32)
        {
            return default(System.Drawing.Color)
                .setHsl(alpha, hue, 1.0, 0.80)
                .toHex();
        }

        /// <summary>
        /// Builds "#AARRGGBB" with each byte as uppercase hex padded to two digits, e.g. A 64, R
        /// 200, G 0, B 0 gives "#40C80000".
        /// </summary>
        private string GetColor(byte R, byte G, byte B, byte A = 64)
        {
            return $"#{(A.ToString("X").Length == 1 ? $"0{A.ToString("X")}" : A.ToString("X"))}" +
                   $"{(R.ToString("X").Length == 1 ? $"0{R.ToString("X")}" : R.ToString("X"))}" +
                   $"{(G.ToString("X").Length == 1 ? $"0{G.ToString("X")}" : G.ToString("X"))}" +
                   $"{(B.ToString("X").Length == 1 ? $"0{B.ToString("X")}" : B.ToString("X"))}";
        }

        #endregion
    }
}
