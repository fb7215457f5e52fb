/*
 * Describes the "Circuit Name" shared parameter as a text instance parameter on electrical
 * circuits that users cannot edit. Creation, lookup and value access all go through that one
 * description.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.CircuitName.Services
{
    public class CircuitNameSharedParameterService
    {
        private readonly SharedParameterService sharedParameterService;

        public CircuitNameSharedParameterService()
        {
            this.sharedParameterService = new SharedParameterService();
        }

        /// <summary>
        /// A new setting object is built on every call, so a caller that changes it does not affect
        /// any other caller.
        /// </summary>
        public SharedParameterSetting GetSharedParameterCircuitName()
        {
            var setting = new SharedParameterSetting();
            setting.Name = "Circuit Name";
            setting.Description = "Circuit Name";
            setting.Categories = new[] { BuiltInCategory.OST_ElectricalCircuit };
            setting.Type = SpecTypeId.String.Text;
            setting.Group = GroupTypeId.ElectricalLoads;
            setting.Instance = true;
            setting.Guid = new Guid("ACD44EFF-36F3-4F10-B273-0D4DE25E6B16");
            setting.UserModifiable = false;
            return setting;
        }

        public bool Create(Document document)
        {
            return sharedParameterService.Create(document, GetSharedParameterCircuitName());
        }

        /// <summary>
        /// Matching is by GUID, not by name. Revit returns null when the element does not carry the
        /// parameter.
        /// </summary>
        public Parameter GetCircuitNameParameter(Element element)
        {
            return element.get_Parameter(GetSharedParameterCircuitName().Guid);
        }

        public SharedParameterElement GetCircuitNameSharedParameter(Document document)
        {
            return sharedParameterService.Select(document, GetSharedParameterCircuitName());
        }
    }
}
