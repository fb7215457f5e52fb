/*
 * Presents one Revit electrical circuit as a bindable row. Each setter returns early on an equal
 * value, captures the old value of the property and of every property derived from it, writes
 * through to the element or a parameter factory, then raises a notification with old and new
 * values for each. CurrentCalc divides the circuit's apparent current by FCT × FCA, and
 * CurrentWire multiplies the service's ampacity by that product. Background compares CurrentWire,
 * DIcurrent and Current to pick a warning color or a per-panel hue. Panels and Wires are rebuilt
 * on every read, so each Background read queries the document again.
 */
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.Mvvm;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Core.Circuit.Extensions;
using zalrator.WireInConduit.Revit.Extensions;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using static zalrator.WireInConduit.Revit.Core.Circuit.Extensions.Parameters;

namespace zalrator.WireInConduit.Revit.Models.Model
{
    public class ElectricalSystemModelSpeed : BaseTransactionModel
    {
        /// <summary>
        /// The circuit that every property reads and writes; it is fixed at construction.
        /// </summary>
        private readonly ElectricalSystem electricalSystem;
        private readonly WireAmpacityService wireAmpacityService;
        /// <summary>
        /// FCA and FCT are resolved by their property names, while the factories below are resolved
        /// by the GUIDs of the statically imported parameter definitions; all of them are bound to
        /// the same circuit.
        /// </summary>
        private readonly ParameterFactory<double> __FCA;
        private readonly ParameterFactory<double> __FCT;

        private readonly ParameterFactory<double> __DI_Current;
        private readonly ParameterFactory<string> __DI_Type;
        private readonly ParameterFactory<double> __DI_Short;

        private readonly ParameterFactory<int> __DR_Group;
        private readonly ParameterFactory<double> __DR_Current;
        private readonly ParameterFactory<string> __DR_Type;
        private readonly ParameterFactory<double> __DR_Protection;
        private readonly ParameterFactory<int> __DR_Poles;
        private readonly ParameterFactory<double> __DR_DI_Current;
        private readonly ParameterFactory<string> __DR_DI_Type;
        private readonly ParameterFactory<double> __DR_DI_Short;

        private readonly ParameterFactory<double> __DPS_Current;
        private readonly ParameterFactory<string> __DPS_Voltage;
        private readonly ParameterFactory<string> __DPS_Type;

        /// <summary>
        /// Held only in this model; unlike the other values it is never written to the element.
        /// </summary>
        private string __Tooltip;
        public ElectricalSystemModelSpeed(ElectricalSystem electricalSystem)
        {
            // Hands the circuit's document to the base model before any field is set.
            SetDocument(electricalSystem.Document);
            this.electricalSystem = electricalSystem;
            this.wireAmpacityService = new WireAmpacityService();
            this.__FCA = new ParameterFactory<double>(electricalSystem, nameof(FCA));
            this.__FCT = new ParameterFactory<double>(electricalSystem, nameof(FCT));
            this.__DI_Current = new ParameterFactory<double>(electricalSystem, DI_Current.Guid);
            this.__DI_Type = new ParameterFactory<string>(electricalSystem, DI_Type.Guid);
            this.__DI_Short = new ParameterFactory<double>(electricalSystem, DI_Short_Circuit.Guid);
            this.__DR_Group = new ParameterFactory<int>(electricalSystem, DR_Group.Guid);
            this.__DR_Current = new ParameterFactory<double>(electricalSystem, DR_Current.Guid);
            this.__DR_Type = new ParameterFactory<string>(electricalSystem, DR_Type.Guid);
            this.__DR_Protection = new ParameterFactory<double>(electricalSystem, DR_Protection.Guid);
            this.__DR_Poles = new ParameterFactory<int>(electricalSystem, DR_Poles.Guid);
            this.__DR_DI_Current = new ParameterFactory<double>(electricalSystem, DR_DI_Current.Guid);
            this.__DR_DI_Type = new ParameterFactory<string>(electricalSystem, DR_DI_Type.Guid);
            this.__DR_DI_Short = new ParameterFactory<double>(electricalSystem, DR_DI_Short_Circuit.Guid);
            this.__DPS_Current = new ParameterFactory<double>(electricalSystem, DPS_Current.Guid);
            this.__DPS_Voltage = new ParameterFactory<string>(electricalSystem, DPS_Voltage.Guid);
            this.__DPS_Type = new ParameterFactory<string>(electricalSystem, DPS_Type.Guid);
        }

