using System;

namespace zalrator.Windows.Data
{
    public static class IPropertyDataExtension
    {
        internal static T GetValue<T>(this IPropertyData model, object value)
        {
            var convert = (T)Convert.ChangeType(value, typeof(T));
            return convert;
        }

        public static Type GetValueType(this IPropertyData model)
        {
            return model.Value.GetType();
        }
    }
}
