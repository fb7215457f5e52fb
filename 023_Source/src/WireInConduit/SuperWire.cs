/*
 * Wraps one Revit circuit element as a wire run and builds the labels, sizes and wire-type details
 * shown for it. The constructor resolves the ElectricalSystem from the circuit once, and almost
 * every text getter reads from that cached system, falling back to an empty string, zero or one
 * when it is null. Element ids gathered through AddElements, the phase data and the length make up
 * the rest of the state. ToString assembles those pieces into one cached summary that Update
 * clears.
 */
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using CircuitParameterHelpers;
using Resources;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit;

public partial class SuperWire
{
    public List<ElementId> ElementIds { get => elementIds; set => elementIds = value; }
    public Element Circuit { get => circuit; set => circuit = value; }
    public ElectricalSystem ElectricalSystem { get => electricalSystem; set => electricalSystem = value; }
    public SuperWireType Type { get => type; set => type = value; }
    public int Phase { get => phase; set => phase = value; }
    public string PhaseLabel { get => phaseLabel; set => phaseLabel = value; }

    /// <summary>
    /// Holds distinct element ids; AddElements skips any id already present, so each id appears
    /// once when added through it.
    /// </summary>
    List<ElementId> elementIds = new List<ElementId>();
    private Element circuit;
    private ElectricalSystem electricalSystem;
    private SuperWireType type;
    private int phase;
    private string phaseLabel;
    private double length;
    /// <summary>
    /// Cache for ToString; an empty value means "not built yet".
    /// </summary>
    string _string = string.Empty;

    public SuperWire(Element circuit, SuperWireType type = SuperWireType.Null, int phase = 0)
    {
        Circuit = circuit;
        Type = type;
        // Must run after Circuit is assigned, because GetElectricalSystem reads Circuit.
        ElectricalSystem = GetElectricalSystem();
        Phase = phase;
    }

    /// <summary>
    /// Copies every value, including the length and phase label, then clears the ToString cache so
    /// the next call reflects the new values. ElementIds is assigned by reference, so both objects
    /// afterwards share one list and an AddElements call on either changes both.
    /// </summary>
    public void Update(SuperWire superWire)
    {
        Circuit = superWire.Circuit;
        ElementIds = superWire.ElementIds;
        ElectricalSystem = superWire.ElectricalSystem;
        Type = superWire.Type;
        Phase = superWire.Phase;
        PhaseLabel = superWire.PhaseLabel;
        LengthValue = superWire.LengthValue;

        ResetString();
    }

    /// <summary>
    /// Two wires match on circuit id, type and phase only; element ids, phase label and length are
    /// ignored. Both Circuit values must be non-null.
    /// </summary>
    public bool Similar(SuperWire superWire)
    {
        return Circuit.Id == superWire.Circuit.Id &&
            Type == superWire.Type &&
            Phase == superWire.Phase;
    }

    public void AddElements(IList<ElementId> elementIds)
    {
        foreach (var elementId in elementIds)
        {
            if (!Contains(elementId))
            {
                ElementIds.Add(elementId);
            }
        }
    }

    public void AddElements(IList<Element> elements)
    {
        foreach (var item in elements)
        {
            if (!Contains(item.Id))
            {
                ElementIds.Add(item.Id);
            }
        }
    }

    public bool Contains(ElementId elementId)
    {
        return ElementIds.Contains(elementId);
    }

    /// <summary>
    /// ElectricalSystem is tested first because it is itself an MEPSystem; with the checks swapped,
    /// a plain circuit would be looked up through its base equipment. For any other MEPSystem, the
    /// first electrical system found on its base equipment family instance is used. A null circuit,
    /// non-family equipment or no systems yields null.
    /// </summary>
    ElectricalSystem GetElectricalSystem()
    {
        if (Circuit is ElectricalSystem electricalSystem)
        {
            return electricalSystem;
        }

        if (Circuit is MEPSystem MEPSystem)
        {
            if (MEPSystem.BaseEquipment is FamilyInstance familyInstance)
            {
                var systems = ElectricalSystemExtensions.GetElectricalSystemsOfElement(familyInstance);
                if (systems.Count > 0)
                {
                    if (systems.First() is ElectricalSystem instanceElectricalSystem)
                    {
                        return instanceElectricalSystem;
                    }
                }
            }
        }

        return null;
    }

    public bool IsTypeElectrical()
    {
        return SuperWireTypeUtil.IsTypeElectrical(Type);
    }

    public bool IsTypeData()
    {
        return SuperWireTypeUtil.IsTypeData(Type);
    }

    public bool IsTypeNull()
    {
        return SuperWireTypeUtil.IsTypeNull(Type);
    }

    public bool IsTypeNeutral()
    {
        return SuperWireTypeUtil.IsTypeNeutral(Type);
    }

