/*
 * For each selected element that has a bounding box in the active view, casts a ray along the X
 * axis from the box centre and prints the distance to the nearest wall it hits. The ray cast needs
 * a 3D view. SelectOrCreateView3D supplies one by reusing the first non-template 3D view, or by
 * creating an isometric view inside its own transaction. Elements the ray misses are skipped
 * silently.
 */
using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.SuperDimension.Revit.Commands.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandRayCast : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidocument = commandData.Application.ActiveUIDocument;
            Document document = uidocument.Document;
            View view = uidocument.ActiveView;
            // Elements with no bounding box in the active view are filtered out here, so the
            // lookup inside the loop always returns a box.
            foreach (var element in uidocument.Selection.GetElementIds()
                .Select(id => document.GetElement(id))
                .Where(e => e.get_BoundingBox(view) is not null))
            {
                BoundingBoxXYZ bb = element.get_BoundingBox(view);
                XYZ center = XYZ.Zero;
                // Midpoint of the box: for Min (0,0,0) and Max (4,2,6) the ray starts at (2,1,3).
                center = (bb.Max + bb.Min) / 2;

                XYZ direction = XYZ.BasisX;
                var raycast = RayCastWithElement<Wall>(document, center, direction);
                // FindNearest returns null when nothing of type T lies along the ray.
                if (raycast is not null)
                {
                    raycast.GetReference();

                    // Proximity is the distance from the ray origin to the hit.
                    double proximity = raycast.Proximity;
                    var line = Line.CreateUnbound(center, direction * proximity);
                    System.Console.WriteLine(proximity);
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Finds the nearest element of class T along the ray from center in direction, searching
        /// through a 3D view.
        /// </summary>
        private ReferenceWithContext RayCastWithElement<T>(Document document, XYZ center, XYZ direction)
            where T : Element
        {
            View3D view3D = SelectOrCreateView3D(document);

            // FindReferenceTarget.Element makes the intersector report whole elements rather than
            // faces or edges.
            return new ReferenceIntersector(new ElementClassFilter(typeof(T)), FindReferenceTarget.Element, view3D)
                .FindNearest(center, direction);
        }

        /// <summary>
        /// ReferenceIntersector only accepts a 3D view, so an existing non-template one is
        /// preferred and a new one is created only when none exists.
        /// </summary>
        private View3D SelectOrCreateView3D(Document document)
        {
            var view3D = new FilteredElementCollector(document).OfClass(typeof(View3D)).Cast<View3D>()
                .FirstOrDefault(v3 => !v3.IsTemplate);
            if (view3D is not null)
            {
                return view3D;
            }

            var viewType = new FilteredElementCollector(document)
                .OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);

            // Creating a view changes the document, so it is wrapped in a transaction because the
            // command runs in manual transaction mode.
            using (var ta = new SuperTransaction(document))
            {
                ta.Start("Create 3D View");
                view3D = View3D.CreateIsometric(document, viewType.Id);
                ta.Commit();
            }

            return view3D;
        }
    }
}
