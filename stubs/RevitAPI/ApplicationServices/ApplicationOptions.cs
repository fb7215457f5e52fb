// Part of the stand-in for Autodesk Revit: the application's options (electrical discipline, short-curve tolerance, background colour).
namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public bool IsElectricalEnabled { get; set; } = true;
        public double ShortCurveTolerance => 0.00256026455729167;
        public DB.Color BackgroundColor { get; set; } = new DB.Color(255, 255, 255);
    }
}
