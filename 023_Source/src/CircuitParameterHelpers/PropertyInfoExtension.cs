/*
 * Looks up a public property or method of a type by name, even when several members share that
 * name. It tries the direct reflection lookup first; if that throws, it returns the first member
 * whose name matches exactly.
 */
using System;
using System.Linq;
using System.Reflection;

namespace CircuitParameterHelpers
{
    internal static class TypeReflectionExtensions
    {
        public static PropertyInfo GetPropertyInfo(this Type type, string propertyName)
        {
            if (propertyName == null) throw new ArgumentNullException(Resources.StringTable.Text293());

            // Type.GetProperty throws AmbiguousMatchException when several public properties share
            // the name, which sends control to the scan below. A plain miss returns null here
            // without reaching the scan.
            try { return type.GetProperty(propertyName); } catch (Exception) { }
            return type.GetProperties().FirstOrDefault(property => property.Name == propertyName);
        }
        public static MethodInfo GetMethodInfo(this Type type, string methodName)
        {
            if (methodName == null) throw new ArgumentNullException(Resources.StringTable.Text293());

            // GetMethod also throws AmbiguousMatchException for overloads; the scan then returns
            // whichever overload GetMethods lists first.
            try { return type.GetMethod(methodName); } catch (Exception) { }
            return type.GetMethods().FirstOrDefault(method => method.Name == methodName);
        }
    }

}
