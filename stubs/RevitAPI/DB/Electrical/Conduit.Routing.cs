// Part of the stand-in for Autodesk Revit: conduits and cable trays made along a line (type, level, size), conduit and
// cable tray types with their standard and default fittings, conduit standards with their sizes, and the electrical
// setting's specific fitting angles.
// JSON: {"class":"ConduitType","category":"OST_Conduit","name":"EMT","withFitting":true,"parameters":{
//          "RBS_CONDUIT_STANDARD_TYPE_PARAM":{"id":standardId},"RBS_CURVETYPE_DEFAULT_ELBOW_PARAM":{"id":symbolId},...}},
//       {"class":"ElementType","category":"OST_ConduitStandards","name":"EMT"},
//       {"class":"ConduitSizeSettings","standards":{"EMT":[[nominal,inner,outer],...]}},
//       {"class":"ElectricalSetting","fittingAngles":[90,45]},
//       {"class":"Conduit","type":id,"level":id,"location":{"curve":[[x,y,z],[x,y,z]]},"parameters":{"RBS_CONDUIT_DIAMETER_PARAM":0.0656}}
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public partial class MEPCurve
    {
        public Level ReferenceLevel => Document?.GetElement(LevelId) as Level;

        /// <summary>The stand-in's own: makes an MEP curve of a type along a line, on a level.</summary>
        internal static T Create<T>(Document document, T curve, ElementId typeId, XYZ start, XYZ end, ElementId levelId, BuiltInCategory category) where T : MEPCurve
        {
            document.EnsureModifiable();
            if (!(document.GetElement(typeId) is MEPCurveType type)) throw new Exceptions.ArgumentException("The type is not a valid MEP curve type.");
            curve.TypeId = typeId;
            curve.LevelId = levelId ?? ElementId.InvalidElementId;
            curve.Category = Category.Of(category);
            curve.Name = type.Name;
            curve.Location = new LocationCurve { Curve = Line.CreateBound(start, end), Owner = curve };
            return document.CreateElement(curve);
        }

        /// <summary>The stand-in's own: the curve's size parameter, added on first use.</summary>
        internal Parameter SizeParameter(BuiltInParameter builtIn) => get_Parameter(builtIn) ?? AddParameter(builtIn.ToString(), StorageType.Double, 0.0);
    }

    public partial class MEPCurveType : ElementType
    {
        public FamilySymbol Elbow => Fitting(BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM);

        /// <summary>The stand-in's own: the type's default fitting named by a routing parameter.</summary>
        internal FamilySymbol Fitting(BuiltInParameter builtIn) => Document?.GetElement(get_Parameter(builtIn)?.AsElementId() ?? ElementId.InvalidElementId) as FamilySymbol;
    }

    public partial class LocationCurve
    {
        /// <summary>The end connectors of an MEP curve follow its curve.</summary>
        partial void CurveChanged()
        {
            if (!(Owner is MEPCurve) || Curve == null) return;
            var connectors = Connectors.Of(Owner);
            for (var i = 0; i < connectors.Count && i < 2; i++) connectors[i].Origin = Curve.GetEndPoint(i);
        }
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class CableTrayConduitBase : MEPCurve
    {
        public ElementId RunId => ElementId.InvalidElementId;
    }

    public partial class Conduit
    {
        public static Conduit Create(Document document, ElementId conduitTypeId, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            if (!IsValidConduitType(document, conduitTypeId)) throw new Exceptions.ArgumentException("The conduit type is not valid.");
            var conduit = Create(document, new Conduit(), conduitTypeId, startPoint, endPoint, levelId, BuiltInCategory.OST_Conduit);
            var sizes = ConduitSizeSettings.GetConduitSizeSettings(document).Sizes((ConduitType)document.GetElement(conduitTypeId));
            conduit.SizeParameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).SetRaw(sizes.FirstOrDefault()?.NominalDiameter ?? 0.0625);
            return conduit;
        }

        public static bool IsValidConduitType(Document document, ElementId typeId) => document.GetElement(typeId) is ConduitType;
    }

    public partial class CableTray
    {
        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            if (!(document.GetElement(cableTrayType) is CableTrayType)) throw new Exceptions.ArgumentException("The cable tray type is not valid.");
            var tray = Create(document, new CableTray(), cableTrayType, startPoint, endPoint, levelId, BuiltInCategory.OST_CableTray);
            tray.SizeParameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).SetRaw(1.0);
            tray.SizeParameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).SetRaw(1.0 / 3);
            return tray;
        }
    }

    public partial class ConduitType : MEPCurveType
    {
        /// <summary>True for a type that is joined by fittings, false for one joined by bends.</summary>
        public bool IsWithFitting { get; internal set; } = true;

        internal override void ReadJson(JObject json)
        {
            IsWithFitting = (bool?)json["withFitting"] ?? true;
            // Every conduit type carries its default fittings, an invalid id where none is set.
            foreach (var fitting in new[] { BuiltInParameter.RBS_CURVETYPE_DEFAULT_ELBOW_PARAM, BuiltInParameter.RBS_CURVETYPE_DEFAULT_UNION_PARAM,
                BuiltInParameter.RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM, BuiltInParameter.RBS_CURVETYPE_DEFAULT_TEE_PARAM })
                if (get_Parameter(fitting) == null) AddParameter(fitting.ToString(), StorageType.ElementId, ElementId.InvalidElementId);
        }
        internal override void WriteJson(JObject json) { json["withFitting"] = IsWithFitting; }
    }

    public partial class CableTrayType : MEPCurveType { }

    public partial class ConduitSize
    {
        internal ConduitSize(double nominal, double inner, double outer) { NominalDiameter = nominal; InnerDiameter = inner; OuterDiameter = outer; }
        public double NominalDiameter { get; }
        public double InnerDiameter { get; }
        public double OuterDiameter { get; }
        public bool UsedInSizeLists => true;
    }

    public partial class ConduitSizes : IEnumerable<ConduitSize>
    {
        readonly List<ConduitSize> items;
        internal ConduitSizes(IEnumerable<ConduitSize> items) { this.items = items.OrderBy(s => s.NominalDiameter).ToList(); }
        public int Count => items.Count;
        public ConduitSizesIterator GetConduitSizesIterator() => new ConduitSizesIterator(items);
        public IEnumerator<ConduitSize> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class ConduitSizesIterator : IEnumerator<ConduitSize>
    {
        readonly List<ConduitSize> items;
        int index = -1;
        internal ConduitSizesIterator(List<ConduitSize> items) { this.items = items; }
        public ConduitSize Current => items[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < items.Count;
        public void Reset() => index = -1;
        public void Dispose() { }
    }

    /// <summary>The sizes of each conduit standard, by the standard's name: one element per document.</summary>
    public partial class ConduitSizeSettings : Element, IEnumerable<KeyValuePair<string, ConduitSizes>>
    {
        readonly SortedDictionary<string, List<ConduitSize>> standards = new SortedDictionary<string, List<ConduitSize>>(StringComparer.Ordinal);

        public static ConduitSizeSettings GetConduitSizeSettings(Document document)
        {
            var settings = document.Elements.OfType<ConduitSizeSettings>().FirstOrDefault();
            if (settings != null) return settings;
            var loading = document.Loading;
            document.Loading = true;
            settings = document.AddElement(new ConduitSizeSettings { Name = "Conduit Size Settings" });
            document.Loading = loading;
            return settings;
        }

        public bool DoesConduitStandardTypeExist(string conduitStandardType) => conduitStandardType != null && standards.ContainsKey(conduitStandardType);
        public int GetSizeCount(string conduitStandardType) => DoesConduitStandardTypeExist(conduitStandardType) ? standards[conduitStandardType].Count : 0;

        public void RemoveSize(string conduitStandardType, double nominalDiameter)
        {
            Document.EnsureModifiable();
            if (!DoesConduitStandardTypeExist(conduitStandardType)) throw new Exceptions.ArgumentException($"The conduit standard {conduitStandardType} does not exist.");
            var list = standards[conduitStandardType];
            var index = list.FindIndex(s => Math.Abs(s.NominalDiameter - nominalDiameter) < 1e-9);
            if (index < 0) throw new Exceptions.ArgumentException("The size does not exist in the standard.");
            var size = list[index];
            list.RemoveAt(index);
            Document.Record(() => list.Insert(index, size));
            Document.Modified(this);
        }

        public ConduitSizeSettingsIterator GetConduitSizeSettingsIterator() => new ConduitSizeSettingsIterator(this.ToList());

        public IEnumerator<KeyValuePair<string, ConduitSizes>> GetEnumerator() =>
            standards.Select(s => new KeyValuePair<string, ConduitSizes>(s.Key, new ConduitSizes(s.Value))).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The stand-in's own: the sizes of a conduit type's standard.</summary>
        internal ConduitSizes Sizes(ConduitType type)
        {
            var standard = Document.GetElement(type?.get_Parameter(BuiltInParameter.RBS_CONDUIT_STANDARD_TYPE_PARAM)?.AsElementId() ?? ElementId.InvalidElementId);
            return new ConduitSizes(standard != null && standards.TryGetValue(standard.Name, out var list) ? list : new List<ConduitSize>());
        }

        internal override void ReadJson(JObject json)
        {
            foreach (var standard in (json["standards"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                standards[standard.Name] = standard.Value.Select(s => new ConduitSize((double)s[0], (double)s[1], (double)s[2])).ToList();
        }

        internal override void WriteJson(JObject json) =>
            json["standards"] = new JObject(standards.Select(s => new JProperty(s.Key, new JArray(s.Value.Select(v => new JArray(v.NominalDiameter, v.InnerDiameter, v.OuterDiameter))))));
    }

    public partial class ConduitSizeSettingsIterator : IEnumerator<KeyValuePair<string, ConduitSizes>>
    {
        readonly List<KeyValuePair<string, ConduitSizes>> items;
        int index = -1;
        internal ConduitSizeSettingsIterator(List<KeyValuePair<string, ConduitSizes>> items) { this.items = items; }
        public KeyValuePair<string, ConduitSizes> Current => items[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < items.Count;
        public void Reset() => index = -1;
        public void Dispose() { }
    }

    public partial class ElectricalSetting
    {
        readonly List<double> fittingAngles = new List<double>();

        /// <summary>The specific angles (degrees) that conduit and cable tray fittings may take.</summary>
        public IList<double> GetSpecificFittingAngles() => fittingAngles.ToList();

        internal override void ReadJson(JObject json)
        {
            foreach (var angle in json["fittingAngles"] ?? new JArray()) fittingAngles.Add((double)angle);
        }

        internal override void WriteJson(JObject json) { json["fittingAngles"] = new JArray(fittingAngles); }
    }
}

namespace Autodesk.Revit.DB
{
    public static partial class SpecTypeId
    {
        public static ForgeTypeId ConduitSize { get; } = new ForgeTypeId("autodesk.spec.aec.electrical:conduitSize");
    }

    public partial class MEPSystem
    {
        public ConnectorManager ConnectorManager => new ConnectorManager(this);
    }

    public partial class ElementType
    {
        /// <summary>A copy of the type, with its parameters, under a new name.</summary>
        public ElementType Duplicate(string name)
        {
            Document.EnsureModifiable();
            if (Document.Elements.OfType<ElementType>().Any(t => t.GetType() == GetType() && t.Category == Category && t.Name == name))
                throw new Exceptions.ArgumentException($"The name {name} is already in use.");
            var copy = (ElementType)Activator.CreateInstance(GetType(), true);
            copy.Category = Category;
            copy.FamilyName = FamilyName;
            foreach (var parameter in parameters) copy.AddParameter(parameter.Definition, parameter.StorageType, parameter.RawValue, parameter.SharedGuid).IsReadOnly = parameter.IsReadOnly;
            if (this is Electrical.ConduitType conduitType) ((Electrical.ConduitType)copy).IsWithFitting = conduitType.IsWithFitting;
            if (this is FamilySymbol symbol) ((FamilySymbol)copy).familyId = symbol.familyId;
            copy.BoxMin = BoxMin; copy.BoxMax = BoxMax;
            copy.Name = name;
            return Document.CreateElement(copy);
        }
    }
}
