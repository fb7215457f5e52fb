/*
 * Reflection helpers that read attributes of a given type from a member. GetAttribute and
 * GetDisplayName both narrow the GetAttributes result to its first match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace zalrator.Windows.Controls.Extensions
{
    /// <summary>
    /// AttributeExtension
    /// </summary>
    public static class AttributeExtension
    {
        /// <summary>
        /// GetAttributes
        /// </summary>
        public static IEnumerable<TAttribute> GetAttributes<TAttribute>(this MemberInfo memberInfo) where TAttribute : System.Attribute
        {
            // A null member yields an empty sequence instead of throwing, which also lets
            // GetAttribute and GetDisplayName be called on null.
            if (memberInfo == null)
                return Enumerable.Empty<TAttribute>();

            return Attribute.GetCustomAttributes(memberInfo, typeof(TAttribute)).OfType<TAttribute>();
        }

        /// <summary>
        /// GetAttribute
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this MemberInfo memberInfo) where TAttribute : Attribute
        {
            // Returns null when the member has no attribute of that type.
            return memberInfo.GetAttributes<TAttribute>().FirstOrDefault();
        }

        /// <summary>
        /// Get DisplayName
        /// </summary>
        public static DisplayNameAttribute GetDisplayName(this MemberInfo memberInfo)
        {
            return memberInfo.GetAttribute<DisplayNameAttribute>();
        }
    }
}