    public bool IsTypeGround()
    {
        return SuperWireTypeUtil.IsTypeGround(Type);
    }

    public bool IsTypeReturn()
    {
        return SuperWireTypeUtil.IsTypeReturn(Type);
    }

    /// <summary>
    /// Takes the system name plus the switch id, replaces spaces, then strips forbidden characters,
    /// so the result can be used as a name.
    /// </summary>
    public string GetName(bool AddSwitch = true)
    {
        return StringExtensions.RemoveForbiddenChars(StringExtensions.ReplaceSpaces(GetName0(AddSwitch), StringTable.Text97()));
    }

    string GetName0(bool AddSwitch = true)
    {
        if (ElectricalSystem != null)
        {
            string name = ElectricalSystem.Name;
            if (AddSwitch)
            {
                name += SwitchIdName();
            }
            return name;
        }
        return string.Empty;
    }

    public int GetStartSlot()
    {
        if (ElectricalSystem != null)
        {
            return ElectricalSystem.StartSlot;
        }
        return 0;
    }

    /// <summary>
    /// With OnlySwitch the switch id comes back with its spaces replaced but without the
    /// forbidden-character removal that GetName applies.
    /// </summary>
    public string NameReturn(bool OnlySwitch = false)
    {
        if (OnlySwitch)
        {
            return SwitchIdName();
        }
        return GetName();
    }

