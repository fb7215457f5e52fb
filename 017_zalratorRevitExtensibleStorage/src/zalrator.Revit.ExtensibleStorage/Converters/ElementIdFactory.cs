namespace zalrator.Revit.ExtensibleStorage.Converters
{
    using System;
    using System.Collections.Concurrent;
    using System.Reflection;

    /// <summary>
    /// Factory for getting <see cref="Autodesk.Revit.DB.ElementId"/> 
    /// </summary>
    public sealed class ElementIdFactory
    {
        /// <summary>
        /// Key for <see cref="Autodesk.Revit.DB.ElementId.IntegerValue"/> 
        /// </summary> 
        public const string ElementIdKeyInteger = "IntegerValue";

        /// <summary>
        /// Key for <see cref="Autodesk.Revit.DB.ElementId.Value"/> 
        /// </summary> 
        public const string ElementIdKey = "Value";

        /// <summary>
        /// No Id value for <see cref="Autodesk.Revit.DB.ElementId"/>
        /// </summary>
        public const long ElementIdInvalid = -1;

        /// <summary>
        /// Type name to check if the <see cref="Type"/> is valid
        /// </summary> 
        private const string ElementIdName = "ElementId";

        /// <summary>
        /// Per-type reflection caches. Create and GetValue read only from these, so a type must
        /// pass IsValid before either one returns a real value.
        /// </summary>
        private readonly ConcurrentDictionary<Type, ConstructorInfo> ConstructorInfos = new ConcurrentDictionary<Type, ConstructorInfo>();
        private readonly ConcurrentDictionary<Type, PropertyInfo> PropertyInfos = new ConcurrentDictionary<Type, PropertyInfo>();

        /// <summary>
        /// Check if the <see cref="Type"/> name is valid for <see cref="Autodesk.Revit.DB.ElementId"/>
        /// </summary>
        public bool IsValid(Type type)
        {
            // The match is on the simple type name alone. Any type named ElementId with a fitting
            // constructor and property is accepted, whatever its namespace.
            if (type is null || type.Name != ElementIdName) { return false; }
            return
                (ConstructorInfos.ContainsKey(type) && PropertyInfos.ContainsKey(type)) ?
                true :
                TryCacheType(type);
        }

        private bool TryCacheType(Type type)
        {
            if (type is null) { return false; }
            // The long constructor is preferred and the int constructor is the fallback, so types
            // with either form of id are supported.
            var constructorInfo = type.GetConstructor(new Type[] { typeof(long) }) ??
                type.GetConstructor(new Type[] { typeof(int) });
            var propertyInfo = type.GetProperty(ElementIdKey) ??
                type.GetProperty(ElementIdKeyInteger);
            // The property must be int or long so GetValue can widen it to long.
            if (constructorInfo != null && propertyInfo != null &&
                (propertyInfo.PropertyType == typeof(long) || propertyInfo.PropertyType == typeof(int)))
            {
                ConstructorInfos[type] = constructorInfo;
                PropertyInfos[type] = propertyInfo;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Try Parse <see cref="Autodesk.Revit.DB.ElementId"/> base on the <paramref name="id"/> and <paramref name="type"/>
        /// </summary>
        /// <param name="id">integer of the <see cref="Autodesk.Revit.DB.ElementId.IntegerValue"/></param>
        /// <param name="type"><see cref="IsValid(Type)"/> to generate <see cref="Autodesk.Revit.DB.ElementId"/></param>
        /// <param name="elementId">output</param>
        public bool TryParse(Type type, string id, out object elementId)
        {
            elementId = null;
            if (type is null || string.IsNullOrWhiteSpace(id)) { return false; }
            // Only whole-number text parses. "12abc" or " " returns false with elementId left
            // null.
            if (long.TryParse(id, out var integer))
            {
                elementId = Create(type, integer);
            }
            return elementId != null;
        }

        /// <summary>
        /// Create <see cref="Autodesk.Revit.DB.ElementId"/> base on the <paramref name="id"/> and <paramref name="type"/>
        /// </summary>
        /// <param name="id">integer of the <see cref="Autodesk.Revit.DB.ElementId.IntegerValue"/></param>
        /// <param name="type"><see cref="IsValid(Type)"/> to generate <see cref="Autodesk.Revit.DB.ElementId"/></param>
        public object Create(Type type, long? id)
        {
            if (type is null || id is null) { return null; }
            if (ConstructorInfos.TryGetValue(type, out var constructorInfo))
            {
                var type64or32 = constructorInfo.GetParameters()[0].ParameterType;
                // The long id is narrowed to the constructor's parameter type. With only an int
                // constructor, an id outside the int range makes ChangeType throw
                // OverflowException.
                var idObject = Convert.ChangeType(id, type64or32);
                return constructorInfo.Invoke(new object[] { idObject });
            }
            return null;
        }

        /// <summary>
        /// Get Id from <c>ElementId</c> object.
        /// </summary>
        public long GetValue(object elementId)
        {
            if (elementId is null) { return ElementIdInvalid; }
            var type = elementId.GetType();
            if (PropertyInfos.TryGetValue(type, out var propertyInfo))
            {
                // An int property is widened to long, so callers always get a long.
                return (long)Convert.ChangeType(propertyInfo.GetValue(elementId), typeof(long));
            }
            return ElementIdInvalid;
        }
    }
}
