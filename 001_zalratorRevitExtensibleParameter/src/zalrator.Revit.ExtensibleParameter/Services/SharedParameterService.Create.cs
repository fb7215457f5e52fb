using Autodesk.Revit.DB;
using System;
using System.IO;

namespace zalrator.Revit.ExtensibleParameter.Services
{
    public partial class SharedParameterService
    {
        /// <summary>
        /// Group of the temporary shared parameter file that holds the new definition.
        /// </summary>
        const string SharedParameterGroupName = "SharedParameterService";

        /// <summary>
        /// Creates the definition in a temporary shared parameter file and binds it to the <paramref name="categorySet"/>
        /// as an instance or type binding; the document's shared parameter file is left as it was.
        /// </summary>
        bool CreateSharedParameter(Document document, string name, ForgeParameterType type, ForgeGroupType group,
            CategorySet categorySet, string description, bool instance, Guid guid, bool userModifiable)
        {
            var application = document.Application;
            var sharedParametersFilename = application.SharedParametersFilename;
            var temporaryFilename = Path.GetTempFileName();
            try
            {
                application.SharedParametersFilename = temporaryFilename;
                var definitionFile = application.OpenSharedParameterFile();
                var definitionGroup = definitionFile.Groups.Create(SharedParameterGroupName);
                var options = new ExternalDefinitionCreationOptions(name, type)
                {
                    GUID = guid,
                    Description = description ?? string.Empty,
                    UserModifiable = userModifiable
                };
                var definition = definitionGroup.Definitions.Create(options);

                Binding binding = instance ?
                    (Binding)application.Create.NewInstanceBinding(categorySet) :
                    application.Create.NewTypeBinding(categorySet);

                return document.ParameterBindings.Insert(definition, binding, group);
            }
            finally
            {
                application.SharedParametersFilename = sharedParametersFilename;
                File.Delete(temporaryFilename);
            }
        }
    }
}
