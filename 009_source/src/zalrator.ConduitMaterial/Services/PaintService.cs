/*
 * Paints or unpaints every face of each solid in an element's geometry with one material. The
 * three overloads differ only in how the geometry Options are built, either default or bound to a
 * view after regeneration, and all end in the Options overload.
 */
using zalrator.ConduitMaterial.Extensions;
using Autodesk.Revit.DB;

namespace zalrator.ConduitMaterial.Services
{
    public class PaintService
    {
        public void PaintElementFaces(Element element, ElementId materialId, Options options, bool IsPainted = false)
        {
            // An element that belongs to a group is left untouched unless the ribbon reports group
            // edit mode.
            if (!element.GroupId.IsNullOrInvalid() && !ActiveContextUtils.IsInEditGroupContext())
                return;

            Document doc = element.Document;
            foreach (GeometryObject item in element.get_Geometry(options))
            {
                if (item is Solid)
                {
                    foreach (Face item1 in (item as Solid).Faces)
                    {
                        // With IsPainted false every face is processed; with it true, faces
                        // already painted are skipped and keep their paint.
                        if (doc.IsPainted(element.Id, item1) == false || IsPainted == false)
                        {
                            // InvalidElementId means remove paint rather than apply a material.
                            if (materialId.Equals(ElementId.InvalidElementId))
                            {
                                doc.RemovePaint(element.Id, item1);
                            }
                            else
                            {
                                doc.Paint(element.Id, item1, materialId);
                            }
                        }
                    }
                }
            }
        }
        public void PaintElementFaces(Element element, ElementId materialId, View view, bool IsPainted = false)
        {
            Options options = new Options();
            options.View = view;
            // Regenerates first so the view's geometry reflects earlier changes in the document.
            view.Document.Regenerate();
            PaintElementFaces(element, materialId, options, IsPainted);
        }
        public void PaintElementFaces(Element element, ElementId materialId, bool IsPainted = false)
        {
            Options options = new Options();
            PaintElementFaces(element, materialId, options, IsPainted);
        }
    }
}
