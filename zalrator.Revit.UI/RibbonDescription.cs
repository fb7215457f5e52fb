using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using System;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// The text, images, help and action of a ribbon item in one language (<see cref="LanguageType.Unknown"/> for every language).
    /// </summary>
    public class RibbonDescription
    {
        public RibbonDescription(LanguageType languageType)
        {
            LanguageType = languageType;
        }

        public LanguageType LanguageType { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }

        /// <summary>
        /// A resource path (string) or an image (ImageSource).
        /// </summary>
        public object LargeImage { get; set; }

        /// <summary>
        /// The url of the contextual help.
        /// </summary>
        public string Help { get; set; }

        /// <summary>
        /// Runs on the item once the description is set.
        /// </summary>
        public Action<RibbonItem> Action { get; set; }
    }
}
