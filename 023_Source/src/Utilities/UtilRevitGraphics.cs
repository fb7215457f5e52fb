/*
 * Builds view graphic overrides that paint elements in a solid colour, and applies or removes them
 * in a view. Solid overrides fill both surface pattern layers using the document's first solid
 * fill pattern and draw projection lines in a darker shade. The view helpers repeat each set or
 * clear on a family instance's subcomponents so nested parts match their host.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace CircuitParameterHelpers
{
    internal static class GraphicOverrideExtensions
    {
        public static Color BlackColor()
        {
            return new Color(0, 0, 0);
        }
        public static Color Darken(this Color color)
        {
            return AdjustColor(color, -50);
        }
        public static Color Lighten(this Color color)
        {
            return AdjustColor(color, 50);
        }
        public static Color AdjustColor(Color color, int amount)
        {
            // Shifts every channel by the same amount, then clamps to 0–255 before the byte casts,
            // so nothing wraps. For example, (230, 40, 10) lightens to (255, 90, 60) and darkens
            // to (180, 0, 0).
            int red = color.Red + amount;
            int green = color.Green + amount;
            int blue = color.Blue + amount;

            red = Math.Min(255, red);
            green = Math.Min(255, green);
            blue = Math.Min(255, blue);

            red = Math.Max(0, red);
            green = Math.Max(0, green);
            blue = Math.Max(0, blue);

            return new Color((byte)red, (byte)green, (byte)blue);
        }
        public static OverrideGraphicSettings CreateRedOverride(this Document document)
        {
            Color color = new Color(255, 0, 0);
            return CreateSolidOverride(document, color);
        }
        public static OverrideGraphicSettings CreateSolidOverride(this Document document, Color color, int transparency = 0)
        {
            ElementId patternId = document.GetSolidFillPattern().Id;

            OverrideGraphicSettings settings = new OverrideGraphicSettings();
            settings.SetSurfaceBackgroundPatternColor(color);
            settings.SetSurfaceBackgroundPatternId(patternId);

            settings.SetSurfaceForegroundPatternColor(color);
            settings.SetSurfaceForegroundPatternId(patternId);
            // Lines use the colour darkened by 50 per channel at weight 5, so the outline differs
            // from the fill.
            settings.SetProjectionLineColor(color.Darken());

            settings.SetProjectionLineWeight(5);
            // The transparency argument is passed straight through; the default 0 leaves surfaces
            // opaque.
            settings.SetSurfaceTransparency(transparency);

            return settings;
        }
        /// <summary>
        /// Same surface fill as CreateSolidOverride, but it leaves line colour, line weight and
        /// transparency untouched.
        /// </summary>
        public static OverrideGraphicSettings CreateFillOverride(this Document document, Color color)
        {
            ElementId patternId = document.GetSolidFillPattern().Id;

            OverrideGraphicSettings settings = new OverrideGraphicSettings();
            settings.SetSurfaceBackgroundPatternColor(color);
            settings.SetSurfaceBackgroundPatternId(patternId);

            settings.SetSurfaceForegroundPatternColor(color);
            settings.SetSurfaceForegroundPatternId(patternId);

            return settings;
        }
        public static void ClearElementOverrides(this View view)
        {
            Document document = view.Document;
            // An empty OverrideGraphicSettings carries no overrides, so applying it removes any
            // existing ones.
            OverrideGraphicSettings settings = new OverrideGraphicSettings();
            // A collector built with the view id yields only the elements visible in that view.
            // SetElementOverrides changes the document, so these helpers need an open transaction.
            foreach (ElementId elementId in new FilteredElementCollector(document, view.Id).ToElementIds())
            {
                view.SetElementOverrides(elementId, settings);
                if (document.GetElement(elementId) is FamilyInstance familyInstance)
                    foreach (ElementId subComponentId in familyInstance.GetSubComponentIds())
                        view.SetElementOverrides(subComponentId, settings);
            }
        }
        public static void ClearOverridesWhere(this View view, Func<OverrideGraphicSettings, bool> predicate)
        {
            Document document = view.Document;
            OverrideGraphicSettings settings = new OverrideGraphicSettings();
            foreach (ElementId elementId in new FilteredElementCollector(document, view.Id).ToElementIds())
            {
                // Each element and each subcomponent is tested against its own current overrides,
                // so a subcomponent may be cleared while its host is not.
                if (predicate(view.GetElementOverrides(elementId))) view.SetElementOverrides(elementId, settings);
                if (document.GetElement(elementId) is FamilyInstance familyInstance)
                    foreach (ElementId subComponentId in familyInstance.GetSubComponentIds())
                        if (predicate(view.GetElementOverrides(subComponentId))) view.SetElementOverrides(subComponentId, settings);
            }
        }
        public static void ApplyOverride(this View view, ElementId elementId, Color color)
        {
            Document document = view.Document;
            OverrideGraphicSettings settings = CreateSolidOverride(document, color);
            view.SetElementOverrides(elementId, settings);
            if (document.GetElement(elementId) is FamilyInstance familyInstance)
                foreach (ElementId subComponentId in familyInstance.GetSubComponentIds())
                    view.SetElementOverrides(subComponentId, settings);
        }
        private static FillPatternElement GetSolidFillPattern(this Document document)
        {
            // Returns the first solid pattern found, or null when the document has none.
            return new FilteredElementCollector(document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().Where(pattern => pattern.GetFillPattern().IsSolidFill).FirstOrDefault();
        }
    }
}
