/*
 * Base class for a typed shared parameter. Subclasses supply the setting and a default value. The
 * base creates the parameter in a document through SharedParameterService. It reads and writes
 * values on an element through a ParameterFactory found by the setting's Guid.
 */
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Extensions.Parameters;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public abstract class AbstractSharedParameter<T> : ISharedParameter
    {
        public abstract SharedParameterSetting Setting { get; }
        public abstract T DefaultValue { get; }

        public virtual bool Create(Autodesk.Revit.DB.Document document)
        {
            var sharedParameterService = new SharedParameterService();
            return sharedParameterService.CreateOrUpdate(document, Setting);
        }

        /// <summary>
        /// Virtual so that a subclass can look up the parameter by another key, as the protection
        /// factor classes do with the name.
        /// </summary>
        public virtual ParameterFactory<T> Get(Autodesk.Revit.DB.Element element)
        {
            return new ParameterFactory<T>(element, Setting.Guid);
        }

        /// <summary>
        /// Returns DefaultValue when the factory is null, the parameter is missing or the parameter
        /// holds no value. An element without the parameter therefore reads as the default.
        /// </summary>
        public T GetValue(Autodesk.Revit.DB.Element element)
        {
            var parameterFactory = Get(element);
            if (parameterFactory?.GetParameter()?.HasValue == true)
                return parameterFactory.Value;
            return DefaultValue;
        }

        public void SetDefault(Autodesk.Revit.DB.Element element)
        {
            var parameterFactory = Get(element);
            parameterFactory.SetValue(DefaultValue);
        }
    }
}
