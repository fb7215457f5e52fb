// Part of the stand-in for Autodesk Revit: the spec (data type) and parameter group of a parameter definition.
namespace Autodesk.Revit.DB
{
    public abstract partial class Definition
    {
        internal ForgeTypeId DataType { get; set; }
        internal ForgeTypeId GroupType { get; set; }

        public ForgeTypeId GetDataType() => DataType ?? new ForgeTypeId();
        public ForgeTypeId GetGroupTypeId() => GroupType ?? new ForgeTypeId();
    }

    public partial class InternalDefinition
    {
        public void SetGroupTypeId(ForgeTypeId groupTypeId) => GroupType = groupTypeId;
    }
}
