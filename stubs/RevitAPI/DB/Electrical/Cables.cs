// Part of the stand-in for Autodesk Revit: the cable catalogue that 023's CableSettingCommand calls (cable types with
// their conductor material, temperature rating, insulation material, core type and usable cable sizes; conductor sizes).
// Newer than Revit 2024's API; the names clash with nothing in it. Materials, ratings, insulations, cable sizes,
// conductor sizes and cable types are elements of the document; a cable type is a type of the Wire category.
// JSON: {"class":"ConductorMaterial","name":"Copper"}, {"class":"TemperatureRating","name":"70"},
//       {"class":"InsulationMaterial","name":"PVC"}, {"class":"CableSize","name":"3x2.5"},
//       {"class":"ConductorSize","name":"2.5","diameter":0.006},
//       {"class":"CableType","name":"Cu PVC","conductorMaterial":id,"temperatureRating":id,"insulationMaterial":id,
//        "coreType":"MultiCore","unusableSizes":[ids]}
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB.Electrical
{
    public enum CoreType { SingleCore, MultiCore }

    public partial class ConductorMaterial : ElementType { }

    public partial class TemperatureRating : ElementType { }

    public partial class InsulationMaterial : ElementType { }

    public partial class CableSize : ElementType { }

    public partial class ConductorSize : ElementType
    {
        double diameter;

        public static ICollection<ElementId> GetConductorSizeIds(Document document) => document.Elements.OfType<ConductorSize>().Select(c => c.Id).ToList();
        public static ConductorSize GetConductorSize(Document document, ElementId id) => document.GetElement(id) as ConductorSize;

        public void SetName(string name) { Document.EnsureModifiable(); Name = name; }

        /// <summary>The conductor diameter in internal units (feet).</summary>
        public double Diameter
        {
            get => diameter;
            set { Document.EnsureModifiable(); var old = diameter; diameter = value; Document.Record(() => diameter = old); Document.Modified(this); }
        }

        internal override void ReadJson(JObject json) { diameter = (double?)json["diameter"] ?? 0; }
        internal override void WriteJson(JObject json) { json["diameter"] = diameter; }
    }

    public partial class CableType : ElementType
    {
        ElementId conductorMaterialId = ElementId.InvalidElementId, temperatureRatingId = ElementId.InvalidElementId, insulationMaterialId = ElementId.InvalidElementId;
        CoreType coreType;
        readonly HashSet<ElementId> unusableSizes = new HashSet<ElementId>();

        /// <summary>A new cable type named "Cable Type N", with the first material, rating and insulation of the document.</summary>
        public static CableType Create(Document document)
        {
            document.EnsureModifiable();
            var names = new HashSet<string>(document.Elements.OfType<CableType>().Select(c => c.Name));
            var index = 1;
            while (names.Contains($"Cable Type {index}")) index++;
            return document.CreateElement(new CableType
            {
                Name = $"Cable Type {index}",
                Category = Category.Of(BuiltInCategory.OST_Wire),
                conductorMaterialId = FirstId<ConductorMaterial>(document),
                temperatureRatingId = FirstId<TemperatureRating>(document),
                insulationMaterialId = FirstId<InsulationMaterial>(document),
            });
        }

        static ElementId FirstId<T>(Document document) where T : Element => document.Elements.OfType<T>().Select(e => e.Id).DefaultIfEmpty(ElementId.InvalidElementId).First();

        /// <summary>A copy of the cable type (its parameters, catalogue choices and usable sizes) under a new name.</summary>
        public CableType Duplicate()
        {
            var names = new HashSet<string>(Document.Elements.OfType<CableType>().Select(c => c.Name));
            var index = 2;
            while (names.Contains($"{Name} {index}")) index++;
            var copy = (CableType)Duplicate($"{Name} {index}");
            copy.conductorMaterialId = conductorMaterialId;
            copy.temperatureRatingId = temperatureRatingId;
            copy.insulationMaterialId = insulationMaterialId;
            copy.coreType = coreType;
            copy.unusableSizes.UnionWith(unusableSizes);
            return copy;
        }

        public string GetName() => Name;
        public void SetName(string name)
        {
            Document.EnsureModifiable();
            if (Document.Elements.OfType<CableType>().Any(c => c != this && c.Name == name))
                throw new Exceptions.ArgumentException($"The name {name} is already in use.");
            Name = name;
        }

        public CoreType CoreType { get => coreType; set { var old = coreType; Change(() => coreType = value, () => coreType = old); } }

        public ConductorMaterial GetConductorMaterial() => Document.GetElement(conductorMaterialId) as ConductorMaterial;
        public void SetConductorMaterial(ConductorMaterial material) { var old = conductorMaterialId; Change(() => conductorMaterialId = material?.Id ?? ElementId.InvalidElementId, () => conductorMaterialId = old); }
        public IList<ConductorMaterial> GetConductorMaterials() => Document.Elements.OfType<ConductorMaterial>().ToList();

        public TemperatureRating GetTemperatureRating() => Document.GetElement(temperatureRatingId) as TemperatureRating;
        public void SetTemperatureRating(TemperatureRating rating) { var old = temperatureRatingId; Change(() => temperatureRatingId = rating?.Id ?? ElementId.InvalidElementId, () => temperatureRatingId = old); }
        public IList<TemperatureRating> GetTemperatureRatings() => Document.Elements.OfType<TemperatureRating>().ToList();

        public InsulationMaterial GetInsulationMaterial() => Document.GetElement(insulationMaterialId) as InsulationMaterial;
        public void SetInsulationMaterial(InsulationMaterial material) { var old = insulationMaterialId; Change(() => insulationMaterialId = material?.Id ?? ElementId.InvalidElementId, () => insulationMaterialId = old); }
        public IList<InsulationMaterial> GetInsulationMaterials() => Document.Elements.OfType<InsulationMaterial>().ToList();

        /// <summary>Every cable size of the document; each is usable on this type unless set otherwise.</summary>
        public IList<CableSize> GetAllCableSizes() => Document.Elements.OfType<CableSize>().ToList();
        public bool IsCableSizeUsable(ElementId cableSizeId) => Document.GetElement(cableSizeId) is CableSize && !unusableSizes.Contains(cableSizeId);
        public void SetCableSizeUsable(ElementId cableSizeId, bool usable)
        {
            Document.EnsureModifiable();
            if (!(Document.GetElement(cableSizeId) is CableSize)) throw new Exceptions.ArgumentException("The id is no cable size.");
            if (IsCableSizeUsable(cableSizeId) == usable) return;
            if (usable) { unusableSizes.Remove(cableSizeId); Document.Record(() => unusableSizes.Add(cableSizeId)); }
            else { unusableSizes.Add(cableSizeId); Document.Record(() => unusableSizes.Remove(cableSizeId)); }
            Document.Modified(this);
        }

        void Change(Action set, Action undo)
        {
            Document.EnsureModifiable();
            set();
            Document.Record(undo);
            Document.Modified(this);
        }

        internal override void ReadJson(JObject json)
        {
            if (json["conductorMaterial"] != null) conductorMaterialId = new ElementId((long)json["conductorMaterial"]);
            if (json["temperatureRating"] != null) temperatureRatingId = new ElementId((long)json["temperatureRating"]);
            if (json["insulationMaterial"] != null) insulationMaterialId = new ElementId((long)json["insulationMaterial"]);
            if (json["coreType"] != null) coreType = (CoreType)Enum.Parse(typeof(CoreType), (string)json["coreType"]);
            foreach (var id in json["unusableSizes"] ?? new JArray()) unusableSizes.Add(new ElementId((long)id));
            if (Category == null) Category = Category.Of(BuiltInCategory.OST_Wire);
        }

        internal override void WriteJson(JObject json)
        {
            json["conductorMaterial"] = conductorMaterialId.Value;
            json["temperatureRating"] = temperatureRatingId.Value;
            json["insulationMaterial"] = insulationMaterialId.Value;
            json["coreType"] = coreType.ToString();
            json["unusableSizes"] = new JArray(unusableSizes.Select(i => i.Value));
        }
    }
}
