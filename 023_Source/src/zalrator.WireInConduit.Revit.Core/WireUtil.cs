/*
 * Runs the wire type service on the current Revit document, wrapping each call in a transaction
 * that it starts and commits itself, so the service's changes are applied together as one step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Resources;

namespace zalrator.WireInConduit
{
    public class WireTypeController : AppApplicationCommand
    {
        private readonly Services.WireTypeService wireTypeService;

        public WireTypeController(Autodesk.Revit.UI.UIApplication uiApplication) : base(uiApplication)
        {
            this.wireTypeService = new Services.WireTypeService();
        }

        public void PurgeWireTypes()
        {
            var document = this.GetDocument();

            using (var t = new Transaction(document))
            {
                t.Start(StringTable.Text717());
                this.wireTypeService.PurgeWireTypes(document);
                t.Commit();
            }
        }

        /// <summary>
        /// Creates a single wire type whose name comes from StringTable.
        /// </summary>
        public void Create()
        {
            var document = this.GetDocument();

            using (var t = new Transaction(document))
            {
                t.Start(StringTable.Text718());
                this.wireTypeService.CreateWireType(document, StringTable.Text290());
                t.Commit();
            }
        }
    }
}
