/*
 * Static entry points that run dimensioning through RevitTask.RunAsync, which hands each lambda a
 * UIApplication. The dimension type to use is stored beforehand by SetDimensionType in a shared
 * static field. The horizontal and vertical commands resolve that stored type in the current
 * document and run DimensionController only if it resolves, so their task result reports whether
 * anything ran.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.Async;
using zalrator.SuperDimension.Extensions;
using zalrator.SuperDimension.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace zalrator.SuperDimension.Controllers
{
    public class RevitTaskDimension
    {
        /// <summary>
        /// Shared by every call. It is null until SetDimensionType is called, and it is cleared
        /// again whenever the lookup fails.
        /// </summary>
        private static DimensionTypeModel DimensionTypeModel;

        internal static Task<bool> ExecuteHorizontal()
        {
            return RevitTask.RunAsync((uiapp) =>
            {
                if (IsDimensionTypeValid(uiapp.ActiveUIDocument.Document, out var dimensionType))
                {
                    var dimensionController = new DimensionController(uiapp);
                    // Horizontal means right is set and up is cleared; ExecuteVertical uses the
                    // opposite pair.
                    dimensionController.Execute(dimensionType, up: false, right: true, others: false);
                    return true;
                }
                return false;
            });
        }

        internal static Task<bool> ExecuteVertical()
        {
            return RevitTask.RunAsync((uiapp) =>
            {
                if (IsDimensionTypeValid(uiapp.ActiveUIDocument.Document, out var dimensionType))
                {
                    var dimensionController = new DimensionController(uiapp);
                    dimensionController.Execute(dimensionType, up: true, right: false, others: false);
                    return true;
                }
                return false;
            });
        }

        internal static Task<IEnumerable<DimensionType>> SelectDimensionTypes()
        {
            return RevitTask.RunAsync((uiapp) =>
            {
                var document = uiapp?.ActiveUIDocument?.Document;
                // With no open document, an empty list is returned rather than null.
                if (document == null) return new List<DimensionType>();
                IEnumerable<DimensionType> dimensionTypes = new FilteredElementCollector(document)
                .WhereElementIsElementType()
                .OfClass(typeof(DimensionType))
                .OfType<DimensionType>()
                .Where(e => e.StyleType == DimensionStyleType.Linear)
                .Where(e => e.GetSimilarTypes().Any())
                .ToList();
                return dimensionTypes;
            });
        }

        /// <summary>
        /// Succeeds only when the stored id resolves to a DimensionType in this document. A null
        /// model makes the Id access throw, and the empty catch turns that into false, as does an
        /// id missing from the document.
        /// </summary>
        private static bool IsDimensionTypeValid(Document document, out DimensionType dimensionType)
        {
            dimensionType = null;
            try
            {
                dimensionType = document.GetElement(DimensionTypeModel.Id) as DimensionType;
                if (dimensionType != null) return true;
            }
            catch
            {
            }
            // After a failure the caller must call SetDimensionType again before either execute
            // method will run.
            DimensionTypeModel = null; // If Invalid set null
            return false;
        }

        internal static void SetDimensionType(DimensionTypeModel dimensionTypeModel)
        {
            DimensionTypeModel = dimensionTypeModel;
        }
    }
}
