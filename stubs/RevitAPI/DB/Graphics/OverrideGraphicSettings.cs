// Part of the stand-in for Autodesk Revit: graphic overrides of elements in a view, and fill patterns.
// JSON: {"class":"FillPatternElement","name":"<Solid fill>","solid":true}
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public partial class OverrideGraphicSettings
    {
        public OverrideGraphicSettings() { }

        public OverrideGraphicSettings(OverrideGraphicSettings other)
        {
            ProjectionLineColor = other.ProjectionLineColor;
            ProjectionLineWeight = other.ProjectionLineWeight;
            SurfaceForegroundPatternColor = other.SurfaceForegroundPatternColor;
            SurfaceForegroundPatternId = other.SurfaceForegroundPatternId;
            SurfaceBackgroundPatternColor = other.SurfaceBackgroundPatternColor;
            SurfaceBackgroundPatternId = other.SurfaceBackgroundPatternId;
            Transparency = other.Transparency;
            Halftone = other.Halftone;
        }

        public Color ProjectionLineColor { get; private set; } = Color.InvalidColorValue;
        public int ProjectionLineWeight { get; private set; } = -1;
        public Color SurfaceForegroundPatternColor { get; private set; } = Color.InvalidColorValue;
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public Color SurfaceBackgroundPatternColor { get; private set; } = Color.InvalidColorValue;
        public ElementId SurfaceBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public int Transparency { get; private set; }
        public bool Halftone { get; private set; }

        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }
        public OverrideGraphicSettings SetProjectionLineWeight(int weight) { ProjectionLineWeight = weight; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { SurfaceForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId id) { SurfaceForegroundPatternId = id; return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color) { SurfaceBackgroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId id) { SurfaceBackgroundPatternId = id; return this; }
        public OverrideGraphicSettings SetSurfaceTransparency(int transparency) { Transparency = transparency; return this; }
        public OverrideGraphicSettings SetHalftone(bool halftone) { Halftone = halftone; return this; }
    }

    public partial class View
    {
        readonly Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            overrides.TryGetValue(elementId, out var settings) ? new OverrideGraphicSettings(settings) : new OverrideGraphicSettings();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            Document.EnsureModifiable();
            var had = overrides.TryGetValue(elementId, out var old);
            overrides[elementId] = new OverrideGraphicSettings(overrideGraphicSettings);
            Document.Record(() => { if (had) overrides[elementId] = old; else overrides.Remove(elementId); });
            Document.Modified(this);
        }
    }

    public partial class FillPattern
    {
        public bool IsSolidFill { get; internal set; }
    }

    public partial class FillPatternElement : Element
    {
        readonly FillPattern fillPattern = new FillPattern();

        public FillPattern GetFillPattern() => fillPattern;

        internal override void ReadJson(JObject json) { fillPattern.IsSolidFill = (bool?)json["solid"] ?? false; }
        internal override void WriteJson(JObject json) { json["solid"] = fillPattern.IsSolidFill; }
    }
}
