/*
 * Base for typed settings stored as Revit global parameters. A subclass only supplies Setting, and
 * this class finds, reads, writes and creates the matching parameter through
 * GlobalParameterService. Reads fall back to Setting.Value when the document lacks the parameter.
 * The Document and Value members offer the same operations bound to one stored document.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public abstract class AbstractGlobalParameter<T> : IGlobalParameter
    {
        private readonly GlobalParameterService GlobalParameterService;

        public AbstractGlobalParameter()
        {
            this.GlobalParameterService = new GlobalParameterService();
        }

        /// <summary>
        /// Abstract Setting
        /// </summary>
        public abstract GlobalParameterSetting Setting { get; }

        /// <summary>
        /// Get <typeparamref name="T"/>
        /// </summary>
        public T Get(Document document)
        {
            var globalParameter = this.GlobalParameterService.Select(document, Setting);
            if (globalParameter != null)
            {
                return new GlobalParameterFactory<T>(globalParameter).GetValue();
            }
            // When the document has no such parameter, the setting's default is returned unboxed
            // to T, so a subclass's Value must actually be of type T.
            return (T)Setting.Value;
        }

        /// <summary>
        /// Get <see cref="double"/>
        /// </summary>
        public double GetDouble(Document document)
        {
            var globalParameter = this.GlobalParameterService.Select(document, Setting);
            if (globalParameter != null)
            {
                return new GlobalParameterFactory<double>(globalParameter).GetValue();
            }
            // Uses the same fallback, but unboxing requires the default to be a boxed double; a
            // bool or string default throws InvalidCastException at this point.
            return (double)Setting.Value;
        }

        /// <summary>
        /// Set <typeparamref name="T"/>
        /// </summary>
        public void Set(Document document, T value)
        {
            // When the parameter does not exist, nothing is written and no error is raised; Create
            // has to run first for Set to take effect.
            var globalParameter = this.GlobalParameterService.Select(document, Setting);
            if (globalParameter != null)
            {
                new GlobalParameterFactory<T>(globalParameter).SetValue(value);
            }
        }

        /// <summary>
        /// Create GlobalParameter
        /// </summary>
        public GlobalParameter Create(Document document)
        {
            return this.GlobalParameterService.Create(document, Setting);
        }

        /// <summary>
        /// This is the document that the parameterless Get, Set, Create and Value members act on.
        /// </summary>
        private Document currentDocument;
        /// <summary>
        /// Document
        /// </summary>
        public Document Document { get => currentDocument; set => currentDocument = value; }
        /// <summary>
        /// Value
        /// </summary>
        public T Value { get => Get(); set => Set(value); }

        /// <summary>
        /// Get <typeparamref name="T"/>
        /// </summary>
        public T Get() => Get(Document);

        /// <summary>
        /// Set <typeparamref name="T"/>
        /// </summary>
        public void Set(T value) => Set(Document, value);

        /// <summary>
        /// Create GlobalParameter
        /// </summary>
        public GlobalParameter Create() => Create(Document);
    }
}
