using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;

namespace zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters
{
    /// <summary>
    /// Abstract SharedParameter
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class AbstractSharedParameter<T> : ISharedParameter
    {
        /// <summary>
        /// Get the <see cref="SharedParameterSetting"/>.
        /// </summary>
        public abstract SharedParameterSetting Setting { get; }

        /// <summary>
        /// Default value.
        /// </summary>
        public abstract T DefaultValue { get; }

        /// <summary>
        /// Create the SharedParameter.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public virtual bool Create(Document document)
        {
            return new SharedParameterService()
                 .Create(document, Setting);
        }

        /// <summary>
        /// Get the <see cref="ParameterFactory"/> of the <see cref="SharedParameterSetting"/>.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public virtual ParameterFactory<T> Get(Element element)
        {
            // The default lookup uses the GUID, which stays stable if the parameter is renamed.
            // Subclasses may override this to look up by name instead.
            return new ParameterFactory<T>(element, Setting.Guid);
        }

        /// <summary>
        /// Get the value of the <see cref="SharedParameterSetting"/> or DefaultValue.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public T GetValue(Element element)
        {
            // Returns DefaultValue when the factory is null, when the element lacks the parameter,
            // or when the parameter holds no value. Callers therefore always get a usable value.
            var param = Get(element);
            if (param is not null && param.GetParameter()?.HasValue == true)
            {
                return param.Value;
            }
            return DefaultValue;
        }

        /// <summary>
        /// Set the DefaultValue as the Value of the <see cref="SharedParameterSetting"/> on Element.
        /// </summary>
        /// <param name="element"></param>
        public void SetDefault(Element element)
        {
            // Overwrites any value the element already holds.
            this.Get(element).SetValue(DefaultValue);
        }
    }
}
