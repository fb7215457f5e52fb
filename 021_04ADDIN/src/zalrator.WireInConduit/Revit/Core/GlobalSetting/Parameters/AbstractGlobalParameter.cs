/*
 * Base for every global parameter definition. A subclass supplies only Setting, which holds the
 * name, spec type, group and default value. Get, Set and Create look the parameter up through
 * GlobalParameterService and convert values through GlobalParameterFactory. The parameterless
 * overloads use the Document property instead of an argument.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public abstract class AbstractGlobalParameter<T> : IGlobalParameter
    {
        private readonly GlobalParameterService globalParameterService;

        public AbstractGlobalParameter()
        {
            globalParameterService = new GlobalParameterService();
        }

        /// <summary>
        /// When the document has no such parameter, returns the subclass default cast to T. No
        /// parameter is created as a side effect.
        /// </summary>
        public T Get(Document document)
        {
            var parameter = globalParameterService.Select(document, Setting);
            if (parameter is not null)
                return new GlobalParameterFactory<T>(parameter).GetValue();
            return (T)Setting.Value;
        }


        public double GetDouble(Document document)
        {
            var parameter = globalParameterService.Select(document, Setting);
            if (parameter is not null)
                return new GlobalParameterFactory<double>(parameter).GetValue();
            return (double)Setting.Value;
        }
        /// <summary>
        /// Does nothing when the parameter is missing, so callers cannot tell a skipped write from
        /// a successful one.
        /// </summary>
        public void Set(Document document, T value)
        {
            var parameter = globalParameterService.Select(document, Setting);
            if (parameter is not null)
                new GlobalParameterFactory<T>(parameter).SetValue(value);
        }

        public GlobalParameter Create(Document document)
        {
            return globalParameterService.Create(document, Setting);
        }

        /// <summary>
        /// The subclasses shown rebuild this setting object on every access, so repeated reads give
        /// equal but separate instances.
        /// </summary>
        public abstract GlobalParameterSetting Setting { get; }

        /// <summary>
        /// Must be assigned before Value, Get(), Set(value) or Create() are used, because they pass
        /// it straight to the overloads that take a document.
        /// </summary>
        public Document Document { get; set; }
        public T Value { get => Get(); set => Set(value); }

        public T Get() => Get(Document);
        public void Set(T value) => Set(Document, value);
        public GlobalParameter Create() => Create(Document);
    }
}
