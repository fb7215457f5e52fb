/*
 * Runs one dimensioning pass on the active document and view. The current selection ids, the
 * chosen dimension type and the direction flags are passed to a new DimensionCreator.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;

namespace zalrator.SuperDimension.Controllers
{
    internal class DimensionController
    {
        private readonly UIApplication uiapp;

        public DimensionController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
        }

        /// <summary>
        /// With the defaults, dimensionType is null and only the up flag is set.
        /// </summary>
        public void Execute(DimensionType dimensionType = null, bool up = true, bool right = false, bool others = false)
        {
            var uidocument = uiapp.ActiveUIDocument;
            var document = uidocument.Document;
            var view = uidocument.ActiveView;
            var selection = uidocument.Selection;

            DimensionCreator creator = new DimensionCreator();
            creator.Create(document, view, selection.GetElementIds(), dimensionType, up, right, others);
        }
    }
}
