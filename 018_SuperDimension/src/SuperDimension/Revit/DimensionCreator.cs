using Autodesk.Revit.DB;

namespace zalrator.SuperDimension.Services
{
    /// <summary>
    /// DimensionCreator
    /// </summary>
    public class DimensionCreator
    {
        public DimensionCreator()
        {
        }
    }
}
