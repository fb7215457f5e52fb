using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// SolutionDotnetService: the options of a 'dotnet new' solution template
    /// </summary>
    public class SolutionDotnetService
    {
        readonly DotnetSdkService dotnetSdkService = new DotnetSdkService();

        /// <param name="name">Name of the new solution</param>
        public SolutionDotnetService(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The options of the template (from 'dotnet new {template} --help')
        /// </summary>
        public IEnumerable<IDotNetOptionsModel> Decode(string templateName)
        {
            var help = dotnetSdkService.Help(templateName);
            return DecodeOptionsWithoutRegex(help);
        }

        /// <summary>
        /// The options of a template help: a line '-C|--Company  Description', then 'type - Optional' and 'Default: value'
        /// </summary>
        public IEnumerable<IDotNetOptionsModel> DecodeOptionsWithoutRegex(string helpText)
        {
            var models = new List<IDotNetOptionsModel>();
            string name = null, description = null, type = null, value = null;

            void AddModel()
            {
                if (name != null)
                    models.Add(new DotNetOptionsModel(name, description, GetType(type), GetValue(type, value)));
                name = description = type = value = null;
            }

            var lines = helpText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            foreach (var line in lines.Select(e => e.Trim()))
            {
                if (line.StartsWith("-"))
                {
                    AddModel();
                    var values = line.SplitDoubleSpace();
                    name = values[0].Split('|').Last().TrimStart('-');
                    description = values.Length > 1 ? values[1] : string.Empty;
                }
                else if (name != null && type == null && line.Contains(" - "))
                {
                    type = line.Substring(0, line.IndexOf(" - ")).Trim();
                }
                else if (name != null && value == null && line.Contains(":"))
                {
                    value = line.Substring(line.IndexOf(":") + 1).Trim();
                }
            }
            AddModel();
            return models;
        }

        private static Type GetType(string type)
        {
            switch (type)
            {
                case "bool": return typeof(bool);
                case "int":
                case "integer": return typeof(int);
                default: return typeof(string);
            }
        }

        private static object GetValue(string type, string value)
        {
            var valueType = GetType(type);
            if (valueType == typeof(bool)) return bool.TryParse(value, out var b) && b;
            if (valueType == typeof(int)) return int.TryParse(value, out var i) ? i : 0;
            return value;
        }
    }
}
