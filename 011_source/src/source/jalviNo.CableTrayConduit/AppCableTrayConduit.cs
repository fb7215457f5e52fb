using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CableTrayConduit
{
    /// <summary>
    /// The Connect Tee part of EasyConduit: the type parameter "Tee Conduit" of the cable tray types names the tee family
    /// type ("Family: Type" or the type's name) that is placed where a conduit ends on a cable tray of the type.
    /// </summary>
    public static class AppCableTrayConduit
    {
        internal const string ParameterName = "Tee Conduit";
        private static readonly Guid ParameterGuid = new Guid("3c5e8f0a-9d2b-4c71-8e64-011a7e0c0d01");

        public static bool ExistsParameter(UIApplication uiapp)
        {
            return FindDefinition(uiapp.ActiveUIDocument.Document) != null;
        }

        /// <summary>
        /// Binds the shared type parameter to the cable tray category (its definition is written to a shared parameter
        /// file in the temporary folder; the user's shared parameter file stays set).
        /// </summary>
        public static void CreateParameter(UIApplication uiapp)
        {
            var document = uiapp.ActiveUIDocument.Document;
            if (FindDefinition(document) != null) return;

            var application = uiapp.Application;
            var sharedParametersFilename = application.SharedParametersFilename;
            using (var temp = new TempResourceExtractor())
            {
                try
                {
                    var file = Path.Combine(temp.Folder, ToolFileName);
                    File.WriteAllText(file, "");
                    application.SharedParametersFilename = file;
                    var definition = application.OpenSharedParameterFile().Groups.Create(TransactionNameExtensions.ToolName.Trim())
                        .Definitions.Create(new ExternalDefinitionCreationOptions(ParameterName, SpecTypeId.String.Text) { GUID = ParameterGuid });

                    var categories = application.Create.NewCategorySet();
                    categories.Insert(Category.GetCategory(document, BuiltInCategory.OST_CableTray));

                    using (var transaction = new Transaction(document, Resources.AppStrings.TransactionName()))
                    {
                        transaction.Start();
                        transaction.AppendSuffixToName();
                        document.ParameterBindings.Insert(definition, application.Create.NewTypeBinding(categories));
                        transaction.Commit();
                    }
                }
                finally
                {
                    application.SharedParametersFilename = sharedParametersFilename;
                }
            }
        }

        public static void DeleteParameter(UIApplication uiapp)
        {
            var document = uiapp.ActiveUIDocument.Document;
            var definition = FindDefinition(document);
            if (definition == null) return;

            using (var transaction = new Transaction(document, Resources.AppStrings.TransactionName()))
            {
                transaction.Start();
                transaction.AppendSuffixToName();
                document.ParameterBindings.Remove(definition);
                transaction.Commit();
            }
        }

        private const string ToolFileName = "EasyConduitSharedParameters.txt";

        private static Definition FindDefinition(Document document)
        {
            var iterator = document.ParameterBindings.ForwardIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                if (iterator.Key.Name == ParameterName) return iterator.Key;
            }
            return null;
        }
    }
}
