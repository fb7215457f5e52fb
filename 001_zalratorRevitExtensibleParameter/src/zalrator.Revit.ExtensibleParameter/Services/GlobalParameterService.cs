/*
 * Finds, creates and deletes Revit global parameters, described by a GlobalParameterSetting.
 * Lookups list every global parameter in the document and match names without regard to case.
 * Create returns an existing parameter of the same name instead of adding a second one, and it
 * returns null when the document does not allow global parameters. Create and Delete change the
 * document, so the caller needs an open transaction.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.ExtensibleParameter.Services
{
    /// <summary>
    /// GlobalParameterService
    /// </summary>
    public class GlobalParameterService
    {
        public IList<GlobalParameter> Select(Document document)
        {
            return GlobalParametersManager.GetAllGlobalParameters(document)
               .Select(id => document.GetElement(id) as GlobalParameter)
               .ToList();
        }
        public GlobalParameter Select(Document document, string name)
        {
            // The search name is lowercased once and each parameter name on every comparison, so
            // "Width" matches "WIDTH"; a null name throws here.
            name = name.ToLower();
            return Select(document)
                .FirstOrDefault(e => e.Name.ToLower().Equals(name));
        }
        public GlobalParameter Select(Document document, GlobalParameterSetting globalParameterSetting)
        {
            return Select(document, globalParameterSetting.Name);
        }
        public GlobalParameter Create(Document document, GlobalParameterSetting globalParameterSetting)
        {
            return CreateGlobalParameter(document,
                                            globalParameterSetting.Name,
                                            globalParameterSetting.Type,
                                            globalParameterSetting.Group,
                                            globalParameterSetting.Value
                                           );
        }
        GlobalParameter CreateGlobalParameter(Document document, string name, ForgeParameterType datatype, ForgeGroupType group, object value = null)
        {
            if (!GlobalParametersManager.AreGlobalParametersAllowed(document))
                return null;

            var globalParameter = Select(document, name);

            // An existing parameter is returned unchanged; its type, group and value are not
            // updated from the arguments.
            if (globalParameter != null)
                return globalParameter;

            globalParameter = GlobalParameter.Create(document, name, datatype);

            // The group is set on the new parameter's definition before the value is applied;
            // value defaults to null when not given.
            globalParameter.GetDefinition().SetForgeGroupTypeId(group);
            globalParameter.SetValue<object>(value);

            return globalParameter;
        }
        public ICollection<ElementId> Delete(Document document, GlobalParameterSetting globalParameterSetting)
        {
            var globalParameter = Select(document, globalParameterSetting.Name);
            if (globalParameter != null)
                return Delete(document, globalParameter);

            // Returns an empty list when no parameter has that name, so callers always get a
            // collection.
            return new List<ElementId>();
        }
        public ICollection<ElementId> Delete(Document document, GlobalParameter globalParameter)
        {
            return document.Delete(globalParameter.Id);
        }
    }
}
