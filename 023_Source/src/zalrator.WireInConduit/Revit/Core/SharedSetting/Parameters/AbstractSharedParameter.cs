/*
 * Defines a typed shared parameter whose subclass supplies the setting and the default value.
 * Create hands the setting to the service to add or update it in the document. Get wraps an
 * element's parameter, found by the setting's Guid. GetValue and SetDefault both go through Get,
 * so a subclass that overrides Get also changes how they find the parameter.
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

        public virtual ParameterFactory<T> Get(Element element)
        {
            return new ParameterFactory<T>(element, Setting.Guid);
        }

        public T GetValue(Element element)
        {
            var factory = Get(element);
            // The null-conditional chain makes a missing factory, a missing parameter or a
            // parameter without a value all fall back to DefaultValue.
            if (factory?.GetParameter()?.HasValue == true)
                return factory.Value;
            return DefaultValue;
        }

        public void SetDefault(Element element)
        {
            Get(element).SetValue(DefaultValue);
        }
    }
}
