// Part of the stand-in for Autodesk Revit: graphic overrides of elements in a view, and fill patterns.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class OverrideGraphicSettings
    {
        public OverrideGraphicSettings() { }

        public OverrideGraphicSettings(OverrideGraphicSettings other)
        {
            SurfaceBackgroundPatternColor = other.SurfaceBackgroundPatternColor;
            SurfaceBackgroundPatternId = other.SurfaceBackgroundPatternId;
            SurfaceForegroundPatternColor = other.SurfaceForegroundPatternColor;
            SurfaceForegroundPatternId = other.SurfaceForegroundPatternId;
            ProjectionLineColor = other.ProjectionLineColor;
            ProjectionLineWeight = other.ProjectionLineWeight;
            Transparency = other.Transparency;
        }

        public Color SurfaceBackgroundPatternColor { get; private set; } = Color.InvalidColorValue;
        public ElementId SurfaceBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public Color SurfaceForegroundPatternColor { get; private set; } = Color.InvalidColorValue;
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public Color ProjectionLineColor { get; private set; } = Color.InvalidColorValue;
        public int ProjectionLineWeight { get; private set; } = -1;
        public int Transparency { get; private set; }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color) { SurfaceBackgroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId id) { SurfaceBackgroundPatternId = id; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { SurfaceForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId id) { SurfaceForegroundPatternId = id; return this; }
        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }
        public OverrideGraphicSettings SetProjectionLineWeight(int weight) { ProjectionLineWeight = weight; return this; }
        public OverrideGraphicSettings SetSurfaceTransparency(int transparency) { Transparency = transparency; return this; }
    }

    public partial class View
    {
        readonly Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId)
            => overrides.TryGetValue(elementId, out var settings) ? new OverrideGraphicSettings(settings) : new OverrideGraphicSettings();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            Document?.EnsureModifiable();
            var had = overrides.TryGetValue(elementId, out var old);
            overrides[elementId] = new OverrideGraphicSettings(overrideGraphicSettings);
            Document?.Record(() => { if (had) overrides[elementId] = old; else overrides.Remove(elementId); });
            Document?.Modified(this);
        }
    }

    public partial class FillPattern
    {
        public bool IsSolidFill { get; internal set; }
    }

    /// <summary>A fill pattern of the model; the JSON field "solidFill" marks the solid one.</summary>
    public partial class FillPatternElement : Element
    {
        readonly FillPattern fillPattern = new FillPattern();

        public FillPattern GetFillPattern() => fillPattern;

        internal override void ReadJson(Newtonsoft.Json.Linq.JObject json) { fillPattern.IsSolidFill = (bool?)json["solidFill"] ?? false; }
        internal override void WriteJson(Newtonsoft.Json.Linq.JObject json) { json["solidFill"] = fillPattern.IsSolidFill; }
    }
}
