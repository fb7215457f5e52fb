using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using zalrator.Windows.Controls.Extensions;

namespace zalrator.Windows.Controls.ComponentModel
{
    /// <summary>
    /// The display name, description and visibility of a property or an enum value.
    /// </summary>
    public class LocalizedValue
    {
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Value (the enum value)
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// IsVisible (false for [Browsable(false)])
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The localized values of an enum type.
    /// </summary>
    public class TypeLocalization
    {
        private readonly List<LocalizedValue> values;

        /// <summary>
        /// Constructor for <see cref="TypeLocalization"/>
        /// </summary>
        public TypeLocalization(IEnumerable<LocalizedValue> values)
        {
            this.values = values.ToList();
        }

        /// <summary>
        /// The localized value of <paramref name="value"/>
        /// </summary>
        public LocalizedValue this[object value] => values.FirstOrDefault(e => Equals(e.Value, value));

        /// <summary>
        /// GetVisibleValues
        /// </summary>
        public IEnumerable<LocalizedValue> GetVisibleValues()
        {
            return values.Where(e => e.IsVisible);
        }
    }

    /// <summary>
    /// LocalizationExtension
    /// </summary>
    public static class LocalizationExtension
    {
        /// <summary>
        /// Name and Description from [Display], [DisplayName] and [Description]; null when the member has none.
        /// </summary>
        public static LocalizedValue GetLocalizedValue(this MemberInfo memberInfo)
        {
            var display = memberInfo.GetAttribute<DisplayAttribute>();
            var displayName = memberInfo.GetDisplayName();
            var description = memberInfo.GetAttribute<DescriptionAttribute>();
            var browsable = memberInfo.GetAttribute<BrowsableAttribute>();

            if (display is null && displayName is null && description is null && browsable is null)
                return null;

            return new LocalizedValue()
            {
                Name = display?.GetName() ?? displayName?.DisplayName,
                Description = display?.GetDescription() ?? description?.Description,
                IsVisible = browsable?.Browsable ?? true,
            };
        }

        /// <summary>
        /// The localized values of the enum <paramref name="type"/>.
        /// </summary>
        public static TypeLocalization GetTypeLocalization(this Type type)
        {
            var values = type.GetFields(BindingFlags.Public | BindingFlags.Static).Select(field =>
            {
                var localized = field.GetLocalizedValue() ?? new LocalizedValue();
                localized.Name = localized.Name ?? field.Name;
                localized.Value = field.GetValue(null);
                return localized;
            });
            return new TypeLocalization(values);
        }
    }
}
