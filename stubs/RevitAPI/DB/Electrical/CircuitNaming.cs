// Part of the stand-in for Autodesk Revit: circuit naming. A panel (the ElectricalEquipment model of an electrical
// equipment instance) names its circuits by a naming type or by a circuit naming scheme; the project keeps a default
// scheme in its CircuitNamingSchemeSettings. Load classifications carry an abbreviation and a space load class.
// JSON: {"class":"CircuitNamingScheme","name":"Circuit Name","combinedParameters":[{"category":id,"param":id,"sample":"-"}]},
//       {"class":"CircuitNamingSchemeSettings","circuitNamingScheme":id},
//       {"class":"ElectricalLoadClassification","category":"OST_ElectricalLoadClassifications","name":"Lighting","abbreviation":"L"},
//       a panel: {"class":"FamilyInstance","category":"OST_ElectricalEquipment","parameters":{"RBS_ELEC_CIRCUIT_NAMING":4}}
//       (the naming type's value; a panel without it names its circuits by Default).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB.Electrical
{
    /// <summary>How a panel names its circuits. The values are the stand-in's own; 4 is the value the add-ins' defaults name.</summary>
    public enum CircuitNaming { Default = 0, ByProject = 4, ByCircuitNamingScheme = 5 }

    public partial class ElectricalEquipment : MEPModel
    {
        internal ElectricalEquipment(FamilyInstance owner) : base(owner) { }

        public CircuitNaming GetCircuitNamingSchemeType()
        {
            var parameter = Owner.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_NAMING);
            return parameter == null || !parameter.HasValue ? CircuitNaming.Default : (CircuitNaming)parameter.AsInteger();
        }

        public void SetCircuitNamingSchemeType(CircuitNaming circuitNaming)
        {
            Owner.Document.EnsureModifiable();
            (Owner.get_Parameter(BuiltInParameter.RBS_ELEC_CIRCUIT_NAMING) ?? Owner.AddParameter(nameof(BuiltInParameter.RBS_ELEC_CIRCUIT_NAMING), StorageType.Integer)).Set((int)circuitNaming);
        }

        /// <summary>The scheme the panel names its circuits by (setting one sets the naming type ByCircuitNamingScheme).</summary>
        public ElementId CircuitNamingSchemeId
        {
            get => GetCircuitNamingSchemeType() == CircuitNaming.ByCircuitNamingScheme ? Owner.circuitNamingSchemeId : ElementId.InvalidElementId;
            set
            {
                if (!(Owner.Document.GetElement(value) is CircuitNamingScheme)) throw new Exceptions.ArgumentException("The id is no circuit naming scheme.");
                SetCircuitNamingSchemeType(CircuitNaming.ByCircuitNamingScheme);
                var old = Owner.circuitNamingSchemeId;
                Owner.circuitNamingSchemeId = value;
                Owner.Document.Record(() => Owner.circuitNamingSchemeId = old);
                Owner.Document.Modified(Owner);
            }
        }
    }

    public partial class CircuitNamingScheme : Element
    {
        internal readonly List<TableCellCombinedParameterData> combinedParameters = new List<TableCellCombinedParameterData>();

        public static bool IsNameUnique(Document document, string name) => !document.Elements.OfType<CircuitNamingScheme>().Any(s => s.Name == name);

        public static CircuitNamingScheme Create(Document document, string name, IList<TableCellCombinedParameterData> dataArray)
        {
            document.EnsureModifiable();
            if (!IsNameUnique(document, name)) throw new Exceptions.ArgumentException($"The circuit naming scheme {name} already exists.");
            var scheme = document.CreateElement(new CircuitNamingScheme { Name = name });
            scheme.combinedParameters.AddRange(dataArray.Select(p => p.Copy()));
            return scheme;
        }

        internal override void ReadJson(JObject json)
        {
            foreach (JObject p in json["combinedParameters"] as JArray ?? new JArray())
                combinedParameters.Add(new TableCellCombinedParameterData { CategoryId = new ElementId((long)p["category"]), ParamId = new ElementId((long)p["param"]), SampleValue = (string)p["sample"] });
        }

        internal override void WriteJson(JObject json)
        {
            json["combinedParameters"] = new JArray(combinedParameters.Select(p => new JObject { ["category"] = p.CategoryId.Value, ["param"] = p.ParamId.Value, ["sample"] = p.SampleValue }));
        }
    }

    /// <summary>The project's circuit naming settings: one element per document, made on first use.</summary>
    public partial class CircuitNamingSchemeSettings : Element
    {
        ElementId circuitNamingSchemeId = ElementId.InvalidElementId;

        public static CircuitNamingSchemeSettings GetCircuitNamingSchemeSettings(Document document)
        {
            var settings = document.Elements.OfType<CircuitNamingSchemeSettings>().FirstOrDefault();
            if (settings != null) return settings;
            var loading = document.Loading;
            document.Loading = true;
            settings = document.AddElement(new CircuitNamingSchemeSettings { Name = "Circuit Naming Scheme Settings" });
            document.Loading = loading;
            return settings;
        }

        public static bool IsValidCircuitNamingSchemeId(Document document, ElementId circuitNamingSchemeId) =>
            circuitNamingSchemeId == ElementId.InvalidElementId || document.GetElement(circuitNamingSchemeId) is CircuitNamingScheme;

        /// <summary>The project's default scheme (InvalidElementId: none).</summary>
        public ElementId CircuitNamingSchemeId
        {
            get => Document.GetElement(circuitNamingSchemeId) is CircuitNamingScheme ? circuitNamingSchemeId : ElementId.InvalidElementId;
            set
            {
                Document.EnsureModifiable();
                if (!IsValidCircuitNamingSchemeId(Document, value)) throw new Exceptions.ArgumentException("The id is no circuit naming scheme.");
                var old = circuitNamingSchemeId;
                circuitNamingSchemeId = value;
                Document.Record(() => circuitNamingSchemeId = old);
                Document.Modified(this);
            }
        }

        internal override void ReadJson(JObject json) { if (json["circuitNamingScheme"] != null) circuitNamingSchemeId = new ElementId((long)json["circuitNamingScheme"]); }
        internal override void WriteJson(JObject json) { json["circuitNamingScheme"] = circuitNamingSchemeId.Value; }
    }

    public enum ElectricalLoadClassificationSpace { }

    public partial class ElectricalLoadClassification : Element
    {
        string abbreviation = "";
        ElectricalLoadClassificationSpace spaceLoadClass;

        internal ElectricalLoadClassification() { Category = Category.Of(BuiltInCategory.OST_ElectricalLoadClassifications); }

        /// <summary>The abbreviation; Revit takes no empty one.</summary>
        public string Abbreviation
        {
            get => abbreviation;
            set
            {
                Document.EnsureModifiable();
                if (string.IsNullOrWhiteSpace(value)) throw new Exceptions.ArgumentException("The abbreviation cannot be empty.");
                var old = abbreviation;
                abbreviation = value;
                Document.Record(() => abbreviation = old);
                Document.Modified(this);
            }
        }

        /// <summary>The load class the space of its loads counts it in (JSON "spaceLoadClass", Revit's number).</summary>
        public ElectricalLoadClassificationSpace SpaceLoadClass => spaceLoadClass;

        internal override void ReadJson(JObject json) { abbreviation = (string)json["abbreviation"] ?? ""; spaceLoadClass = (ElectricalLoadClassificationSpace)((int?)json["spaceLoadClass"] ?? 0); }
        internal override void WriteJson(JObject json) { json["abbreviation"] = abbreviation; json["spaceLoadClass"] = (int)spaceLoadClass; }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class TableCellCombinedParameterData
    {
        public static TableCellCombinedParameterData Create() => new TableCellCombinedParameterData();
        public ElementId CategoryId { get; set; } = ElementId.InvalidElementId;
        public ElementId ParamId { get; set; } = ElementId.InvalidElementId;
        public string SampleValue { get; set; } = "";
        internal TableCellCombinedParameterData Copy() => (TableCellCombinedParameterData)MemberwiseClone();
    }

    public partial class FamilyInstance
    {
        internal ElementId circuitNamingSchemeId = ElementId.InvalidElementId;
    }

    public partial class MEPModel
    {
        /// <summary>The MEP model of an instance: an ElectricalEquipment for electrical equipment.</summary>
        internal static MEPModel Of(FamilyInstance owner) =>
            owner.Category?.BuiltInCategory == BuiltInCategory.OST_ElectricalEquipment ? new Electrical.ElectricalEquipment(owner) : new MEPModel(owner);
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    /// <summary>How a circuit is connected to its panel (the stand-in's own values).</summary>
    public enum CircuitConnectionType { NotApplicable, Breaker }

    public partial class ElectricalSystem
    {
        public CircuitConnectionType CircuitConnectionType { get; internal set; } = CircuitConnectionType.Breaker;
    }
}
