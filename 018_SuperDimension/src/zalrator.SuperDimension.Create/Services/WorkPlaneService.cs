/*
 * Shows or hides the active work plane in a view, returning true on success and false if the call
 * throws.
 */
using Autodesk.Revit.DB;

namespace zalrator.SuperDimension.Services
{
    public class WorkPlaneService
    {
        public WorkPlaneService()
        {
        }
        public void SketchPlane(View view)
        {
        }

        /// <summary>
        /// Any exception from showing or hiding, such as a view that does not support work planes,
        /// makes the method return false.
        /// </summary>
        public bool ActiveWorkPlane(View view, bool show = true)
        {
            try
            {
                if (show)
                {
                    view.ShowActiveWorkPlane();
                }
                else
                {
                    view.HideActiveWorkPlane();
                }
                return true;
            }
            catch { }
            return false;
        }
    }
}
