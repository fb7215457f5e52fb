/*
 * Creates a fine-detail isometric 3D view from the first three-dimensional view family type and
 * orients it; as a model change, it needs an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;

namespace zalrator.ConduitMaterial.Services
{
    public class ViewService
    {
        public View Create3dView(Document document)
        {
            var defaultViewOrientation = new XYZ(0, 0, 1);

            var viewFamilyType = new FilteredElementCollector(document)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);

            View3D view3d = View3D.CreateIsometric(document, viewFamilyType.Id);

            // Eye at (0,0,1), up along +Z and forward along +Y, so the view looks horizontally
            // toward +Y.
            ViewOrientation3D viewOrientation3D = new ViewOrientation3D(defaultViewOrientation, new XYZ(0, 0, 1), new XYZ(0, 1, 0));
            view3d.SetOrientation(viewOrientation3D);
            view3d.DetailLevel = ViewDetailLevel.Fine;

            return view3d;
        }
    }
}
