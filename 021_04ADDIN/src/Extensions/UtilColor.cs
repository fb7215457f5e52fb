/*
 * Builds Revit graphic override settings that paint elements with a solid colour in a view, and
 * clears overrides, all of them or only those chosen by a predicate, on the elements visible in a
 * view. The colour setters build their settings through OverrideGraphicSolidWithLineDarker, which
 * finds the document's solid fill pattern and pairs the surface colour with projection lines
 * shifted 50 steps darker by SetColor. Each setter and clearer also visits the sub-components of a
 * FamilyInstance. Calls that change a view's overrides need an open transaction in the document.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Extensions
{
    internal static class UtilColor
    {
        /// <summary>
        /// Returns a new Color instance on each access.
        /// </summary>
        public static Color Black => new Color(0, 0, 0);

        public static Color SetDarker(this Color color)
        {
            return SetColor(color, -50);
        }
        public static Color SetLighter(this Color color)
        {
            return SetColor(color, 50);
        }
        /// <summary>
        /// Adds value to each channel and clamps it to 0..255, so brightness shifts evenly; e.g.
        /// (30, 120, 230) with +50 gives (80, 170, 255), and with -50 gives (0, 70, 180).
        /// </summary>
        public static Color SetColor(Color color, int value)
        {
            int r = color.Red + value;
            int g = color.Green + value;
            int b = color.Blue + value;

            // Channels are kept as int so that sums above 255 or below 0 can be clamped before the
            // byte cast.
            r = Math.Min(255, r);
            g = Math.Min(255, g);
            b = Math.Min(255, b);

            r = Math.Max(0, r);
            g = Math.Max(0, g);
            b = Math.Max(0, b);

            return new Color((byte)r, (byte)g, (byte)b);
        }

        /// <summary>
        /// Pure red fill; SetDarker makes its outline (205, 0, 0), since green and blue are already
        /// at the 0 floor.
        /// </summary>
        public static OverrideGraphicSettings OverrideGraphicSolid(this Document doc)
        {
            var color = new Color(byte.MaxValue, 0, 0);
            return OverrideGraphicSolidWithLineDarker(doc, color);
        }

        /// <summary>
        /// Fills both surface pattern layers with the same colour and the solid pattern, so the
        /// surface reads as one flat colour; projection lines get the darker shade at weight 5, and
        /// transparency passes through unchanged, 0 by default.
        /// </summary>
        public static OverrideGraphicSettings OverrideGraphicSolidWithLineDarker(this Document doc, Color color, int transparency = 0)
        {
            // Looks up the solid pattern on each call; GetFillPatternSolid returns null when the
            // document has no solid fill pattern.
            var solidFillPatternId = doc.GetFillPatternSolid().Id;

            var overrideGraphicSettings = new OverrideGraphicSettings();
            overrideGraphicSettings.SetSurfaceBackgroundPatternColor(color);
            overrideGraphicSettings.SetSurfaceBackgroundPatternId(solidFillPatternId);
            overrideGraphicSettings.SetSurfaceForegroundPatternColor(color);
            overrideGraphicSettings.SetSurfaceForegroundPatternId(solidFillPatternId);
            overrideGraphicSettings.SetProjectionLineColor(color.SetDarker());
            overrideGraphicSettings.SetProjectionLineWeight(5);
            overrideGraphicSettings.SetSurfaceTransparency(transparency);
            return overrideGraphicSettings;
        }

        /// <summary>
        /// Gets <see cref="OverrideGraphicSettings"/>
        /// </summary>
        /// <param name="doc">Document</param>
        /// <returns><see cref="OverrideGraphicSettings"/> with color override</returns>
        public static OverrideGraphicSettings OverrideGraphicSolid(this Document doc, Color color)
        {
            // Sets only the two surface pattern layers; projection line colour, weight and
            // transparency keep their defaults, unlike OverrideGraphicSolidWithLineDarker.
            var solidFillPatternId = doc.GetFillPatternSolid().Id;

            var overrideGraphicSettings = new OverrideGraphicSettings();
            overrideGraphicSettings.SetSurfaceBackgroundPatternColor(color);
            overrideGraphicSettings.SetSurfaceBackgroundPatternId(solidFillPatternId);
            overrideGraphicSettings.SetSurfaceForegroundPatternColor(color);
            overrideGraphicSettings.SetSurfaceForegroundPatternId(solidFillPatternId);
            return overrideGraphicSettings;
        }

        /// <summary>
        /// Clear the <see cref="View"/> ( <see cref="Element"/> ) override color
        /// </summary>
        /// <param name="view"><see cref="View"/></param>
        public static void ClearElementOverrides(this View view)
        {
            var doc = view.Document;
            // A fresh OverrideGraphicSettings carries no overrides, so applying it resets an
            // element to the view's normal graphics; one instance is reused for every id.
            var overrideGraphicSettings = new OverrideGraphicSettings();

            // The collector scoped to the view id yields the elements visible in that view.
            foreach (var id in new FilteredElementCollector(doc, view.Id).ToElementIds())
            {
                view.SetElementOverrides(id, overrideGraphicSettings);

                // Sub-components get their own call because the colour setters below also override
                // them one by one.
                if (doc.GetElement(id) is FamilyInstance familyInstance)
                {
                    foreach (var sID in familyInstance.GetSubComponentIds())
                    {
                        view.SetElementOverrides(sID, overrideGraphicSettings);
                    }
                }
            }
        }

        /// <summary>
        /// The predicate receives each element's current overrides and returns true to reset them;
        /// e.g. o =&gt; o.SurfaceBackgroundPatternId != ElementId.InvalidElementId resets only
        /// surface-fill overrides.
        /// </summary>
        public static void ClearElementOverridesIf(this View view, Func<OverrideGraphicSettings, bool> overrideFunction)
        {
            var doc = view.Document;
            var overrideGraphicSettings = new OverrideGraphicSettings();

            foreach (var id in new FilteredElementCollector(doc, view.Id).ToElementIds())
            {
                if (overrideFunction.Invoke(view.GetElementOverrides(id)))
                {
                    view.SetElementOverrides(id, overrideGraphicSettings);
                }

                // Sub-components are tested on their own overrides, so a sub-component can be
                // reset while its host is kept, or the reverse.
                if (doc.GetElement(id) is FamilyInstance familyInstance)
                {
                    foreach (var sID in familyInstance.GetSubComponentIds())
                    {
                        if (overrideFunction.Invoke(view.GetElementOverrides(sID)))
                        { 
                            view.SetElementOverrides(sID, overrideGraphicSettings);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mixes a colour into an element's existing override by adding channels, then applies the
        /// result to the element and its sub-components.
        /// </summary>
        private static void SetElementOverridesAddColor(this View view, ElementId id, Color color)
        {
            var doc = view.Document;
            var overrideGraphicSettings = view.GetElementOverrides(id);

            // An invalid background pattern id means no surface colour override exists yet, so the
            // new colour is used as is.
            if (overrideGraphicSettings.SurfaceBackgroundPatternId == ElementId.InvalidElementId)
            {
                overrideGraphicSettings = doc.OverrideGraphicSolidWithLineDarker(color);
            }
            else
            {
                var color2 = overrideGraphicSettings.SurfaceBackgroundPatternColor;
                // Adds the channels; e.g. existing (0, 0, 255) plus new (255, 0, 0) gives (255, 0,
                // 255).
                var colorNew = new Color((byte)(color.Red + color2.Red), (byte)(color.Green + color2.Green), (byte)(color.Blue + color2.Blue));
                // The settings are rebuilt from scratch, so any other override on the element,
                // such as transparency, is replaced.
                overrideGraphicSettings = doc.OverrideGraphicSolidWithLineDarker(colorNew);
            }

            view.SetElementOverrides(id, overrideGraphicSettings);

            if (doc.GetElement(id) is FamilyInstance familyInstance)
            {
                foreach (var sID in familyInstance.GetSubComponentIds())
                {
                    view.SetElementOverrides(sID, overrideGraphicSettings);
                }
            }
        }
        /// <summary>
        /// Replaces whatever override the element and its sub-components had with a solid fill of
        /// the given colour.
        /// </summary>
        public static void SetElementOverridesColor(this View view, ElementId id, Color color)
        {
            var doc = view.Document;
            var overrideGraphicSettings = doc.OverrideGraphicSolidWithLineDarker(color);

            view.SetElementOverrides(id, overrideGraphicSettings);

            if (doc.GetElement(id) is FamilyInstance familyInstance)
            {
                foreach (var sID in familyInstance.GetSubComponentIds())
                {
                    view.SetElementOverrides(sID, overrideGraphicSettings);
                }
            }
        }

        /// <summary>
        /// Returns the first FillPatternElement whose pattern is a solid fill, or null when there
        /// is none.
        /// </summary>
        private static FillPatternElement GetFillPatternSolid(this Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                .Where(e => e.GetFillPattern().IsSolidFill)
                .FirstOrDefault();
        }
    }
}
