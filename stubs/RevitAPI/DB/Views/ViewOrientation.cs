// Part of the stand-in for Autodesk Revit: the orientation of a 3D view (eye, up and forward directions) and a view's
// detail level.
namespace Autodesk.Revit.DB
{
    public partial class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition;
            UpDirection = upDirection.Normalize();
            ForwardDirection = forwardDirection.Normalize();
        }
        public XYZ EyePosition { get; }
        public XYZ UpDirection { get; }
        public XYZ ForwardDirection { get; }
    }

    public partial class View3D
    {
        XYZ eyePosition = XYZ.Zero;

        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            var o = newViewOrientation3D;
            if (o.UpDirection.IsZeroLength() || o.ForwardDirection.IsZeroLength() || System.Math.Abs(o.UpDirection.DotProduct(o.ForwardDirection)) > 1e-9)
                throw new Exceptions.ArgumentException("The up and forward directions must be perpendicular unit vectors.");
            Document?.EnsureModifiable();
            var old = new ViewOrientation3D(eyePosition, UpDirection, -ViewDirection);
            Orient(o);
            Document?.Record(() => Orient(old));
            Document?.Modified(this);
        }

        void Orient(ViewOrientation3D o)
        {
            eyePosition = o.EyePosition;
            ViewDirection = -o.ForwardDirection;
            UpDirection = o.UpDirection;
            RightDirection = UpDirection.CrossProduct(ViewDirection);
        }
    }

    public partial class View
    {
        ViewDetailLevel detailLevel = ViewDetailLevel.Coarse;

        public ViewDetailLevel DetailLevel
        {
            get => detailLevel;
            set { Document?.EnsureModifiable(); var old = detailLevel; detailLevel = value; Document?.Record(() => detailLevel = old); Document?.Modified(this); }
        }
    }
}
