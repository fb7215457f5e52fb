using System;
using System.Collections.Generic;
using System.Linq;
using zalrator.Windows.Data;

namespace zalrator.Windows.Controls.Data
{
    /// <summary>
    /// PropertyInfoDataUtils
    /// </summary>
    public static class PropertyInfoDataUtils
    {
        /// <summary>
        /// A <see cref="PropertyInfoData{T}"/> for each public read/write property of <paramref name="item"/>.
        /// </summary>
        public static IList<IPropertyData> GetPropertyDatas(object item)
        {
            return item.GetType().GetProperties()
                .Where(propertyInfo => propertyInfo.CanRead && propertyInfo.GetSetMethod() != null && propertyInfo.GetIndexParameters().Length == 0)
                .Select(propertyInfo => (IPropertyData)Activator.CreateInstance(
                    typeof(PropertyInfoData<>).MakeGenericType(propertyInfo.PropertyType), item, propertyInfo))
                .ToList();
        }
    }
}
