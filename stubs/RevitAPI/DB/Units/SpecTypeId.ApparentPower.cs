// Part of the stand-in for Autodesk Revit: the spec of apparent power (a circuit's apparent load).
namespace Autodesk.Revit.DB
{
    public static partial class SpecTypeId
    {
        public static ForgeTypeId ApparentPower { get; } = new ForgeTypeId("autodesk.spec.aec.electrical:apparentPower");
    }
}
