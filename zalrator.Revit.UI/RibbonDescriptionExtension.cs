using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// The descriptions of the buttons of a panel, by command.
    /// </summary>
    public class RibbonDescriptionSetting
    {
        internal readonly List<RibbonDescription> Defaults = new List<RibbonDescription>();
        internal readonly Dictionary<string, List<RibbonDescription>> Commands = new Dictionary<string, List<RibbonDescription>>();

        /// <summary>
        /// A description for every button of the panel.
        /// </summary>
        public RibbonDescriptionSetting AddDefault(RibbonDescription ribbonDescription)
        {
            Defaults.Add(ribbonDescription);
            return this;
        }

        /// <summary>
        /// The descriptions of the button that runs <typeparamref name="TCommand"/>.
        /// </summary>
        public RibbonDescriptionSetting Add<TCommand>(params RibbonDescription[] ribbonDescriptions) where TCommand : IExternalCommand
        {
            var name = typeof(TCommand).FullName;
            if (!Commands.TryGetValue(name, out var list))
                Commands[name] = list = new List<RibbonDescription>();
            list.AddRange(ribbonDescriptions);
            return this;
        }
    }

    /// <summary>
    /// Sets the text, tooltip, image and help of the buttons of a panel in the language of Revit's user interface.
    /// </summary>
    public static class RibbonDescriptionExtension
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateRibbonDescription(this RibbonPanel ribbonPanel, Action<RibbonDescriptionSetting> setting)
        {
            var assembly = Assembly.GetCallingAssembly();
            var ribbonDescriptionSetting = new RibbonDescriptionSetting();
            setting?.Invoke(ribbonDescriptionSetting);

            var languageType = LanguageExtension.GetLanguageType();
            bool InLanguage(RibbonDescription e) => e.LanguageType == LanguageType.Unknown || e.LanguageType == languageType;

            foreach (var ribbonItem in GetItems(ribbonPanel))
            {
                var descriptions = ribbonDescriptionSetting.Defaults.Where(InLanguage).ToList();
                if (ribbonItem is PushButton pushButton && ribbonDescriptionSetting.Commands.TryGetValue(pushButton.ClassName, out var list))
                {
                    descriptions.AddRange(list.Where(e => e.LanguageType == LanguageType.Unknown));
                    descriptions.AddRange(list.Where(e => e.LanguageType != LanguageType.Unknown && e.LanguageType == languageType));
                }
                foreach (var ribbonDescription in descriptions)
                    Update(ribbonItem, ribbonDescription, assembly);
            }
        }

        static IEnumerable<RibbonItem> GetItems(RibbonPanel ribbonPanel)
        {
            foreach (var ribbonItem in ribbonPanel.GetItems())
            {
                yield return ribbonItem;
                if (ribbonItem is PulldownButton pulldownButton)
                    foreach (var pushButton in pulldownButton.GetItems())
                        yield return pushButton;
            }
        }

        static void Update(RibbonItem ribbonItem, RibbonDescription ribbonDescription, Assembly assembly)
        {
            if (ribbonDescription.Text != null) ribbonItem.SetText(ribbonDescription.Text);
            if (ribbonDescription.ToolTip != null) ribbonItem.SetToolTip(ribbonDescription.ToolTip);
            if (ribbonDescription.LongDescription != null) ribbonItem.SetLongDescription(ribbonDescription.LongDescription);
            if (ribbonDescription.Help != null) ribbonItem.SetContextualHelp(ribbonDescription.Help);
            if (ribbonItem is RibbonButton ribbonButton)
            {
                if (ribbonDescription.LargeImage is string resource)
                    ribbonButton.SetLargeImage(resource, assembly);
                else if (ribbonDescription.LargeImage != null)
                    RibbonItemExtension.SetLargeImage(ribbonButton, ribbonDescription.LargeImage);
            }
            ribbonDescription.Action?.Invoke(ribbonItem);
        }
    }
}
