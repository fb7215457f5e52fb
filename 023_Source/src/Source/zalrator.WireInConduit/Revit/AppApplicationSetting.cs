/*
 * Shows the global-settings dialog for a project document. Run drops out for family documents or
 * unlicensed sessions. ShowConfiguration then creates the wire global parameters, opens a
 * transaction and fills GlobalConfigurationView from GetGlobalParameterModels. It commits when the
 * dialog is confirmed and rolls back when it is cancelled.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CircuitParameterHelpers;
using Resources;
using zalrator.WireInConduit.Revit;
using zalrator.WireInConduit.Revit.Models.Description;
using zalrator.WireInConduit.Revit.Models.Model.GlobalParameters;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views;
using System.Collections.Generic;

namespace Commands
{
    internal class GlobalConfigurationCommand : zalrator.WireInConduit.AppApplicationCommand
    {
        public GlobalConfigurationCommand(UIApplication uiApplication) : base(uiApplication)
        {
        }

        public void Run()
        {
            var document = GetDocument();
            if (document.IsFamilyDocument)
            {
                return;
            }
            if (LicenseChecker.IsUnlicensed())
            {
                return;
            }
            this.ShowConfiguration();
        }

        private void ShowConfiguration()
        {
            var document = GetDocument();

            // Runs before the outer transaction starts and commits on its own, so the created
            // parameters stay even if the dialog is cancelled and the rollback below runs.
            ParameterInitializer.CreateParameters(document);

            using Transaction transaction = new(document);
            // Stays open across the modal dialog, so document changes made while the dialog is
            // shown are committed or rolled back together.
            transaction.Start(GetType().Name);

            var view = new GlobalConfigurationView(
                this.GetGlobalParameterModels(),
                StringTable.StringAt856()
            );

            if (view.ShowDialog() is true)
            {
                // A true result means the tag suffix was just rewritten inside this transaction;
                // the debug menu visibility is then toggled before the commit.
                if (ParameterInitializer.ClearLegacySuffix(document))
                {
                    AppMenuDebug.ToggleVisible();
                }
                transaction.Commit();
            }
            else
            {
                transaction.RollBack();
            }
        }

        /// <summary>
        /// Builds one model per description entry, in file order. An entry is kept only when the
        /// document has a global parameter of that name and the description has text for the
        /// current language; any other entry is skipped without a report.
        /// </summary>
        public List<GlobalParameterModel> GetGlobalParameterModels()
        {
            var document = GetDocument();
            List<GlobalParameterModel> result = new();

            var buttons = LicenseChecker.GetFileService2().GetFileDeserialize<MasterDescription>(StringTable.StringAt857());
            var languageType = GetLanguageType().ToString();

            GlobalParameterService globalParameterService = new();

            foreach (var item in buttons.Names)
            {
                var name = item.Name;
                var globalParameter = globalParameterService.SelectGlobalParameter(document, name);
                if (globalParameter is not null)
                {
                    var description = buttons.GetDescription(name, languageType);
                    if (description is not null)
                    {
                        var globalParameterModel = GlobalParameterModel.New(globalParameter);
                        globalParameterModel.Name = description.Text;
                        // The tooltip is the display name, then a separator string from the table,
                        // then the language-specific tooltip text.
                        globalParameterModel.ToolTip = description.Text + StringTable.Text6() + description.ToolTip;
                        result.Add(globalParameterModel);
                    }
                }
            }

            return result;
        }
    }
}
