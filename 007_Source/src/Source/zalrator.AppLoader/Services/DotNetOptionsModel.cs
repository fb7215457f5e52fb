using zalrator.Revit.Mvvm;
using System;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// DotNetOptionsModel: an option of a 'dotnet new' template
    /// </summary>
    public class DotNetOptionsModel : ObservableObject, IDotNetOptionsModel
    {
        private object value;

        public DotNetOptionsModel(string name, string description, Type type, object value)
        {
            Name = name;
            Description = description;
            Type = type;
            this.value = value;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public Type Type { get; }
        public object Value { get => value; set => Set(ref this.value, value); }

        public override string ToString() => $"{Name}: {Value}";
    }
}
