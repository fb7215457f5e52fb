using Autodesk.Revit.DB;

namespace zalrator.Revit.ExtensibleParameter.Services
{
    /// <summary>
    /// GlobalParameterSetting
    /// </summary>
    public class GlobalParameterSetting
    {
        /// <summary>
        /// <see cref="GlobalParameter"/> Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// <see cref="GlobalParameter"/> Type
        /// </summary>
        public ForgeParameterType Type { get; set; }
        /// <summary>
        /// <see cref="GlobalParameter"/> Group
        /// </summary>
        public ForgeGroupType Group { get; set; }
        /// <summary>
        /// <see cref="GlobalParameter"/> Value
        /// </summary>
        public object Value { get; set; }
    }
}
