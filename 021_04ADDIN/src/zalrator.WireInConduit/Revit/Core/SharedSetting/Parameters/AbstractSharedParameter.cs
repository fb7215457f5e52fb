/*
 * Base for shared parameter definitions. A subclass supplies the Setting (with a GUID and
 * categories) and a DefaultValue. Create delegates to SharedParameterService.CreateOrUpdate. Get
 * wraps an element's parameter in a ParameterFactory keyed by GUID unless overridden. GetValue and
 * SetDefault both go through Get, so an override changes how they find the parameter too.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    public abstract class AbstractSharedParameter<T> : ISharedParameter
    {
        public abstract SharedParameterSetting Setting { get; }
        public abstract T DefaultValue { get; }
        public virtual bool Create(Document document)
        {
            return new SharedParameterService().CreateOrUpdate(document, Setting);
        }
        /// <summary>
        /// Virtual so a subclass can look the parameter up by name instead of by GUID, as the
        /// protection factor subclasses do.
        /// </summary>
        public virtual ParameterFactory<T> Get(Element element)
        {
            return new ParameterFactory<T>(element, Setting.Guid);
        }
        public T GetValue(Element element)
        {
            var parameterFactory = Get(element);

            // Falls back to DefaultValue when the factory is null, the element lacks the
            // parameter, or the parameter holds no value.
            if (parameterFactory?.GetParameter()?.HasValue == true)
            {
                return parameterFactory.Value;
            }
            return DefaultValue;
        }
        public void SetDefault(Element element)
        {
            var parameterFactory = Get(element);
            parameterFactory.SetValue(DefaultValue);
        }
    }
}
