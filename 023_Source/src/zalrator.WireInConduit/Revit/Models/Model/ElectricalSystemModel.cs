/*
 * Wraps one Revit electrical circuit as a bindable row model: most properties read or write the
 * circuit itself or one of its parameters through a ParameterFactory, while CurrentCalc (Ib),
 * CurrentWire (Iz), Background and the wire list are recomputed on every read. Each setter first
 * captures the old values of every property that depends on the edited one, then writes, then
 * raises a change notification with old and new value for each of them, so a grid bound to this
 * model refreshes the derived columns too. Ampacity lookups and wire size names come from
 * WireAmpacityService. The background colour combines the protection check with a per-panel hue.
 */
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using CircuitParameterHelpers;
using Resources;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.Models;
using zalrator.Revit.Mvvm;
using zalrator.Revit.Mvvm.ObjectModel;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Revit.Core.Circuit.Extensions;
using zalrator.WireInConduit.Revit.Extensions;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Services.Configure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using static zalrator.WireInConduit.Revit.Core.Circuit.Extensions.Parameters;

namespace zalrator.WireInConduit.Revit.Models.Model
{
    /// <summary>
    /// Row model for one circuit; it holds no copies of circuit data apart from the tooltip, so
    /// every getter reflects the element's current state.
    /// </summary>
    public class ElectricalSystemModel : BaseTransactionModel
    {
        /// <summary>
        /// Every getter and setter reads through this circuit; it is assigned in the constructor
        /// after the parameter factories are built.
        /// </summary>
        private ElectricalSystem _electricalSystem;
        /// <summary>
        /// Each model creates its own service, used for ampacity lookups, the current wire size
        /// name and the list of selectable sizes.
        /// </summary>
        private readonly WireAmpacityService _wireAmpacityService = new WireAmpacityService();

        #region ElectricalSystemModel Parameters

        /// <summary>
        /// Each factory is bound to the circuit once and then exposes its parameter through Value;
        /// the DI, DR, DRDI and DPS factories are looked up by shared-parameter GUID.
        /// </summary>
        private readonly ParameterFactory<double> ParameterDIcurrent;
        private readonly ParameterFactory<string> ParameterDItype;
        private readonly ParameterFactory<double> ParameterDIshort;
        private readonly ParameterFactory<int> ParameterDRgroup;
        private readonly ParameterFactory<double> ParameterDRcurrent;
        private readonly ParameterFactory<string> ParameterDRtype;
        private readonly ParameterFactory<double> ParameterDRprotection;
        private readonly ParameterFactory<int> ParameterDRpoles;
        private readonly ParameterFactory<double> ParameterDRDIcurrent;
        private readonly ParameterFactory<string> ParameterDRDItype;
        private readonly ParameterFactory<double> ParameterDRDIshort;
        private readonly ParameterFactory<double> ParameterDPScurrent;
        private readonly ParameterFactory<string> ParameterDPSvoltage;
        private readonly ParameterFactory<string> ParameterDPStype;

        /// <summary>
        /// FCA and FCT are found by parameter name (the property name itself), Delta by a name
        /// taken from the string table.
        /// </summary>
        private readonly ParameterFactory<double> ParameterFCA;
        private readonly ParameterFactory<double> ParameterFCT;
        private readonly ParameterFactory<double> ParameterDelta;

        #endregion

