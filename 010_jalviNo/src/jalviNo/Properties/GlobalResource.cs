/*
 * Static icon images for conduit types, each converted from a relative resource path with
 * GetBitmapSource when the class is first used and then reused.
 */
using zalrator.Revit.UI;

namespace jalviNo.Properties
{
    public class GlobalResource
    {
        public static object ConduitTypeDiameter { get; } = "Resources/conduit_type_diameter.png".GetBitmapSource();
        public static object ConduitTypeWithFitting { get; } = "Resources/conduit_type_with_fitting.png".GetBitmapSource();
        public static object ConduitTypeWithOutFitting { get; } = "Resources/conduit_type_without_fitting.png".GetBitmapSource();
    }
}