        #region Parameters

        /// <summary>
        /// Recomputed on every read, so the Panel setter captures it before the change to report
        /// the old and new names.
        /// </summary>
        [DisplayName("Name")]
        public string Name => ElectricalSystemExtensions.GetElementName(electricalSystem);

        #region Panel
        [DisplayName("Panel")]
        public FamilyInstance Panel
        {
            get => electricalSystem.BaseEquipment;
            set
            {
                // Selecting the panel the circuit already has returns here and raises no
                // notifications.
                if (Equals(Panel, value)) return;
                var oldPanel = Panel;
                var oldName = Name;
                var oldBackground = Background;
                var oldPhases = Phases;
                // Any exception from selecting or disconnecting is discarded. The notifications
                // below still fire, with new values read back from the element, so they report
                // whatever state the element is left in.
                try
                {
                    // A null value disconnects the circuit from its panel instead of selecting
                    // one.
                    if (value != null)
                        electricalSystem.SelectPanel(value);
                    else
                        electricalSystem.DisconnectPanel();
                }
                catch
                {
                }
                // Background is read again because its hue depends on the panel's index in Panels.
                // Name and Phases are also reread, and Panel is notified last.
                var newBackground = Background;
                OnPropertyChanged(nameof(Background), oldBackground, newBackground);
                var newName = Name;
                OnPropertyChanged(nameof(Name), oldName, newName);
                var newPhases = Phases;
                OnPropertyChanged(nameof(Phases), oldPhases, newPhases);
                var newPanel = Panel;
                OnPropertyChanged(nameof(Panel), oldPanel, newPanel);
            }
        }

        /// <summary>
        /// Runs a new document query on every read; see GetPanels.
        /// </summary>
        [Browsable(false)]
        public IList<FamilyInstance> Panels => GetPanels();
        /// <summary>
        /// Null when the circuit has no panel; used only by ToString.
        /// </summary>
        private string BaseEquipmentName => Panel?.Name;
        #endregion

        [DisplayName("LoadName")]
        public string LoadName
        {
            get => electricalSystem.LoadName;
            set
            {
                // The comparison is ordinal, so names that differ only in case count as a change.
                if (string.Equals(LoadName, value, StringComparison.Ordinal)) return;
                var oldLoadName = LoadName;
                electricalSystem.LoadName = value;
                var newLoadName = LoadName;
                OnPropertyChanged(nameof(LoadName), oldLoadName, newLoadName);
            }
        }

        #region WireType

        [DisplayName("WireType")]
        [MinLength(196)] // Required to show the item
        public WireType WireType
        {
            get => electricalSystem.WireType;
            set
            {
                // A new wire type can change the wire size, its ampacity and so the warning color.
                // Those values are captured before the write and notified after it, with WireType
                // notified last.
                if (Equals(WireType, value)) return;
                var oldWireType = WireType;
                var oldCurrentWire = CurrentWire;
                var oldWire = Wire;
                var oldBackground = Background;
                electricalSystem.WireType = value;
                var newWire = Wire;
                OnPropertyChanged(nameof(Wire), oldWire, newWire);
                var newCurrentWire = CurrentWire;
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, newCurrentWire);
                var newBackground = Background;
                OnPropertyChanged(nameof(Background), oldBackground, newBackground);
                var newWireType = WireType;
                OnPropertyChanged(nameof(WireType), oldWireType, newWireType);
            }
        }