    /// <summary>
    /// Returns empty when the circuit is not an MEPSystem or the switch id parameter is missing or
    /// unset.
    /// </summary>
    public string SwitchIdName()
    {
        if (Circuit is MEPSystem MEPSystem)
        {
            var param = MEPSystem.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_SWITCH_ID);
            if (param != null && param.HasValue)
            {
                return StringExtensions.ReplaceSpaces(param.AsString(), StringTable.Text97());
            }
        }
        return string.Empty;
    }

    public string GetPanelName()
    {
        if (ElectricalSystem != null)
        {
            return ElectricalSystem.PanelName;
        }
        return string.Empty;
    }

    public string TypeName()
    {
        if (Circuit is ElectricalSystem electricalSystem)
        {
            var type = electricalSystem.SystemType;
            return type.ToString();
        }
        if (Circuit is MEPSystem MEPSystem)
        {
            return MEPSystem.Category.Name;
        }
        return string.Empty;
    }

    public Color GetColor()
    {
        return SuperWireTypeUtil.GetColor(Type);
    }

    public string SizeNameString()
    {
        return SuperWireTypeUtil.SizeNameString(Type, ElectricalSystem);
    }

    /// <summary>
    /// Returns the number at the start of SizeNameString, for numeric rather than text comparison.
    /// </summary>
    public double SizeNameCompare()
    {
        return StringExtensions.ParseLeadingDouble(SizeNameString());
    }

    public string NoneCableSizeName => StringTable.Text98();

    /// <summary>
    /// For electrical types, a non-blank size is wrapped with the document's tag prefix and suffix
    /// unless it equals the tag default, which blanks it. With prefix "P", suffix "S" and size
    /// "12", the result is "P12S", then "P12S-M" if the material tag is "M". A blank size returns
    /// NoneCableSizeName with no material added. Other types return the raw size, and a missing
    /// system returns empty.
    /// </summary>
    public string SizeName(bool addTagMaterial = true)
    {
        string text = string.Empty;

        if (ElectricalSystem != null)
        {
            text = SuperWireTypeUtil.SizeName(Type, ElectricalSystem);

            if (IsTypeElectrical())
            {
                string textTmp = text;
                if (!string.IsNullOrWhiteSpace(textTmp))
                {
                    Document document = Circuit.Document;
                    string param = ParameterInitializer.TagSettingAccess.GetTagDefault(document);
                    string param2 = ParameterInitializer.TagSettingAccess.GetTagPrefix(document);
                    string param3 = ParameterInitializer.TagSettingAccess.GetTagSuffix(document);
                    if (textTmp == param)
                    {
                        text = string.Empty;
                    }
                    else
                    {
                        text = param2 + textTmp + param3;
                    }

                    if (addTagMaterial)
                    {
                        text = AddTagMaterialName(text);
                    }
                }
                else
                {
                    return NoneCableSizeName;
                }
            }
        }

        return text;
    }

    /// <summary>
    /// Adds the dash only when both parts are non-empty: ("", "M") gives "M", ("P12S", "M") gives
    /// "P12S-M", and ("P12S", "") stays "P12S".
    /// </summary>
    public string AddTagMaterialName(string size)
    {
        var tag = TagMaterialName();
        if (tag != string.Empty)
        {
            if (size != string.Empty)
            {
                size += "-";
            }
            size += tag;
        }
        return size;
    }

    /// <summary>
    /// Unlike the other wire-type getters, this reads ElectricalSystem without a null check, so the
    /// caller must ensure it is set.
    /// </summary>
    public string TagMaterialName()
    {
        string text = string.Empty;
        var wireType = ElectricalSystem.WireType;
        if (wireType != null)
        {
            text = StringExtensions.RemoveForbiddenChars(StringExtensions.ReplaceSpaces(wireType.TagMaterialNameParameter(), StringTable.Text97()));
        }
        return text;
    }

    [Obsolete("This does not work with Revit 2026 and was used for Data Wire.")]
    public bool IsWireTypeNeutralRequired()
    {
        var wireType = ElectricalSystem.WireType;
        if (wireType == null)
        {
            return true;
        }
        return wireType.NeutralRequired;
    }

    public string TagName()
    {
        return SuperWireTypeUtil.TagName(Type);
    }

    /// <summary>
    /// Falls back to the insulation display only when the description is exactly empty, whereas
    /// WireTypeDescription treats whitespace as empty and falls back to the type name.
    /// </summary>
    public string WireType()
    {
        string text = string.Empty;
        if (ElectricalSystem != null)
        {
            var wireType = ElectricalSystem.WireType;
            if (wireType != null)
            {
                text = WireTypeExtensions.GetWireTypeDescription(wireType);
                if (text == string.Empty)
                {
                    text = WireTypeExtensions.GetInsulationDisplay(wireType);
                }
            }
        }
        return text;
    }

    public string WireTypeName()
    {
        return ElectricalSystemExtensions.GetWireTypeNameOrEmpty(ElectricalSystem);
    }

    public string WireTypeComments()
    {
        string text = string.Empty;
        if (ElectricalSystem != null)
        {
            var wireType = ElectricalSystem.WireType;
            if (wireType != null)
            {
                text = WireTypeExtensions.GetWireTypeComments(wireType);
            }
        }
        return text;
    }

    public string WireTypeDescription()
    {
        string text = string.Empty;
        if (ElectricalSystem != null)
        {
            var wireType = ElectricalSystem.WireType;
            if (wireType != null)
            {
                text = WireTypeExtensions.GetWireTypeDescription(wireType);
                if (text.Trim().Length == 0)
                {
                    text = wireType.Name;
                }
            }
        }
        return text;
    }

    public string WireTypeInsulation()
    {
        string text = string.Empty;
        if (ElectricalSystem != null)
        {
            var wireType = ElectricalSystem.WireType;
            if (wireType != null)
            {
                text = WireTypeExtensions.GetInsulationDisplay(wireType);
            }
        }
        return text;
    }

    public string WireTypeManufacturer()
    {
        string text = string.Empty;
        if (ElectricalSystem != null)
        {
            var wireType = ElectricalSystem.WireType;
            if (wireType != null)
            {
                text = WireTypeExtensions.GetWireTypeMark(wireType);
            }
        }
        return text;
    }

    public double WireTypeCost()
    {
        double value = 0;
        if (ElectricalSystem != null)
        {
            var wireType = ElectricalSystem.WireType;
            if (wireType != null)
            {
                value = WireTypeExtensions.GetWireTypeSize(wireType);
            }
        }
        return value;
    }

    /// <summary>
    /// Defaults to one run when there is no system or when reading RunsNumber throws.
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
    /// Reads the stored length without recomputing it, so Length must have been called, or Update
    /// used, for a current value. Millimeters are divided by 1000; 2500 mm becomes 2.5 before
    /// formatting.
    /// </summary>
    public string LengthString()
    {
        double value = UnitConversion.ToMillimeters(LengthValue) / 1000;
        return value.ToString(StringTable.Text100());
    }

    double LengthValue { get => length; set => length = value; }

    /// <summary>
    /// Recomputes the length, stores it in LengthValue for LengthString and Update, and returns it.
    /// </summary>
    public double Length()
    {
        LengthValue = CalculateLength();
        return LengthValue;
    }

    public string Name { get => GetPanelName() + ":" + GetName(); }

    public string Description
    {
        get
        {
            return $"{SizeNameString()} {PhaseLabel}:{LengthString()}:{WireType()};";
        }
    }

    public System.Windows.Media.Color MediaColor
    {
        get
        {
            var color = GetColor();
            // Copies the RGB channels of the Revit color and forces full opacity.
            return new System.Windows.Media.Color() { R = color.Red, B = color.Blue, G = color.Green, A = (byte)255 };
        }
    }

    public void ResetString()
    {
        _string = string.Empty;
    }

    /// <summary>
    /// Setting properties directly does not clear the cache, so ResetString must be called after
    /// such changes. When building fails, the exception message is returned without being cached,
    /// so the next call tries again.
    /// </summary>
    public override string ToString()
    {
        if (_string == string.Empty)
        {
            try
            {
                _string = $"{GetPanelName()}:{GetName()}-{SizeNameString()}:{Type}-{PhaseLabel}:{LengthString()}:{WireType()};";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
        return _string;
    }
}
