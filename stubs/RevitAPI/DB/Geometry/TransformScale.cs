// Part of the stand-in for Autodesk Revit: scaling a transform's basis.
namespace Autodesk.Revit.DB
{
    public partial class Transform
    {
        public Transform ScaleBasis(double scale) =>
            new Transform(this) { BasisX = BasisX * scale, BasisY = BasisY * scale, BasisZ = BasisZ * scale };
    }
}
