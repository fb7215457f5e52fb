using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace zalrator.ElectricalUtils.Services
{
    public partial class CircuitService
    {
        /// <summary>
        /// The power panels: electrical equipment whose family is a panel board, transformer or switch board.
        /// </summary>
        public IEnumerable<FamilyInstance> GetElectricalPanels(Document document)
        {
            var partTypes = new[] { PartType.PanelBoard, PartType.Transformer, PartType.SwitchBoard };
            return GetPanels(document, partTypes);
        }
    }
}
