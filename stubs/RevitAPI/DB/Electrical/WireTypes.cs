// Part of the stand-in for Autodesk Revit: the wire catalogue of the electrical settings (materials, temperature
// ratings, insulations, sizes) and the wire types. Materials, ratings, insulations and wire types are elements of the
// document; wire sizes and ground conductor sizes live on their rating and material.
// JSON: {"class":"WireMaterialType","name":"Copper","groundConductorSizes":[{"size":"12","ampacity":20}]},
//       {"class":"TemperatureRatingType","name":"75","material":id,"wireSizes":[{"size":"12","ampacity":20,"diameter":0.0068}],
//        "correctionFactors":[{"temperature":30,"factor":1}]},
//       {"class":"InsulationType","name":"THWN","temperatureRating":id},
//       {"class":"WireType","name":"Default","material":id,"temperatureRating":id,"insulation":id,"maxSize":"500","conduit":id},
//       {"class":"WireConduitType","name":"Steel"}
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB.Electrical
{
    public enum NeutralMode { ReducedNeutral, FullNeutral, DN_Load }

    /// <summary>The stand-in's own: a read-only set of the catalogue's objects.</summary>
    public abstract class CatalogueSet<T> : IEnumerable<T>
    {
        readonly List<T> items;
        internal CatalogueSet(IEnumerable<T> items) { this.items = items.ToList(); }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class WireTypeSet : CatalogueSet<WireType> { internal WireTypeSet(IEnumerable<WireType> items) : base(items) { } }
    public partial class WireMaterialTypeSet : CatalogueSet<WireMaterialType> { internal WireMaterialTypeSet(IEnumerable<WireMaterialType> items) : base(items) { } }
    public partial class TemperatureRatingTypeSet : CatalogueSet<TemperatureRatingType> { internal TemperatureRatingTypeSet(IEnumerable<TemperatureRatingType> items) : base(items) { } }
    public partial class InsulationTypeSet : CatalogueSet<InsulationType> { internal InsulationTypeSet(IEnumerable<InsulationType> items) : base(items) { } }
    public partial class WireSizeSet : CatalogueSet<WireSize> { internal WireSizeSet(IEnumerable<WireSize> items) : base(items) { } }
    public partial class GroundConductorSizeSet : CatalogueSet<GroundConductorSize> { internal GroundConductorSizeSet(IEnumerable<GroundConductorSize> items) : base(items) { } }
    public partial class WireConduitTypeSet : CatalogueSet<WireConduitType> { internal WireConduitTypeSet(IEnumerable<WireConduitType> items) : base(items) { } }

    public partial class CorrectionFactorSet : CatalogueSet<CorrectionFactor> { internal CorrectionFactorSet(IEnumerable<CorrectionFactor> items) : base(items) { } }

    public partial class CorrectionFactor
    {
        internal CorrectionFactor(double temperature, double factor) { Temperature = temperature; Factor = factor; }
        public double Temperature { get; }
        public double Factor { get; }
        /// <summary>The temperature in whole degrees (the older API's getter).</summary>
        public int GetTemperature() => (int)System.Math.Round(Temperature);
    }

    public partial class WireSize
    {
        internal WireSize(string size, double ampacity, double diameter) { Size = size; Ampacity = ampacity; Diameter = diameter; }
        public string Size { get; }
        public double Ampacity { get; }
        public double Diameter { get; }
        public bool IsValidObject => true;
    }

    public partial class GroundConductorSize
    {
        internal GroundConductorSize(string conductorSize, double ampacity) { ConductorSize = conductorSize; Ampacity = ampacity; }
        public string ConductorSize { get; }
        public double Ampacity { get; }
    }

    public partial class WireMaterialType : ElementType
    {
        internal readonly List<GroundConductorSize> groundConductorSizes = new List<GroundConductorSize>();

        public TemperatureRatingTypeSet TemperatureRatings => new TemperatureRatingTypeSet(Document.Elements.OfType<TemperatureRatingType>().Where(t => t.MaterialTypeId == Id));
        public GroundConductorSizeSet GroundConductorSizes => new GroundConductorSizeSet(groundConductorSizes);

        public TemperatureRatingType AddTemperatureRatingType(string name, TemperatureRatingType baseTemperatureRatingType)
        {
            Document.EnsureModifiable();
            var rating = Document.CreateElement(new TemperatureRatingType { Name = name, MaterialTypeId = Id });
            if (baseTemperatureRatingType != null)
            {
                rating.wireSizes.AddRange(baseTemperatureRatingType.wireSizes);
                foreach (var insulation in baseTemperatureRatingType.InsulationTypes)
                    rating.AddInsulationType(insulation.Name);
            }
            return rating;
        }

        public void RemoveTemperatureRatingType(TemperatureRatingType temperatureRatingType) => Document.Delete(temperatureRatingType.Id);

        public void RemoveGroundConductorSize(GroundConductorSize groundConductorSize)
        {
            Document.EnsureModifiable();
            var index = groundConductorSizes.IndexOf(groundConductorSize);
            if (index < 0) return;
            groundConductorSizes.RemoveAt(index);
            Document.Record(() => groundConductorSizes.Insert(index, groundConductorSize));
        }

        internal override void ReadJson(JObject json)
        {
            foreach (JObject s in json["groundConductorSizes"] ?? new JArray())
                groundConductorSizes.Add(new GroundConductorSize((string)s["size"], (double?)s["ampacity"] ?? 0));
        }

        internal override void WriteJson(JObject json)
        {
            json["groundConductorSizes"] = new JArray(groundConductorSizes.Select(s => new JObject { ["size"] = s.ConductorSize, ["ampacity"] = s.Ampacity }));
        }
    }

    public partial class TemperatureRatingType : ElementType
    {
        internal readonly List<WireSize> wireSizes = new List<WireSize>();
        internal readonly List<CorrectionFactor> correctionFactors = new List<CorrectionFactor>();

        public ElementId MaterialTypeId { get; internal set; } = ElementId.InvalidElementId;
        public WireMaterialType MaterialType => Document?.GetElement(MaterialTypeId) as WireMaterialType;
        public WireSizeSet WireSizes => new WireSizeSet(wireSizes);
        public InsulationTypeSet InsulationTypes => new InsulationTypeSet(Document.Elements.OfType<InsulationType>().Where(i => i.TemperatureRatingId == Id));

        public WireSize AddWireSize(string size, double ampacity, double diameter)
        {
            Document.EnsureModifiable();
            if (wireSizes.Any(w => w.Size == size))
                throw new Exceptions.ArgumentException($"The wire size {size} already exists.");
            var wireSize = new WireSize(size, ampacity, diameter);
            wireSizes.Add(wireSize);
            Document.Record(() => wireSizes.Remove(wireSize));
            Document.Modified(this);
            return wireSize;
        }

        public void RemoveWireSize(WireSize wireSize)
        {
            Document.EnsureModifiable();
            var index = wireSizes.IndexOf(wireSize);
            if (index < 0) throw new Exceptions.ArgumentException("The wire size does not belong to this temperature rating.");
            wireSizes.RemoveAt(index);
            Document.Record(() => wireSizes.Insert(index, wireSize));
            Document.Modified(this);
        }

        public CorrectionFactorSet CorrectionFactors => new CorrectionFactorSet(correctionFactors);

        public void RemoveCorrectionFactor(CorrectionFactor correctionFactor)
        {
            Document.EnsureModifiable();
            var index = correctionFactors.IndexOf(correctionFactor);
            if (index < 0) throw new Exceptions.ArgumentException("The correction factor does not belong to this temperature rating.");
            correctionFactors.RemoveAt(index);
            Document.Record(() => correctionFactors.Insert(index, correctionFactor));
        }

        public InsulationType AddInsulationType(string name)
        {
            Document.EnsureModifiable();
            return Document.CreateElement(new InsulationType { Name = name, TemperatureRatingId = Id });
        }

        public void RemoveInsulationType(InsulationType insulationType) => Document.Delete(insulationType.Id);

        internal override void ReadJson(JObject json)
        {
            if (json["material"] != null) MaterialTypeId = new ElementId((long)json["material"]);
            foreach (JObject s in json["wireSizes"] ?? new JArray())
                wireSizes.Add(new WireSize((string)s["size"], (double?)s["ampacity"] ?? 0, (double?)s["diameter"] ?? 0));
            foreach (JObject c in json["correctionFactors"] ?? new JArray())
                correctionFactors.Add(new CorrectionFactor((double)c["temperature"], (double)c["factor"]));
        }

        internal override void WriteJson(JObject json)
        {
            json["material"] = MaterialTypeId.Value;
            json["wireSizes"] = new JArray(wireSizes.Select(s => new JObject { ["size"] = s.Size, ["ampacity"] = s.Ampacity, ["diameter"] = s.Diameter }));
            json["correctionFactors"] = new JArray(correctionFactors.Select(c => new JObject { ["temperature"] = c.Temperature, ["factor"] = c.Factor }));
        }
    }

    public partial class InsulationType : ElementType
    {
        public ElementId TemperatureRatingId { get; internal set; } = ElementId.InvalidElementId;

        internal override void ReadJson(JObject json) { if (json["temperatureRating"] != null) TemperatureRatingId = new ElementId((long)json["temperatureRating"]); }
        internal override void WriteJson(JObject json) { json["temperatureRating"] = TemperatureRatingId.Value; }
    }

    public partial class WireConduitType : ElementType
    {
    }

    /// <summary>A wire type keeps its material, temperature rating, insulation and maximum size in its built-in
    /// parameters (as in Revit), so that the properties and the parameters agree.</summary>
    public partial class WireType : ElementType
    {
        ElementId conduitId = ElementId.InvalidElementId;

        public WireMaterialType WireMaterial { get => Id(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM) as WireMaterialType; set => Param(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM, StorageType.ElementId).Set(value?.Id ?? ElementId.InvalidElementId); }
        public TemperatureRatingType TemperatureRating { get => Id(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM) as TemperatureRatingType; set => Param(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM, StorageType.ElementId).Set(value?.Id ?? ElementId.InvalidElementId); }
        public InsulationType Insulation { get => Id(BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA) as InsulationType; set => Param(BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA, StorageType.ElementId).Set(value?.Id ?? ElementId.InvalidElementId); }

        /// <summary>The size of the wire type's temperature rating named by its maximum size (the largest when none is named).</summary>
        public WireSize MaxSize
        {
            get
            {
                var sizes = TemperatureRating?.wireSizes;
                if (sizes == null || sizes.Count == 0) return null;
                var name = get_Parameter(BuiltInParameter.RBS_ELEC_WIRE_CONDUCTOR_NAME_OF_SIZE_PARAM)?.AsString();
                return sizes.FirstOrDefault(s => s.Size == name) ?? sizes.OrderByDescending(s => s.Ampacity).First();
            }
            set => Param(BuiltInParameter.RBS_ELEC_WIRE_CONDUCTOR_NAME_OF_SIZE_PARAM, StorageType.String).Set(value?.Size);
        }

        public WireConduitType Conduit
        {
            get => Document?.GetElement(conduitId) as WireConduitType;
            set { Document?.EnsureModifiable(); var old = conduitId; conduitId = value?.Id ?? ElementId.InvalidElementId; Document?.Record(() => conduitId = old); Document?.Modified(this); }
        }

        public bool NeutralRequired { get => get_Parameter(BuiltInParameter.RBS_WIRE_NEUTRAL_INCLUDED_IN_BALANCED_LOAD_PARAM)?.AsInteger() != 0; set => Param(BuiltInParameter.RBS_WIRE_NEUTRAL_INCLUDED_IN_BALANCED_LOAD_PARAM, StorageType.Integer).Set(value ? 1 : 0); }
        public bool IsInUse => Document.Elements.OfType<ElectricalSystem>().Any(e => e.WireType == this);

        Element Id(BuiltInParameter builtIn) => Document?.GetElement(get_Parameter(builtIn)?.AsElementId());
        Parameter Param(BuiltInParameter builtIn, StorageType storageType) => get_Parameter(builtIn) ?? AddParameter(builtIn.ToString(), storageType);

        /// <summary>The built-in parameters every wire type has (the catalogue ids, the shared ground and neutral, the type's description fields).</summary>
        internal void AddBuiltInParameters()
        {
            foreach (var builtIn in new[] { BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM, BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM, BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA })
                Param(builtIn, StorageType.ElementId);
            Param(BuiltInParameter.RBS_ELEC_WIRE_CONDUCTOR_NAME_OF_SIZE_PARAM, StorageType.String);
            foreach (var builtIn in new[] { BuiltInParameter.RBS_CONDUCTOR_SHARED_GROUND_PARAM, BuiltInParameter.RBS_CONDUCTOR_SHARED_NEUTRAL_PARAM, BuiltInParameter.RBS_WIRE_NEUTRAL_INCLUDED_IN_BALANCED_LOAD_PARAM })
                if (get_Parameter(builtIn) == null) AddParameter(builtIn.ToString(), StorageType.Integer, 0);
            foreach (var builtIn in new[] { BuiltInParameter.ALL_MODEL_DESCRIPTION, BuiltInParameter.ALL_MODEL_TYPE_COMMENTS, BuiltInParameter.ALL_MODEL_MANUFACTURER, BuiltInParameter.ALL_MODEL_MODEL })
                if (get_Parameter(builtIn) == null) AddParameter(builtIn.ToString(), StorageType.String, "");
            if (get_Parameter(BuiltInParameter.ALL_MODEL_COST) == null) AddParameter(nameof(BuiltInParameter.ALL_MODEL_COST), StorageType.Double, 0.0);
        }

        internal override void ReadJson(JObject json)
        {
            if (json["material"] != null) Param(BuiltInParameter.RBS_ELEC_WIRE_MAT_PARAM, StorageType.ElementId).SetRaw(new ElementId((long)json["material"]));
            if (json["temperatureRating"] != null) Param(BuiltInParameter.RBS_ELEC_WIRE_TEMPERATURE_PARAM, StorageType.ElementId).SetRaw(new ElementId((long)json["temperatureRating"]));
            if (json["insulation"] != null) Param(BuiltInParameter.RBS_ELEC_WIRE_INSULATION_LEVEL_PARA, StorageType.ElementId).SetRaw(new ElementId((long)json["insulation"]));
            if (json["maxSize"] != null) Param(BuiltInParameter.RBS_ELEC_WIRE_CONDUCTOR_NAME_OF_SIZE_PARAM, StorageType.String).SetRaw((string)json["maxSize"]);
            if (json["conduit"] != null) conduitId = new ElementId((long)json["conduit"]);
            AddBuiltInParameters();
        }

        internal override void WriteJson(JObject json) { if (conduitId != ElementId.InvalidElementId) json["conduit"] = conduitId.Value; }
    }

    public partial class ElectricalSetting : Element
    {
        public WireTypeSet WireTypes => new WireTypeSet(Document.Elements.OfType<WireType>());
        public WireMaterialTypeSet WireMaterialTypes => new WireMaterialTypeSet(Document.Elements.OfType<WireMaterialType>());
        public WireConduitTypeSet WireConduitTypes => new WireConduitTypeSet(Document.Elements.OfType<WireConduitType>());

        public string CircuitNamePhaseA { get; set; } = "A";
        public string CircuitNamePhaseB { get; set; } = "B";
        public string CircuitNamePhaseC { get; set; } = "C";

        public static ElectricalSetting GetElectricalSettings(Document document) => document.Settings.ElectricalSetting;

        public WireMaterialType AddWireMaterialType(string name, WireMaterialType baseMaterial)
        {
            Document.EnsureModifiable();
            var material = Document.CreateElement(new WireMaterialType { Name = name });
            if (baseMaterial != null)
            {
                material.groundConductorSizes.AddRange(baseMaterial.groundConductorSizes);
                foreach (var rating in baseMaterial.TemperatureRatings)
                    material.AddTemperatureRatingType(rating.Name, rating);
            }
            return material;
        }

        public void RemoveWireMaterialType(WireMaterialType materialType) => Document.Delete(materialType.Id);

        public WireType AddWireType(string name, WireMaterialType materialType, TemperatureRatingType temperatureRating, InsulationType insulation, WireSize maxSize, double neutralMultiplier, bool neutralRequired, NeutralMode neutralMode, WireConduitType conduit)
        {
            Document.EnsureModifiable();
            var wireType = Document.CreateElement(new WireType { Name = name, Category = Category.Of(BuiltInCategory.OST_Wire) });
            wireType.AddBuiltInParameters();
            wireType.WireMaterial = materialType;
            wireType.TemperatureRating = temperatureRating;
            wireType.Insulation = insulation;
            wireType.MaxSize = maxSize;
            wireType.Conduit = conduit;
            return wireType;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Settings
    {
        readonly Document document;
        internal Settings(Document document) { this.document = document; }

        /// <summary>The document's one electrical setting element (made on first use when the model has none).</summary>
        public Electrical.ElectricalSetting ElectricalSetting
        {
            get
            {
                var setting = document.Elements.OfType<Electrical.ElectricalSetting>().FirstOrDefault();
                if (setting != null) return setting;
                var loading = document.Loading;
                document.Loading = true;
                setting = document.AddElement(new Electrical.ElectricalSetting { Name = "Electrical Settings" });
                document.Loading = loading;
                return setting;
            }
        }
    }

    public partial class Document
    {
        public Settings Settings => new Settings(this);
    }
}