        /// <summary>
        /// Binds all parameter factories to the given circuit and seeds the wire type and tooltip;
        /// electricalSystem must not be null because its Document is read first.
        /// </summary>
        public ElectricalSystemModel(ElectricalSystem electricalSystem)
        {
            SetDocument(electricalSystem.Document);

            ParameterFCA = new ParameterFactory<double>(electricalSystem, nameof(FCA));
            ParameterFCT = new ParameterFactory<double>(electricalSystem, nameof(FCT));
            ParameterDelta = new ParameterDoubleFactory(electricalSystem, StringTable.StringAt802());

            // The GUIDs come from the statically imported Parameters definitions.
            ParameterDIcurrent = new ParameterFactory<double>(electricalSystem, DI_Current.Guid);
            ParameterDItype = new ParameterFactory<string>(electricalSystem, DI_Type.Guid);
            ParameterDIshort = new ParameterFactory<double>(electricalSystem, DI_Short_Circuit.Guid);
            ParameterDRgroup = new ParameterFactory<int>(electricalSystem, DR_Group.Guid);
            ParameterDRcurrent = new ParameterFactory<double>(electricalSystem, DR_Current.Guid);
            ParameterDRtype = new ParameterFactory<string>(electricalSystem, DR_Type.Guid);
            ParameterDRprotection = new ParameterFactory<double>(electricalSystem, DR_Protection.Guid);
            ParameterDRpoles = new ParameterFactory<int>(electricalSystem, DR_Poles.Guid);
            ParameterDRDIcurrent = new ParameterFactory<double>(electricalSystem, DR_DI_Current.Guid);
            ParameterDRDItype = new ParameterFactory<string>(electricalSystem, DR_DI_Type.Guid);
            ParameterDRDIshort = new ParameterFactory<double>(electricalSystem, DR_DI_Short_Circuit.Guid);
            ParameterDPScurrent = new ParameterFactory<double>(electricalSystem, DPS_Current.Guid);
            ParameterDPSvoltage = new ParameterFactory<string>(electricalSystem, DPS_Voltage.Guid);

            ParameterDPStype = new ParameterFactory<string>(electricalSystem, DPS_Type.Guid);

            // Must be set before the WireType assignment below, because the WireType setter reads
            // the current value through _electricalSystem.
            _electricalSystem = electricalSystem;
            WireType = electricalSystem.WireType;
            // The tooltip is taken once from the load name here and kept in its own field
            // afterwards.
            ToolTip = electricalSystem.LoadName;
        }

        #region ElectricalSystem Model

        [DisplayName("Name")]
        [ReadOnly(true)]
        public string Name
        {
            // Read-only; it is re-read after panel and load name edits because the circuit name
            // can change with them.
            get => _electricalSystem.Name;
        }

        [DisplayName("System")]
        [ReadOnly(true)]
        [Browsable(false)]
        public string System
        {
            // Shows the circuit type parameter's display string, falling back to the system type
            // enum name.
            get => GetSystemName();
        }

        [DisplayName("Panel")]
        [Browsable(true)]
        public FamilyInstance Panel
        {
            // Null when the circuit is not connected to any panel.
            get => _electricalSystem.BaseEquipment;
            // Assigning a panel connects the circuit to it and assigning null disconnects it;
            // Name, Phases and Background are notified too because they can change with the panel.
            set
            {
                if (Equals(Panel, value))
                    return;

                var oldPanel = Panel;
                var oldPhases = Phases;
                var oldName = Name;
                var oldBackground = Background;

                // Any exception from connecting or disconnecting is swallowed, so a rejected panel
                // leaves the circuit as it was and the notifications below then report unchanged
                // values.
                try
                {
                    if (value != null)
                    {
                        _electricalSystem.SelectPanel(value);
                    }
                    else
                    {
                        _electricalSystem.DisconnectPanel();
                    }
                }
                catch { }

                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(Name), oldName, Name);
                OnPropertyChanged(nameof(Phases), oldPhases, Phases);
                OnPropertyChanged(nameof(Panel), oldPanel, Panel);
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public IList<FamilyInstance> Panels
        {
            // Re-queried from the document on every read, so newly added equipment appears without
            // rebuilding the model.
            get => GetPanels();
        }

        [DisplayName("PanelName")]
        [Browsable(false)]
        public string PanelName
        {
            // Null when no panel is connected.
            get => _electricalSystem.BaseEquipment?.Name;
            set
            {
                if (string.Equals(PanelName, value))
                    return;

                var oldPanelName = PanelName;
                // This writes the panel name parameter on the connected equipment, so it renames
                // the panel for every circuit fed from it, not just this row.
                ParameterExtensions.SetBuiltInParameterValue(_electricalSystem.BaseEquipment, BuiltInParameter.RBS_ELEC_PANEL_NAME, value);
                OnPropertyChanged(nameof(PanelName), oldPanelName, PanelName);
            }
        }

        [DisplayName("LoadName")]
        [Browsable(true)]
        public string LoadName
        {
            get => _electricalSystem.LoadName;
            set
            {
                if (string.Equals(LoadName, value))
                    return;

                var oldLoadName = LoadName;
                var oldPhases = Phases;
                var oldName = Name;

                // Changing the load name can change the circuit name and the phase label, hence
                // their notifications.
                _electricalSystem.LoadName = value;

                OnPropertyChanged(nameof(Name), oldName, Name);
                OnPropertyChanged(nameof(Phases), oldPhases, Phases);
                OnPropertyChanged(nameof(LoadName), oldLoadName, LoadName);
            }
        }

        [DisplayName("WireType")]
        [Browsable(true)]
        public WireType WireType
        {
            get => _electricalSystem.WireType;
            set
            {
                // A new wire type changes the size, ampacity and so the Iz value and colour, so
                // all of those are notified.
                if (Equals(WireType, value))
                    return;

                var oldWireType = WireType;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                var oldWire = Wire;
                var oldWireSize = WireSize;

                _electricalSystem.WireType = value;

                OnPropertyChanged(nameof(WireSize), oldWireSize, WireSize);
                OnPropertyChanged(nameof(Wire), oldWire, Wire);
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, CurrentWire);
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(WireType), oldWireType, WireType);
            }
        }

