using Autodesk.Revit.DB;

namespace zalrator.Revit.ExtensibleParameter.Services
{
    /// <summary>
    /// SharedParameterSetting
    /// </summary>
    public class SharedParameterSetting
    {
        /// <summary>
        /// <see cref="SharedParameterSetting"/> String Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// <see cref="SharedParameterSetting"/> <see cref="ForgeParameterType"/>
        /// </summary>
        public ForgeParameterType Type { get; set; }
        /// <summary>
        /// <see cref="SharedParameterSetting"/> <see cref="ForgeGroupType"/>
        /// </summary>
        public ForgeGroupType Group { get; set; }
        /// <summary>
        /// <see cref="SharedParameterSetting"/> array of <see cref="BuiltInCategory"/>
        /// </summary>
        public BuiltInCategory[] Categories { get; set; }
        /// <summary>
        /// <see cref="SharedParameterSetting"/>
        /// </summary>
        [System.Obsolete("This is obsolete, use Categories.")]
        public BuiltInCategory[] Categorys { get => Categories; set => this.Categories = value; }
        /// <summary>
        /// <see cref="SharedParameterSetting"/> <see cref="bool"/> Instance
        /// </summary>
        public bool Instance { get; set; } = false;
        /// <summary>
        /// <see cref="SharedParameterSetting"/>
        /// </summary>
        [System.Obsolete("This is obsolete, use Instance.")]
        public bool Isntance { get => Instance; set => this.Instance = value; }
        /// <summary>
        /// <see cref="SharedParameterSetting"/>
        /// </summary>
        [System.Obsolete("Breaking change on Revit 2023 deprecated, does not work. Use Extensible Storage to store hidden values.")]
        public bool Visible { get; set; } = false;
        /// <summary>
        /// <see cref="SharedParameterSetting"/>
        /// </summary>
        public bool UserModifiable { get; set; } = true;
        /// <summary>
        /// <see cref="SharedParameterSetting"/> Description
        /// </summary>
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// <see cref="SharedParameterSetting"/> Guid
        /// <para>Initialize as <see cref="System.Guid.NewGuid"/></para>
        /// </summary>
        public System.Guid Guid { get; set; } = System.Guid.NewGuid();
    }
}
