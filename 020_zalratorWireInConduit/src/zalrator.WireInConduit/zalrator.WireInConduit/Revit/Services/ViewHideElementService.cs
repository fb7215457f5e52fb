/*
 * Thin wrappers over Revit's element hiding in a view. Callers can pass either elements or ids.
 */
using Autodesk.Revit.DB;
using System.Linq;
namespace zalrator.WireInConduit.Revit.Services
{
    public class ViewHideElementService
    {
        public bool IsHidden(View view, Element element)
        {
            return element.IsHidden(view);
        }

        public bool IsNotHidden(View view, Element element)
        {
            return !IsHidden(view, element);
        }

        public void HideElements(View view, params Element[] elements)
        {
            // Converts elements to their ids and uses the id overload, so the empty-input check
            // lives in one place.
            HideElements(view, elements.Select(e => e.Id).ToArray());
        }

        public void HideElements(View view, params ElementId[] elementIds)
        {
            // With nothing to hide, Revit is not called at all.
            if (elementIds.Length == 0)
                return;
            view.HideElements(elementIds);
        }

        public void UnhideElements(View view, params Element[] elements)
        {
            UnhideElements(view, elements.Select(e => e.Id).ToArray());
        }

        public void UnhideElements(View view, params ElementId[] elementIds)
        {
            // Does the same empty check as HideElements before unhiding.
            if (elementIds.Length == 0)
                return;
            view.UnhideElements(elementIds);
        }
    }
}
