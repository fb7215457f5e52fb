// Part of the stand-in for Autodesk Revit: a view's crop box, in the view's coordinates (right, up, view direction).
namespace Autodesk.Revit.DB
{
    public partial class View
    {
        BoundingBoxXYZ cropBox;

        public BoundingBoxXYZ CropBox
        {
            get
            {
                var transform = Transform.Identity;
                transform.Origin = Origin;
                transform.BasisX = RightDirection;
                transform.BasisY = UpDirection;
                transform.BasisZ = ViewDirection;
                var box = cropBox ?? new BoundingBoxXYZ { Min = new XYZ(-100, -100, -100), Max = new XYZ(100, 100, 0) };
                return new BoundingBoxXYZ { Min = box.Min, Max = box.Max, Transform = transform, Enabled = box.Enabled };
            }
            set { Document?.EnsureModifiable(); var old = cropBox; cropBox = value; Document?.Record(() => cropBox = old); }
        }
    }
}
