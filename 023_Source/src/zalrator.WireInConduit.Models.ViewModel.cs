/*
 * Wraps a Revit view so that a list shows it by name, and GetView hands back the wrapped view.
 */
using Autodesk.Revit.DB;
#nullable disable
namespace zalrator.WireInConduit.Models
{
    public class ViewModel
    {
        private readonly View _view;
        public ViewModel(View view)
        {
            _view = view;
        }
        public View GetView()
        {
            return _view;
        }

        public override string ToString()
        {
            // A null name shows as an empty string rather than failing.
            return _view.Name ?? string.Empty;
        }
    }
}
