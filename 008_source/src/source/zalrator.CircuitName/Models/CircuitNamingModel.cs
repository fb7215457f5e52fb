/*
 * Represents one circuit naming choice for electrical equipment: either a built-in CircuitNaming
 * value or a specific CircuitNamingScheme element. GetAll builds every choice for a document,
 * Equal tests whether a panel currently uses this choice, and Update applies it to a panel.
 * Choices built from an enum value keep InvalidElementId as their scheme id. A model built from a
 * panel copies the panel's current values but leaves Name unset.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.CircuitName.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.CircuitName.Models
{
    public class CircuitNamingModel
    {
        /// <summary>
        /// InvalidElementId makes Update apply circuitNaming; any other value is assigned to the
        /// panel as its scheme id.
        /// </summary>
        internal ElementId circuitNamingSchemeId { get; set; } = ElementId.InvalidElementId;

        public CircuitNamingModel(MEPModel MEPModel)
        {
            // Copies both the scheme id and the naming type from the panel. For any other MEP
            // model the defaults remain, with an invalid scheme id and the default naming value.
            if (MEPModel is ElectricalEquipment electricalEquipment)
            {
                circuitNamingSchemeId = electricalEquipment.CircuitNamingSchemeId;
                circuitNaming = electricalEquipment.GetCircuitNamingSchemeType();
            }
        }
        public CircuitNamingModel(CircuitNaming circuitNaming)
        {
            this.circuitNaming = circuitNaming;
            // The display name is built from the enum member's name through ToSentence.
            this.Name = circuitNaming.ToString().ToSentence();
        }
        public CircuitNamingModel(CircuitNamingScheme circuitNamingScheme)
        {
            this.circuitNaming = CircuitNaming.ByCircuitNamingScheme;
            this.circuitNamingSchemeId = circuitNamingScheme.Id;
            this.Name = circuitNamingScheme.Name;
        } 

        public string Name { get; set; }
        internal CircuitNaming circuitNaming { get; set; }

        public void Update(MEPModel MEPModel)
        {
            if(MEPModel is ElectricalEquipment electricalEquipment)
            {
                // A built-in naming is applied with SetCircuitNamingSchemeType; a scheme is
                // applied by assigning its element id. Both change the panel, so an open
                // transaction is needed.
                if (circuitNamingSchemeId == ElementId.InvalidElementId)
                {
                    electricalEquipment.SetCircuitNamingSchemeType(circuitNaming);
                }
                else
                {
                    // Custom CircuitNamingScheme
                    electricalEquipment.CircuitNamingSchemeId = circuitNamingSchemeId;
                }
            }
        }

        /// <summary>
        /// Every naming type a panel can be set to, then every circuit naming scheme of the document.
        /// </summary>
        public static List<CircuitNamingModel> GetAll(Document document)
        {
            // ByCircuitNamingScheme is left out because each scheme element gets its own entry
            // below instead.
            var namings = Enum.GetValues(typeof(CircuitNaming)).Cast<CircuitNaming>()
                .Where(e => e != CircuitNaming.ByCircuitNamingScheme)
                .Select(e => new CircuitNamingModel(e));
            var schemes = new FilteredElementCollector(document)
                .OfClass(typeof(CircuitNamingScheme))
                .Cast<CircuitNamingScheme>()
                .Select(e => new CircuitNamingModel(e));
            // Built-in namings come first, in enum order, followed by the schemes in collector
            // order. A new list of new objects is built on each call.
            return namings.Concat(schemes).ToList();
        }

        /// <summary>
        /// Named Equal, not Equals, so object equality is not overridden and other code comparing
        /// these models with Equals compares references.
        /// </summary>
        public bool Equal(MEPModel MEPModel)
        {
            if (MEPModel is ElectricalEquipment electricalEquipment)
            {
                var value = electricalEquipment.GetCircuitNamingSchemeType();
                // For a scheme-based panel the ids decide, which tells two schemes apart;
                // otherwise only the naming types are compared.
                if(value == CircuitNaming.ByCircuitNamingScheme)
                    return electricalEquipment.CircuitNamingSchemeId == circuitNamingSchemeId;
                return value == circuitNaming;
            }
            // Anything that is not electrical equipment never matches.
            return false;
        }
    }
}