        /// <summary>
        /// Lists the wire types from the document's electrical settings through an extension and is
        /// hidden from the grid.
        /// </summary>
        [Browsable(false)]
        public IList<WireType> WireTypes => WireElectricalExtensions.GetWireTypes(electricalSystem.Document.Settings.ElectricalSetting);
        #endregion
        /// <summary>
        /// Apparent current rounded to two decimals; GetBackground compares it with DIcurrent.
        /// </summary>
        [DisplayName("Current (Ip)")]
        public double Current => Math.Round(electricalSystem.ApparentCurrent, 2);
        [DisplayName("FCA")]
        [MaxLength(32)]
        public double FCA
        {
            get => this.__FCA.Value;
            set
            {
                // The comparison on doubles is exact, so any other value, however close, goes
                // through.
                if (FCA == value) return;
                var oldFCA = FCA;
                // FCA enters both CurrentCalc and CurrentWire, and CurrentWire feeds Background,
                // so all three are captured before the write.
                var oldCurrentCalc = CurrentCalc;
                var oldCurrentWire = CurrentWire;
                var oldBackground = Background;
                this.__FCA.Value = value;
                var newCurrentCalc = CurrentCalc;
                OnPropertyChanged(nameof(CurrentCalc), oldCurrentCalc, newCurrentCalc);
                var newCurrentWire = CurrentWire;
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, newCurrentWire);
                var newBackground = Background;
                OnPropertyChanged(nameof(Background), oldBackground, newBackground);
                var newFCA = FCA;
                OnPropertyChanged(nameof(FCA), oldFCA, newFCA);
            }
        }
        [DisplayName("FCT")]
        [Browsable(true)]
        [MaxLength(32)]
        public double FCT
        {
            get => this.__FCT.Value;
            set
            {
                // Follows the same pattern as FCA, because FCT multiplies into the same product.
                if (FCT == value) return;
                var oldFCT = FCT;
                var oldCurrentCalc = CurrentCalc;
                var oldCurrentWire = CurrentWire;
                var oldBackground = Background;
                this.__FCT.Value = value;
                var newCurrentCalc = CurrentCalc;
                OnPropertyChanged(nameof(CurrentCalc), oldCurrentCalc, newCurrentCalc);
                var newCurrentWire = CurrentWire;
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, newCurrentWire);
                var newBackground = Background;
                OnPropertyChanged(nameof(Background), oldBackground, newBackground);
                var newFCT = FCT;
                OnPropertyChanged(nameof(FCT), oldFCT, newFCT);
            }
        }
        [DisplayName("Ib")]
        [Browsable(false)]
        public double CurrentCalc => GetCurrentCalc();
        /// <summary>
        /// Divides the apparent current by FCT × FCA and rounds to two decimals. For example, 20 A
        /// with FCT 0.8 and FCA 1.0 gives 25. A zero factor makes the divisor zero, and double
        /// division then gives infinity, or NaN when the current is also zero, instead of throwing.
        /// </summary>
        private double GetCurrentCalc()
        {
            return Math.Round(electricalSystem.ApparentCurrent / (FCT * FCA), 2);
        }
        /// <summary>
        /// Private and read nowhere else here; the setter still raises a notification named Rating.
        /// </summary>
        private double Rating
        {
            get => electricalSystem.Rating;
            set
            {
                if (Rating == value) return;
                var oldRating = Rating;
                electricalSystem.Rating = value;
                var newRating = Rating;
                OnPropertyChanged(nameof(Rating), oldRating, newRating);
            }
        }

        /// <summary>
        /// Stored without scaling. Background compares it with both CurrentWire and Current.
        /// </summary>
        [DisplayName("Protection (In)")]
        [Browsable(true)]
        public double DIcurrent
        {
            get => this.__DI_Current.Value;
            set
            {
                // Background is the only derived property that depends on this value, so it is the
                // only other one notified.
                if (DIcurrent == value) return;
                var oldDIcurrent = DIcurrent;
                var oldBackground = Background;
                this.__DI_Current.Value = value;
                var newBackground = Background;
                OnPropertyChanged(nameof(Background), oldBackground, newBackground);
                var newDIcurrent = DIcurrent;
                OnPropertyChanged(nameof(DIcurrent), oldDIcurrent, newDIcurrent);
            }
        }

        [DisplayName("Curve")]
        [MaxLength(40)]
        [Browsable(true)]
        public string DItype
        {
            get => this.__DI_Type.Value;
            set
            {
                if (string.Equals(DItype, value, StringComparison.Ordinal)) return;
                var oldDItype = DItype;
                this.__DI_Type.Value = value;
                var newDItype = DItype;
                OnPropertyChanged(nameof(DItype), oldDItype, newDItype);
            }
        }

        [DisplayName("Short")]
        [MaxLength(40)]
        [Browsable(true)]
        public double DIshort
        {
            // The parameter holds the value 1000 times larger than shown: a stored 6000 reads as
            // 6, and setting 6 writes 6000.
            get => this.__DI_Short.Value / 1000;
            set
            {
                if (DIshort == value) return;
                var oldDIshort = DIshort;
                this.__DI_Short.Value = value * 1000;
                var newDIshort = DIshort;
                OnPropertyChanged(nameof(DIshort), oldDIshort, newDIshort);
            }
        }

        [Display(Name = "DR Group", GroupName = "DR")]
        [Browsable(true)]
        public int DRgroup
        {
            get => this.__DR_Group.Value;
            set
            {
                if (DRgroup == value) return;
                var oldDRgroup = DRgroup;
                this.__DR_Group.Value = value;
                var newDRgroup = DRgroup;
                OnPropertyChanged(nameof(DRgroup), oldDRgroup, newDRgroup);
            }
        }


        [Display(Name = "DR Current", GroupName = "DR")]
        [Browsable(true)]
        public double DRcurrent
        {
            get => this.__DR_Current.Value;
            set
            {
                if (DRcurrent == value) return;
                var oldDRcurrent = DRcurrent;
                this.__DR_Current.Value = value;
                var newDRcurrent = DRcurrent;
                OnPropertyChanged(nameof(DRcurrent), oldDRcurrent, newDRcurrent);
            }
        }

        [Display(Name = "DR Type", GroupName = "DR")]
        [Browsable(true)]
        public string DRtype
        {
            get => this.__DR_Type.Value;
            set
            {
                if (string.Equals(DRtype, value, StringComparison.Ordinal)) return;
                var oldDRtype = DRtype;
                this.__DR_Type.Value = value;
                var newDRtype = DRtype;
                OnPropertyChanged(nameof(DRtype), oldDRtype, newDRtype);
            }
        }

        [Display(Name = "DR Protection", GroupName = "DR")]
        [Browsable(true)]
        public double DRprotection
        {
            // Scaled the opposite way from DIshort: a stored 0.5 reads as 500, and setting 500
            // writes 0.5.
            get => this.__DR_Protection.Value * 1000;
            set
            {
                if (DRprotection == value) return;
                var oldDRprotection = DRprotection;
                this.__DR_Protection.Value = value / 1000;
                var newDRprotection = DRprotection;
                OnPropertyChanged(nameof(DRprotection), oldDRprotection, newDRprotection);
            }
        }

        /// <summary>
        /// Marked read-only for the property grid, but the setter still writes the parameter when
        /// called from code.
        /// </summary>
        [Display(Name = "DR Poles", GroupName = "DR")]
        [Browsable(true)]
        [ReadOnly(true)]
        public int DRpoles
        {
            get => this.__DR_Poles.Value;
            set
            {
                if (DRpoles == value) return;
                var oldDRpoles = DRpoles;
                this.__DR_Poles.Value = value;
                var newDRpoles = DRpoles;
                OnPropertyChanged(nameof(DRpoles), oldDRpoles, newDRpoles);
            }
        }

        [Display(Name = "DR DI Current", GroupName = "DRDI")]
        [Browsable(true)]
        public double DRDIcurrent
        {
            get => this.__DR_DI_Current.Value;
            set
            {
                if (DRDIcurrent == value) return;
                var oldDRDIcurrent = DRDIcurrent;
                this.__DR_DI_Current.Value = value;
                var newDRDIcurrent = DRDIcurrent;
                OnPropertyChanged(nameof(DRDIcurrent), oldDRDIcurrent, newDRDIcurrent);
            }
        }

        [Display(Name = "DR DI Type", GroupName = "DRDI")]
        [Browsable(true)]
        public string DRDItype
        {
            get => this.__DR_DI_Type.Value;
            set
            {
                if (string.Equals(DRDItype, value, StringComparison.Ordinal)) return;
                var oldDRDItype = DRDItype;
                this.__DR_DI_Type.Value = value;
                var newDRDItype = DRDItype;
                OnPropertyChanged(nameof(DRDItype), oldDRDItype, newDRDItype);
            }
        }

        [Display(Name = "DR DI Short", GroupName = "DRDI")]
        [Browsable(true)]
        public double DRDIshort
        {
            // Uses the same thousandfold scaling as DIshort.
            get => this.__DR_DI_Short.Value / 1000;
            set
            {
                if (DRDIshort == value) return;
                var oldDRDIshort = DRDIshort;
                this.__DR_DI_Short.Value = value * 1000;
                var newDRDIshort = DRDIshort;
                OnPropertyChanged(nameof(DRDIshort), oldDRDIshort, newDRDIshort);
            }
        }

        [Display(Name = "DPS Current", GroupName = "DPS")]
        [Browsable(true)]
        public double DPScurrent
        {
            // Stored 1000 times larger than shown, as with DIshort.
            get => this.__DPS_Current.Value / 1000;
            set
            {
                if (DPScurrent == value) return;
                var oldDPScurrent = DPScurrent;
                this.__DPS_Current.Value = value * 1000;
                var newDPScurrent = DPScurrent;
                OnPropertyChanged(nameof(DPScurrent), oldDPScurrent, newDPScurrent);
            }
        }

        [Display(Name = "DPS Voltage", GroupName = "DPS")]
        [Browsable(true)]
        public string DPSvoltage
        {
            get => this.__DPS_Voltage.Value;
            set
            {
                if (string.Equals(DPSvoltage, value, StringComparison.Ordinal)) return;
                var oldDPSvoltage = DPSvoltage;
                this.__DPS_Voltage.Value = value;
                var newDPSvoltage = DPSvoltage;
                OnPropertyChanged(nameof(DPSvoltage), oldDPSvoltage, newDPSvoltage);
            }
        }


        [Display(Name = "DPS Type", GroupName = "DPS")]
        [Browsable(true)]
        public string DPStype
        {
            get => this.__DPS_Type.Value;
            set
            {
                if (string.Equals(DPStype, value, StringComparison.Ordinal)) return;
                var oldDPStype = DPStype;
                this.__DPS_Type.Value = value;
                var newDPStype = DPStype;
                OnPropertyChanged(nameof(DPStype), oldDPStype, newDPStype);
            }
        }

        /// <summary>
        /// The FCA, FCT, WireType and Wire setters all notify this property, since each can change
        /// it.
        /// </summary>
        [DisplayName("Iz")]
        [Browsable(true)]
        public double CurrentWire => GetCurrentWire();

        /// <summary>
        /// Multiplies the ampacity that WireAmpacityService reports for the circuit, called with
        /// true, by FCT × FCA and rounds to two decimals. For example, 32 with FCT 0.8 and FCA 1.0
        /// gives 25.6.
        /// </summary>
        private double GetCurrentWire()
        {
            return Math.Round(this.wireAmpacityService.GetWireAmpacity(this.electricalSystem, true) * (FCT * FCA), 2);
        }

        [DisplayName("Wire")]
        [Browsable(true)]
        public WireModel Wire
        {
            get => GetWire();
            set
            {
                // WireModel does not override Equals, and GetWire builds a new instance on every
                // read. This check therefore only stops the very same instance from being set
                // again.
                if (Equals(Wire, value)) return;
                var oldWire = Wire;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                // SetWire reads value.Name, so a null value throws here, after the old values have
                // been captured.
                SetWire(value);
                var newCurrentWire = CurrentWire;
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, newCurrentWire);
                var newBackground = Background;
                OnPropertyChanged(nameof(Background), oldBackground, newBackground);
                var newWire = Wire;
                OnPropertyChanged(nameof(Wire), oldWire, newWire);
            }
        }

        [Browsable(false)]
        public IList<WireModel> Wires => GetWires();

        /// <summary>
        /// Carries only the size name, which is all that SetWire passes on.
        /// </summary>
        public class WireModel
        {
            public string Name { get; set; }
        }

        private WireModel GetWire()
        {
            // Wraps the size name the service returns for the circuit in a new WireModel on each
            // call.
            var wire = this.wireAmpacityService.GetWireSizeHotOrCableSizeName(this.electricalSystem);

            return new WireModel()
            {
                Name = wire,
            };
        }
        /// <summary>
        /// Passes only the name to the service, which applies it to the circuit.
        /// </summary>
        private void SetWire(WireModel wire)
        {
            var wireName = wire.Name;
            this.wireAmpacityService.SetWireAmpacity(this.electricalSystem, wireName);
        }
        /// <summary>
        /// Builds a new WireModel for each size name the service lists for the circuit, so Wire and
        /// Wires never share instances.
        /// </summary>
        private IList<WireModel> GetWires()
        {
            return this.wireAmpacityService.GetWireSizeHots(this.electricalSystem).Select(e => new WireModel()
            {
                Name = e,
            }).ToList();
        }
        /// <summary>
        /// A phase label from an extension; it is read-only and the Panel setter notifies it again.
        /// </summary>
        [DisplayName("ABC")]
        [Browsable(true)]
        [MaxLength(32)]
        public string Phases => ElectricalSystemExtensions.GetPhaseLabel(electricalSystem);

        #endregion

        #region ToString
        /// <summary>
        /// Gives "panel : circuit", and the panel part is empty when no panel is set.
        /// </summary>
        public override string ToString()
        {
            return $"{BaseEquipmentName} : {Name}";
        }
        #endregion

        #region GetPanels
        /// <summary>
        /// Collects electrical equipment family instances from the circuit's document. It keeps
        /// those whose resolved part type is panel board, transformer, switchboard or equipment
        /// switch. It then keeps only those whose distribution system parameter exists and holds a
        /// valid element id. GetBackgroundPanels uses this order to assign each panel its hue.
        /// </summary>
        private List<FamilyInstance> GetPanels()
        {
            var partTypePanels = new List<PartType>()
            {
                PartType.PanelBoard,
                PartType.Transformer,
                PartType.SwitchBoard,
                PartType.EquipmentSwitch
            };

            var panels = new FilteredElementCollector(electricalSystem.Document)
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(e => partTypePanels.Contains(PartTypeResolver.GetPartType(e)))
                .Where(e => e.get_Parameter(BuiltInParameter.RBS_FAMILY_CONTENT_DISTRIBUTION_SYSTEM) is Parameter parameter && parameter.AsElementId() != ElementId.InvalidElementId)
                .ToList();

            return panels;
        }
        #endregion

        /// <summary>
        /// Hidden and marked read-only for the grid, but code can set it, and each change raises a
        /// notification.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public string ToolTip
        {
            get => this.__Tooltip;
            set
            {
                if (string.Equals(this.__Tooltip, value, StringComparison.Ordinal)) return;
                var oldToolTip = ToolTip;
                this.__Tooltip = value;
                var newToolTip = ToolTip;
                OnPropertyChanged(nameof(ToolTip), oldToolTip, newToolTip);
            }
        }

        #region Background
        [Browsable(false)]
        [ReadOnly(true)]
        public string Background => GetBackground();

        /// <summary>
        /// The checks run in order and the first match wins. If CurrentWire is below DIcurrent the
        /// result is "#40FF0000", otherwise if DIcurrent is below Current it is "#40C80000",
        /// otherwise the panel hue is used. For example, CurrentWire 25.6 with DIcurrent 32 hits
        /// the first case.
        /// </summary>
        public string GetBackground()
        {
            if (CurrentWire < DIcurrent)
            {
                return NewColor(255, 0, 0);
            }

            if (DIcurrent < Current)
            {
                return NewColor(200, 0, 0);
            }

            return GetBackgroundPanels();
        }

        /// <summary>
        /// Spreads the hue circle evenly over Panels and gives the circuit's panel the hue at its
        /// index: with 4 panels the step is 90, so index 2 gets 180. If no listed panel has the
        /// circuit's panel id, the result is white, "#40FFFFFF". This includes an empty list, where
        /// the loop never runs.
        /// </summary>
        private string GetBackgroundPanels()
        {
            var panels = this.Panels;
            var step = 360.0 / panels.Count;
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels[i].Id == Panel?.Id)
                {
                    // The alpha of 32 here is the same as the default of this overload.
                    return NewColor(step * i, alpha: 32);
                }
            }

            return NewColor(255, 255, 255);
        }

        /// <summary>
        /// Passes the alpha, the hue angle, 1 and 0.8 to the setHsl extension and returns its toHex
        /// result.
        /// </summary>
        private string NewColor(double angle, int alpha = 32)
        {
            return new System.Drawing.Color().setHsl(alpha, angle, 1, 0.8).toHex();
        }

        /// <summary>
        /// Builds "#AARRGGBB" with each byte as two uppercase hex digits and pads single digits
        /// with a leading zero. For example, the default Alpha 64 becomes 40 and 200 becomes C8.
        /// </summary>
        private string NewColor(byte R, byte G, byte B, byte Alpha = 64)
        {
            return $"#{(Alpha.ToString("X").Length == 1 ? $"0{Alpha.ToString("X")}" : Alpha.ToString("X"))}{(R.ToString("X").Length == 1 ? $"0{R.ToString("X")}" : R.ToString("X"))}{(G.ToString("X").Length == 1 ? $"0{G.ToString("X")}" : G.ToString("X"))}{(B.ToString("X").Length == 1 ? $"0{B.ToString("X")}" : B.ToString("X"))}";
        }
        #endregion
    }
}
