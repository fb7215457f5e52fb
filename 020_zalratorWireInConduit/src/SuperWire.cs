/*
 * Wraps one circuit element together with the ids of the wire segments drawn for it, and derives
 * display names, size and tag text, wire-type properties, colour and total length from them. The
 * constructor resolves the ElectricalSystem once, and most getters read from it, returning "" or 0
 * when it is null. Length() recomputes the summed segment length and caches it, and LengthString,
 * Description and ToString only read that cache, so call Length() first to get a current value.
 * ToString caches its whole text until ResetString clears it, which Update does after copying
 * another wire's state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    public partial class SuperWire
    {
        public Element Circuit { get; set; }
        /// <summary>
        /// Segment ids whose LocationCurve lengths NewLength sums; AddElements keeps the list free
        /// of duplicates.
        /// </summary>
        public List<ElementId> ElementIds { get; set; } = new List<ElementId>();
        public ElectricalSystem ElectricalSystem { get; set; }
        public SuperWireType Type { get; set; }
        public int Phase { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays null until assigned; it appears only in
        /// Description and ToString.
        /// </summary>
        public string PhaseLabel { get; set; }

        /// <summary>
        /// Copies every field, including the cached length, then clears the cached ToString text so
        /// the next call rebuilds it. The ElementIds list is assigned by reference, so both
        /// instances share and mutate the same list afterwards.
        /// </summary>
        public void Update(SuperWire superWire)
        {
            this.Circuit = superWire.Circuit;
            this.ElementIds = superWire.ElementIds;
            this.ElectricalSystem = superWire.ElectricalSystem;
            this.Type = superWire.Type;
            this.Phase = superWire.Phase;
            this.PhaseLabel = superWire.PhaseLabel;
            this.length = superWire.length;
            this.ResetString();
        }

        /// <summary>
        /// Matches on circuit id, type and phase only, ignoring segments and length; both Circuit
        /// values must be non-null or this throws.
        /// </summary>
        public bool Similar(SuperWire superWire)
        {
            return this.Circuit.Id == superWire.Circuit.Id && this.Type == superWire.Type && this.Phase == superWire.Phase;
        }

        /// <summary>
        /// An empty string means the text has not been built yet; ToString fills it and ResetString
        /// empties it.
        /// </summary>
        private string _toString { get; set; } = "";

        /// <summary>
        /// The ElectricalSystem is resolved only here, so assigning Circuit later leaves it stale
        /// unless Update copies a new one.
        /// </summary>
        public SuperWire(Element circuit, SuperWireType type = SuperWireType.Null, int phase = 0)
        {
            this.Circuit = circuit;
            this.Type = type;
            this.ElectricalSystem = SetElectricalSystem();
            this.Phase = phase;
        }

        /// <summary>
        /// Each id is checked before it is added, so repeats inside the input are skipped as well
        /// as ids already held; List.Contains is a linear scan.
        /// </summary>
        public void AddElements(IList<ElementId> elementIds)
        {
            foreach (var elementId in elementIds)
                if (!Contains(elementId))
                    ElementIds.Add(elementId);
        }
        public void AddElements(IList<Element> elements)
        {
            foreach (var element in elements)
                if (!Contains(element.Id))
                    ElementIds.Add(element.Id);
        }
        public bool Contains(ElementId elementId)
        {
            return ElementIds.Contains(elementId);
        }
        /// <summary>
        /// ElectricalSystem derives from MEPSystem, so the direct cast is tried first; any other
        /// MEPSystem falls back to the first entry returned by GetElectricalSystem on its base
        /// equipment, and everything else yields null.
        /// </summary>
        private ElectricalSystem SetElectricalSystem()
        {
            var elSystem = this.Circuit as ElectricalSystem;
            if (elSystem != null)
                return elSystem;

            var mepSystem = this.Circuit as MEPSystem;
            if (mepSystem != null)
            {
                var baseEquipment = mepSystem.BaseEquipment;
                if (baseEquipment != null)
                {
                    var elSystems = baseEquipment.GetElectricalSystem();
                    if (elSystems.Count > 0)
                    {
                        var es = elSystems.First();
                        if (es != null) return es;
                    }
                }
            }
            return null;
        }

        public bool IsTypeElectrical()
        {
            return SuperWireTypeUtil.IsTypeElectrical(this.Type);
        }

        public bool IsTypeData()
        {
            return SuperWireTypeUtil.IsTypeData(this.Type);
        }

        public bool IsTypeNull()
        {
            return SuperWireTypeUtil.IsTypeNull(this.Type);
        }

        public bool IsTypeNeutral()
        {
            return SuperWireTypeUtil.IsTypeNeutral(this.Type);
        }

        public bool IsTypeGround()
        {
            return SuperWireTypeUtil.IsTypeGround(this.Type);
        }

        public bool IsTypeReturn()
        {
            return SuperWireTypeUtil.IsTypeReturn(this.Type);
        }

        /// <summary>
        /// The raw name from _GetName has spaces replaced with dashes, and then disallowed
        /// characters removed.
        /// </summary>
        public string GetName(bool AddSwitch = true)
        {
            return UtilString.RemoveNotAllowCharacter(UtilString.ReplaceSpaceWithDash(_GetName(AddSwitch), replace: "-"));
        }

        /// <summary>
        /// When the circuit feeds exactly one element whose fixture tag parameter equals its name,
        /// that element name is returned without the circuit number; otherwise the system name gets
        /// the SwitchIdName text appended with no separator. This returns "" when there is no
        /// ElectricalSystem.
        /// </summary>
        private string _GetName(bool AddSwitch = true)
        {
            if (ElectricalSystem != null)
            {
                var electricalElements = ElectricalSystem.GetElectricalElements();
                if (electricalElements.Count == 1)
                {
                    var elec = electricalElements.First();

                    var p = elec.get_Parameter(BuiltInParameter.RBS_ELEC_FIXTURE_TAG);

                    if (p != null && p.AsString() == elec.Name)
                        return elec.Name;
                }

                var name = ElectricalSystem.Name;
                if (AddSwitch)
                    name += SwitchIdName();
                return name;
            }
            return "";
        }
        public int GetStartSlot()
        {
            if (ElectricalSystem != null)
                return ElectricalSystem.StartSlot;
            return 0;
        }

        public string NameReturn(bool OnlySwitch = false)
        {
            if (OnlySwitch)
            {
                return SwitchIdName();
            }

            return GetName();
        }

        /// <summary>
        /// Reads the circuit-number parameter straight from Circuit rather than from the resolved
        /// ElectricalSystem, and returns "" for non-MEP elements or an unset parameter.
        /// </summary>
        public string SwitchIdName()
        {
            var mepSystem = this.Circuit as MEPSystem;
            if (mepSystem != null)
            {
                var p = mepSystem.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_NUMBER);
                if (p != null && p.HasValue)
                {
                    return UtilString.ReplaceSpaceWithDash(p.AsString(), replace: "-");
                }
            }

            return "";
        }

        public string GetPanelName()
        {
            if (ElectricalSystem != null)
            {
                return ElectricalSystem.PanelName;
            }
            return "";
        }

        /// <summary>
        /// For an ElectricalSystem this is its SystemType enum name; for any other MEPSystem it is
        /// the category name.
        /// </summary>
        public string TypeName()
        {
            var elSystem = this.Circuit as ElectricalSystem;
            if (elSystem != null)
            {
                var systemType = elSystem.SystemType;
                return systemType.ToString();
            }

            var mepSystem = this.Circuit as MEPSystem;
            if (mepSystem != null)
            {
                return mepSystem.Category.Name;
            }
            return "";
        }

        public Color GetColor()
        {
            return SuperWireTypeUtil.GetColor(this.Type);
        }

        public string SizeNameString()
        {
            return SuperWireTypeUtil.SizeNameString(this.Type, ElectricalSystem);
        }

        public double SizeNameCompare()
        {
            return SizeNameString().ToDouble();
        }

        /// <summary>
        /// Non-electrical types return SuperWireTypeUtil.SizeName unchanged. For electrical types,
        /// an empty size is returned at once, a size equal to the document's default tag value is
        /// blanked, and any other size is wrapped in the configured prefix and suffix. With prefix
        /// "(", suffix ")" and size "4" this gives "(4)".
        /// </summary>
        public string SizeName(bool addTagMaterial = true)
        {
            string _size = "";
            if (ElectricalSystem != null)
            {
                _size = SuperWireTypeUtil.SizeName(Type, ElectricalSystem);
                if (IsTypeElectrical())
                {
                    var size = _size;
                    if (string.IsNullOrWhiteSpace(size))
                        return size;

                    var doc = Circuit.Document;
                    var _default = Revit.Core.GlobalSetting.GlobalSettingConfig.WireTag.Default(doc);
                    var _preffix = Revit.Core.GlobalSetting.GlobalSettingConfig.WireTag.Preffix(doc);
                    var _suffix = Revit.Core.GlobalSetting.GlobalSettingConfig.WireTag.Suffix(doc);

                    if (size == _default)
                        _size = "";
                    else
                        _size = (_preffix + size + _suffix);

                    if (addTagMaterial)
                        _size = AddTagMaterialName(_size);
                }
            }
            return _size;
        }
        /// <summary>
        /// Joins with "--" only when both parts are non-empty: "(4)" and "Cu" give "(4)--Cu", while
        /// "" and "Cu" give "Cu".
        /// </summary>
        public string AddTagMaterialName(string size)
        {
            var materialName = TagMaterialName();
            if (materialName != "")
            {
                if (size != "") size += "--";
                size += materialName;
            }
            return size;
        }

        public string TagMaterialName()
        {
            string title = "";
            // The type pattern also skips a null wire type.
            if (ElectricalSystem.WireType is WireType wireType)
            {
                var materialName = wireType.TagMaterialNameParameter();
                title = UtilString.RemoveNotAllowCharacter(UtilString.ReplaceSpaceWithDash(materialName, replace: "-"));
            }
            return title;
        }

        /// <summary>
        /// True when the circuit has no wire type assigned.
        /// </summary>
        public bool IsWireTypeNeutralRequired()
        {
            var wireType = ElectricalSystem.WireType;
            return wireType == null || wireType.NeutralRequired;
        }

        public string TagName()
        {
            return SuperWireTypeUtil.TagName(this.Type);
        }

        /// <summary>
        /// Falls back to insulation only when the description is exactly "", unlike
        /// WireTypeDescription, which treats whitespace as empty and falls back to the type name.
        /// </summary>
        public string WireType()
        {
            string _wireType = "";

            if (ElectricalSystem != null)
            {
                var wireType = ElectricalSystem.WireType;
                if (wireType != null)
                {
                    _wireType = wireType.DescriptionParameter();
                    if (_wireType == "")
                        _wireType = wireType.InsulationParameterAsString();
                }
            }

            return _wireType;
        }

        public string WireTypeName()
        {
            string _wireType = "";

            if (ElectricalSystem != null)
            {
                var wireType = ElectricalSystem.WireType;
                if (wireType != null)
                {
                    _wireType = wireType.Name;
                }
            }

            return _wireType;
        }

        public string WireTypeComments()
        {
            string _wireType = "";

            if (ElectricalSystem != null)
            {
                var wireType = ElectricalSystem.WireType;
                if (wireType != null)
                {
                    _wireType = wireType.TypeCommentsParameter();
                }
            }

            return _wireType;
        }

        public string WireTypeDescription()
        {
            string _wireType = "";

            if (ElectricalSystem != null)
            {
                var wireType = ElectricalSystem.WireType;
                if (wireType != null)
                {
                    _wireType = wireType.DescriptionParameter();
                    if (_wireType.Trim().Length == 0)
                    {
                        _wireType = wireType.Name;
                    }
                }
            }

            return _wireType;
        }

        public string WireTypeInsulation()
        {
            string _insulation = "";

            if (ElectricalSystem != null)
            {
                var wireType = ElectricalSystem.WireType;
                if (wireType != null)
                {
                    _insulation = wireType.InsulationParameterAsString();
                }
            }

            return _insulation;
        }

        public string WireTypeManufacturer()
        {
            string _manufacturer = "";

            if (ElectricalSystem != null)
            {
                var wireType = ElectricalSystem.WireType;
                if (wireType != null)
                {
                    _manufacturer = wireType.ManufacturerParameter();
                }
            }

            return _manufacturer;
        }

        public double WireTypeCost()
        {
            double _cost = 0;

            if (ElectricalSystem != null)
            {
                var wireType = ElectricalSystem.WireType;
                if (wireType != null)
                {
                    _cost = wireType.CostParameter();
                }
            }

            return _cost;
        }

        /// <summary>
        /// Starts at 1 and keeps 1 if there is no system or if reading RunsNumber throws, since
        /// every exception is swallowed.
        /// </summary>
        public int GetRunsNumber()
        {
            int number = 1;

            if (ElectricalSystem != null)
            {
                try
                {
                    number = ElectricalSystem.RunsNumber;
                }
                catch { }
            }

            return number;
        }

        /// <summary>
        /// Uses the cached length without recomputing it, divides the FootToMm result by 1000, and
        /// formats it with two decimals and a literal m, so 3048 becomes "3.05m".
        /// </summary>
        public string LengthString()
        {
            var length = this.length.FootToMm() / 1000.0;
            return length.ToString("0.00m");
        }

        /// <summary>
        /// Holds 0 until Length() runs or Update copies a value in.
        /// </summary>
        private double length { get; set; }

        public double Length()
        {
            length = NewLength();
            return length;
        }

        /// <summary>
        /// Sums the curve lengths of segments that still exist and have a LocationCurve; missing
        /// ids and point-located elements add nothing, and it returns 0 when Circuit or its
        /// document is null.
        /// </summary>
        private double NewLength()
        {
            var document = Circuit?.Document;
            return document == null ? 0 : ElementIds
                .Select(id => document.GetElement(id)?.Location)
                .OfType<LocationCurve>()
                .Sum(location => location.Curve.Length);
        }

        public string Name
        {
            get
            {
                return GetPanelName() + " - " + GetName();
            }
        }

        public string Description
        {
            get
            {
                // The embedded newline splits the size from the phase, length and wire type when
                // this is displayed.
                return $"[{SizeNameString()} \n{PhaseLabel} - {LengthString()} - {WireType()}]";
            }
        }

        public System.Windows.Media.Color MediaColor
        {
            get
            {
                var color = GetColor();
                // Copies the RGB channels of the type colour and forces full opacity.
                return new System.Windows.Media.Color() { R = color.Red, B = color.Blue, G = color.Green, A = 255 };
            }
        }

        public void ResetString()
        {
            _toString = "";
        }

        public override string ToString()
        {
            // Built once and then reused, so later field changes or new Length() results are not
            // shown until ResetString or Update clears the cache.
            if (_toString == "")
                _toString = $"{GetPanelName()} - {GetName()} - [{SizeNameString()} - {Type} {PhaseLabel} - {LengthString()} - {WireType()}]";
            return _toString;
        }

    }
}
