using Autodesk.Revit.DB;

namespace zalrator.Revit.ExtensibleParameter.Parameters
{
    /// <summary>
    /// Forge types of a <see cref="Definition"/>.
    /// </summary>
    public static class DefinitionExtension
    {
        /// <summary>
        /// Gets the spec of the <paramref name="definition"/>.
        /// </summary>
        public static ForgeDataType GetForgeDataType(this Definition definition)
        {
            return definition.GetDataType();
        }

        /// <summary>
        /// Sets the parameter group of the <paramref name="definition"/>.
        /// </summary>
        public static void SetForgeGroupTypeId(this Definition definition, ForgeGroupType groupType)
        {
            if (definition is InternalDefinition internalDefinition)
                internalDefinition.SetGroupTypeId(groupType);
        }
    }
}
