/*
 * Paints every face of the currently selected elements with a material named White, found in the
 * document or created, all inside one transaction. The per-element painting and the group check
 * are left to PaintService.
 */
using zalrator.ConduitMaterial.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;

namespace zalrator.ConduitMaterial.Services
{
    public class PaintController
    {
        private readonly PaintService paintService;
        private readonly MaterialService materialService;

        public PaintController(PaintService paintService, MaterialService materialService)
        {
            this.paintService = paintService;
            this.materialService = materialService;
        }

        public void PaintAll(UIApplication uiApp)
        {
            var document = uiApp.ActiveUIDocument.Document;
            // Lazy projection: ids are resolved to elements only when the loop inside the
            // transaction enumerates them.
            var lines = uiApp.ActiveUIDocument.Selection.GetElementIds().Select(id => document.GetElement(id));

            View originView = document.ActiveView;
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Paint All");

                var materialName = "White";
                // FindMaterial is tried first; CreateMaterial runs only when it returns null.
                var material = materialService.FindMaterial(document, materialName) ?? materialService.CreateMaterial(document, materialName);

                foreach (var item in lines)
                {
                    // This overload passes IsPainted false, so faces that already carry paint are
                    // repainted too.
                    paintService.PaintElementFaces(item, material.Id);
                }

                transaction.Commit();
            }
        }
    }
}