        [DisplayName("Current (Ip)")]
        [Browsable(true)]
        public double Current
        {
            // Apparent current rounded to two decimals, e.g. 12.3456 becomes 12.35.
            get => Math.Round(_electricalSystem.ApparentCurrent, 2);
        }

        [DisplayName("FCA")]
        [Browsable(true)]
        [MaxLength(32)]
        public double FCA
        {
            // FCA and FCT are factors that multiply the wire ampacity (Iz) and divide the load
            // current (Ib), so both setters notify CurrentCalc, CurrentWire and Background.
            get => ParameterFCA.Value;
            set
            {
                // Exact double comparison; the setter only skips when the value is bit-for-bit the
                // same.
                if (FCA == value)
                    return;

                var oldFCA = FCA;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                var oldCurrentCalc = CurrentCalc;

                ParameterFCA.Value = value;

                OnPropertyChanged(nameof(CurrentCalc), oldCurrentCalc, CurrentCalc);
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, CurrentWire);
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(FCA), oldFCA, FCA);
            }
        }

        [DisplayName("FCT")]
        [Browsable(true)]
        [MaxLength(32)]
        public double FCT
        {
            get => ParameterFCT.Value;
            set
            {
                if (FCT == value)
                    return;

                var oldFCT = FCT;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                var oldCurrentCalc = CurrentCalc;

                ParameterFCT.Value = value;

                OnPropertyChanged(nameof(CurrentCalc), oldCurrentCalc, CurrentCalc);
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, CurrentWire);
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(FCT), oldFCT, FCT);
            }
        }

        [DisplayName("Ib")]
        [Browsable(false)]
        public double CurrentCalc
        {
            get => GetCalcCurrent();
        }

        /// <summary>
        /// Ib = apparent current / (FCT × FCA), rounded to two decimals; e.g. 20 A with FCT 0.8 and
        /// FCA 1.0 gives 20 / 0.8 = 25.00. With either factor at zero the double division yields
        /// infinity (NaN when the current is also zero) rather than throwing.
        /// </summary>
        private double GetCalcCurrent()
        {
            return Math.Round(_electricalSystem.ApparentCurrent / (FCT * FCA), 2);
        }

        [DisplayName("Rating")]
        [Browsable(false)]
        public double Rating
        {
            // Circuit rating; SetWire writes it with the ampacity of the chosen wire size.
            get => _electricalSystem.Rating;
            set
            {
                if (Rating == value)
                    return;

                var oldRating = Rating;
                var oldWire = Wire;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                var oldCurrentCalc = CurrentCalc;
                var oldWireSize = WireSize;

                // The rating is tied to the wire size and ampacity, so WireSize, Wire, Iz, Ib and
                // Background are notified after the write.
                _electricalSystem.Rating = value;

                OnPropertyChanged(nameof(WireSize), oldWireSize, WireSize);
                OnPropertyChanged(nameof(CurrentCalc), oldCurrentCalc, CurrentCalc);
                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, CurrentWire);
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(Wire), oldWire, Wire);
                OnPropertyChanged(nameof(Rating), oldRating, Rating);
            }
        }

        [DisplayName("Protection (In)")]
        [Browsable(true)]
        public double DIcurrent
        {
            // Protection current In, stored as is; GetBackgroundCurrent compares it with both Iz
            // and Ip.
            get => ParameterDIcurrent.Value;
            set
            {
                if (DIcurrent == value)
                    return;

                var oldDIcurrent = DIcurrent;
                var oldCurrentCalc = CurrentCalc;
                var oldWire = Wire;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;
                var oldRating = Rating;
                var oldWireSize = WireSize;

                // Notifies WireSize, Rating and Wire besides the colour and currents, so rows
                // re-read them after the protection value changes.
                ParameterDIcurrent.Value = value;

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
            get => ParameterDItype.Value;
            set
            {
                if (string.Equals(DItype, value))
                    return;

                var oldDItype = DItype;
                ParameterDItype.Value = value;
                OnPropertyChanged(nameof(DItype), oldDItype, DItype);
            }
        }

        [DisplayName("Short")]
        [MaxLength(40)]
        [Browsable(true)]
        public double DIshort
        {
            // The parameter is stored 1000 times larger than displayed: a stored 6000 reads as 6,
            // and writing 6 stores 6000.
            get => ParameterDIshort.Value / 1000d;
            set
            {
                if (DIshort == value)
                    return;

                var oldDIshort = DIshort;
                ParameterDIshort.Value = value * 1000d;
                OnPropertyChanged(nameof(DIshort), oldDIshort, DIshort);
            }
        }

        [Display(Name = "DR Group", GroupName = "DR")]
        [Browsable(true)]
        public int DRgroup
        {
            get => ParameterDRgroup.Value;
            set
            {
                if (DRgroup == value)
                    return;

                var oldDRgroup = DRgroup;
                ParameterDRgroup.Value = value;
                OnPropertyChanged(nameof(DRgroup), oldDRgroup, DRgroup);
            }
        }

        [Display(Name = "DR Current", GroupName = "DR")]
        [Browsable(true)]
        public double DRcurrent
        {
            get => ParameterDRcurrent.Value;
            set
            {
                if (DRcurrent == value)
                    return;

                var oldDRcurrent = DRcurrent;
                ParameterDRcurrent.Value = value;
                OnPropertyChanged(nameof(DRcurrent), oldDRcurrent, DRcurrent);
            }
        }

        [Display(Name = "DR Type", GroupName = "DR")]
        [Browsable(true)]
        public string DRtype
        {
            get => ParameterDRtype.Value;
            set
            {
                if (string.Equals(DRtype, value))
                    return;

                var oldDRtype = DRtype;
                ParameterDRtype.Value = value;
                OnPropertyChanged(nameof(DRtype), oldDRtype, DRtype);
            }
        }

        [Display(Name = "DR Protection", GroupName = "DR")]
        [Browsable(true)]
        public double DRprotection
        {
            // The reverse of the short-circuit scaling: a stored 0.03 reads as 30, and writing 30
            // stores 0.03.
            get => ParameterDRprotection.Value * 1000d;
            set
            {
                if (DRprotection == value)
                    return;

                var oldDRprotection = DRprotection;
                ParameterDRprotection.Value = value / 1000d;
                OnPropertyChanged(nameof(DRprotection), oldDRprotection, DRprotection);
            }
        }

        /// <summary>
        /// Marked read-only for the property grid, but the setter remains usable from code.
        /// </summary>
        [Display(Name = "DR Poles", GroupName = "DR")]
        [Browsable(true)]
        [ReadOnly(true)]
        public int DRpoles
        {
            get => ParameterDRpoles.Value;
            set
            {
                if (DRpoles == value)
                    return;

                var oldDRpoles = DRpoles;
                ParameterDRpoles.Value = value;
                OnPropertyChanged(nameof(DRpoles), oldDRpoles, DRpoles);
            }
        }

        [Display(Name = "DR DI Current", GroupName = "DRDI")]
        [Browsable(true)]
        public double DRDIcurrent
        {
            get => ParameterDRDIcurrent.Value;
            set
            {
                if (DRDIcurrent == value)
                    return;

                var oldDRDIcurrent = DRDIcurrent;
                ParameterDRDIcurrent.Value = value;
                OnPropertyChanged(nameof(DRDIcurrent), oldDRDIcurrent, DRDIcurrent);
            }
        }

        [Display(Name = "DR DI Type", GroupName = "DRDI")]
        [Browsable(true)]
        public string DRDItype
        {
            get => ParameterDRDItype.Value;
            set
            {
                if (string.Equals(DRDItype, value))
                    return;

                var oldDRDItype = DRDItype;
                ParameterDRDItype.Value = value;
                OnPropertyChanged(nameof(DRDItype), oldDRDItype, DRDItype);
            }
        }

        [Display(Name = "DR DI Short", GroupName = "DRDI")]
        [Browsable(true)]
        public double DRDIshort
        {
            // Same ×1000 storage as DIshort: stored 10000 reads as 10.
            get => ParameterDRDIshort.Value / 1000d;
            set
            {
                if (DRDIshort == value)
                    return;

                var oldDRDIshort = DRDIshort;
                ParameterDRDIshort.Value = value * 1000d;
                OnPropertyChanged(nameof(DRDIshort), oldDRDIshort, DRDIshort);
            }
        }

        [Display(Name = "DPS Current", GroupName = "DPS")]
        [Browsable(true)]
        public double DPScurrent
        {
            // Stored value divided by 1000 for display and multiplied back by 1000 on write.
            get => ParameterDPScurrent.Value / 1000d;
            set
            {
                if (DPScurrent == value)
                    return;

                var oldDPScurrent = DPScurrent;
                ParameterDPScurrent.Value = value * 1000d;
                OnPropertyChanged(nameof(DPScurrent), oldDPScurrent, DPScurrent);
            }
        }

        [Display(Name = "DPS Voltage", GroupName = "DPS")]
        [Browsable(true)]
        public string DPSvoltage
        {
            get => ParameterDPSvoltage.Value;
            set
            {
                if (string.Equals(DPSvoltage, value))
                    return;

                var oldDPSvoltage = DPSvoltage;
                ParameterDPSvoltage.Value = value;
                OnPropertyChanged(nameof(DPSvoltage), oldDPSvoltage, DPSvoltage);
            }
        }

        [Display(Name = "DPS Type", GroupName = "DPS")]
        [Browsable(true)]
        public string DPStype
        {
            get => ParameterDPStype.Value;
            set
            {
                if (string.Equals(DPStype, value))
                    return;

                var oldDPStype = DPStype;
                ParameterDPStype.Value = value;
                OnPropertyChanged(nameof(DPStype), oldDPStype, DPStype);
            }
        }

        [DisplayName("Iz")]
        [Browsable(true)]
        public double CurrentWire
        {
            get => GetCurrentWire();
        }

        private double GetCurrentWire()
        {
            // Iz = ampacity from the service × FCT × FCA, rounded to two decimals; e.g. 32 A with
            // FCT 0.8 and FCA 0.9 gives 32 × 0.72 = 23.04.
            return Math.Round(_wireAmpacityService.GetWireAmpacity(_electricalSystem, true) * (FCT * FCA), 2);
        }

        [DisplayName("VD")]
        [Display(Name = "Δ", GroupName = "VD")]
        [Browsable(true)]
        private string Delta
        {
            // The parameter value is formatted with a format string from the string table.
            get => ParameterDelta.Value.ToString(StringTable.StringAt820());
        }

        #endregion

        #region Wire Model

        [DisplayName("Wire")]
        [Browsable(true)]
        public WireModel Wire
        {
            // Each read builds a new WireModel from the circuit's current size name.
            get => GetWire();
            set
            {
                if (Equals(Wire, value))
                    return;

                var oldWire = Wire;
                var oldRating = Rating;
                var oldBackground = Background;
                var oldCurrentWire = CurrentWire;

                // SetWire goes through the Rating setter, which raises its own notifications; the
                // ones below then follow with the values captured before the change.
                SetWire(value);

                OnPropertyChanged(nameof(CurrentWire), oldCurrentWire, CurrentWire);
                OnPropertyChanged(nameof(Background), oldBackground, Background);
                OnPropertyChanged(nameof(Rating), oldRating, Rating);
                OnPropertyChanged(nameof(Wire), oldWire, Wire);
            }
        }

        [Browsable(false)]
        public IList<WireModel> Wires
        {
            get => GetWires();
        }

        /// <summary>
        /// Asks the service for the hot wire size or cable size name of the circuit and wraps it;
        /// the result is never null.
        /// </summary>
        private WireModel GetWire()
        {
            string name = _wireAmpacityService.GetWireSizeHotOrCableSizeName(_electricalSystem);

            return new WireModel { Name = name };
        }

        /// <summary>
        /// Sets the rating to the ampacity the service reports for the chosen size name; wireModel
        /// must not be null because its Name is read directly.
        /// </summary>
        private void SetWire(WireModel wireModel)
        {
            var name = wireModel.Name;

            Rating = _wireAmpacityService.GetWireAmpacity(_electricalSystem, name);
        }

        /// <summary>
        /// One WireModel per size name returned by the service, in the service's order.
        /// </summary>
        private IList<WireModel> GetWires()
        {
            var wires = _wireAmpacityService.GetWireSizeHots(_electricalSystem);
            return wires.Select(e => new WireModel
            {
                Name = e,
            }).ToList();
        }

        #endregion

        [DisplayName("WireSize")]
        [Browsable(false)]
        private string WireSize
        {
            // Size text as the circuit reports it; notified from the wire type, rating and
            // protection setters.
            get => _electricalSystem.WireSizeString;
        }


        [DisplayName("ABC")]
        [Browsable(true)]
        [MaxLength(32)]
        public string Phases
        {
            // Phase label computed by the extension from the circuit on each read.
            get => ElectricalSystemExtensions.GetPhaseLabel(_electricalSystem);
        }


        [DisplayName("Length")]
        [Browsable(false)]
        private string Length
        {
            get => GetLength();
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public IList<WireType> WireTypes
        {
            // All wire types defined in the document's electrical settings.
            get => WireElectricalExtensions.GetWireTypes(_electricalSystem.Document.Settings.ElectricalSetting);
        }

        [ReadOnly(true)]
        [Browsable(false)]
        public string ToolTip
        {
            get => _ToolTip;
            set
            {
                // Only raises a notification when the text actually changes.
                if (string.Equals(_ToolTip, value))
                    return;

                var oldToolTip = ToolTip;
                _ToolTip = value;
                OnPropertyChanged(nameof(ToolTip), oldToolTip, ToolTip);
            }
        }

        private string _ToolTip;

        [ReadOnly(true)]
        [Browsable(false)]
        public string Background
        {
            get => GetBackgroundCurrent();
        }

        /// <summary>
        /// Checks are ordered: if Iz is below In the row gets (255,0,0); otherwise if In is below
        /// Ip it gets (200,0,0); otherwise the panel colour. E.g. Iz 23.04 with In 25 hits the
        /// first case; Iz 30, In 16, Ip 20 hits the second.
        /// </summary>
        private string GetBackgroundCurrent()
        {
            if (CurrentWire < DIcurrent)
                return GetColor(255, 0, 0);

            if (DIcurrent < Current)
                return GetColor(200, 0, 0);

            return GetColorSystem();
        }

        /// <summary>
        /// Electrical equipment instances whose part type is panelboard, transformer, switchboard
        /// or other panel and whose distribution system parameter exists and points to an element.
        /// </summary>
        private List<FamilyInstance> GetPanels()
        {
            var partTypes = new List<PartType>
            {
                PartType.PanelBoard,
                PartType.Transformer,
                PartType.SwitchBoard,
                PartType.OtherPanel,
            };

            return new FilteredElementCollector(_electricalSystem.Document)
                .OfCategory(BuiltInCategory.OST_ElectricalEquipment)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .Where(e => partTypes.Contains(PartTypeResolver.GetPartType(e)))
                .Where(e =>
                {
                    var parameter = e.get_Parameter(BuiltInParameter.RBS_FAMILY_CONTENT_DISTRIBUTION_SYSTEM);
                    // Equipment without a distribution system assigned is left out.
                    return parameter != null && parameter.AsElementId() != ElementId.InvalidElementId;
                })
                .ToList();
        }

        /// <summary>
        /// The internal length is multiplied by the document's unit factor; if that conversion
        /// throws, the unconverted value is formatted instead.
        /// </summary>
        private string GetLength()
        {
            double length = _electricalSystem.Length;
            var document = _electricalSystem.Document;
            try
            {
                length *= UtilUnits.UnitsConvertFactorLength(document);
            }
            catch { }
            return string.Format(StringTable.StringAt800(), length);
        }

        private string GetSystemName()
        {
            // Prefers the circuit type parameter's display string when the parameter exists.
            var parameter = _electricalSystem.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_TYPE);
            if (parameter != null)
                return parameter.AsValueString();

            return _electricalSystem.SystemType.ToString();
        }

        /// <summary>
        /// Gives each panel an evenly spaced hue by its position in Panels: with 4 panels the step
        /// is 90, so indices 0–3 get hues 0, 90, 180 and 270. The order therefore follows the
        /// collector's order of the equipment.
        /// </summary>
        private string GetColorSystem()
        {
            var panels = Panels;
            double step = 360d / panels.Count;
            for (int i = 0; i < panels.Count; i++)
            {
                // A circuit without a panel (Panel null) or with a panel outside the list matches
                // nothing and falls through to the four-argument grey-white colour.
                if (panels[i].Id == Panel?.Id)
                    return GetColor(step * i, 32);
            }
            // With an empty panel list the step is infinity but the loop never runs, so this line
            // is reached.
            return GetColor(255, 255, 255, 64);
        }

        /// <summary>
        /// Used only for the per-panel hues; passes alpha, hue, 1 and 0.8 to setHsl on a default
        /// colour and converts the result to text. The three- and four-argument calls elsewhere
        /// bind to the byte overload below.
        /// </summary>
        private string GetColor(double hue, int alpha = 32)
        {
            return ColorExtension.toHex(ColorExtension.setHsl(default(global::System.Drawing.Color), alpha, hue, 1d, 0.8));
        }

        /// <summary>
        /// Builds the colour text from alpha, red, green and blue in that order, using a
        /// string-table format.
        /// </summary>
        private string GetColor(byte red, byte green, byte blue, byte alpha = 64)
        {
            // Each byte is formatted with a table format; a single-character result goes through a
            // second format so every channel has the same width, longer results are used
            // unchanged.
            string ToHex(byte value)
            {
                var hex = value.ToString(StringTable.Text296());
                return hex.Length == 1 ? string.Format(StringTable.Text297(), hex) : hex;
            }

            return string.Format(StringTable.Text295(), ToHex(alpha), ToHex(red), ToHex(green), ToHex(blue));
        }

        public override string ToString()
        {
            // Combines the panel name (null when unconnected) and the circuit name through a
            // string-table format.
            return string.Format(StringTable.StringAt801(), PanelName, Name);
        }

        /// <summary>
        /// Carries only a size name; it has no equality override, so two instances with the same
        /// name are still different objects.
        /// </summary>
        public class WireModel
        {
            public string Name { get; set; }
        }
    }
}
