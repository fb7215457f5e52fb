/*
 * Runs the global-setting command. It does nothing for family documents or when Api.CheckIsNotFull
 * is true. Otherwise it makes sure the global parameters exist, lists those that have a
 * description for the current language, and shows them in an edit dialog. All dialog edits happen
 * inside one transaction, which is committed on OK and rolled back on cancel.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Models.Description;
using zalrator.WireInConduit.Revit.Models.Model.GlobalParameters;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting
{
    class GlobalSettingController : AppApplicationCommand
    {
        public GlobalSettingController(UIApplication uiApplication) : base(uiApplication)
        {
        }

        public void Execute()
        {
            if (GetDocument().IsFamilyDocument)
                return;
            if (Api.CheckIsNotFull)
                return;

            ExecuteGlobalSettingUI();
        }

        private void ExecuteGlobalSettingUI()
        {
            var document = GetDocument();

            // The parameters are created and committed before the dialog's transaction opens, so
            // GetGlobals can find them. A cancel later does not undo their creation.
            GlobalSettingConfig.WireGlobalParameter(document);

            using (var transaction = new Transaction(document))
            {
                // The transaction stays open while the modal dialog runs, which lets the view
                // change parameter values directly. RollBack then discards all of those changes.
                transaction.Start(GetType().Name);

                var globals = GetGlobals();

                var globalConfigurationView = new GlobalConfigurationView(globals, "Global Setting");

                if (globalConfigurationView.ShowDialog() == true)
                {
                    // The suffix is reset inside the same transaction, so the reset is committed
                    // together with the user's edits. The debug menu is toggled only when a reset
                    // actually happened.
                    if (GlobalSettingConfig.CheckForZalratorSuffix(document))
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
        }

        /// <summary>
        /// Builds one model per name in the "GlobalSetting.json" description file, in the order the
        /// file lists them. A name is skipped when the document has no global parameter of that
        /// name, or when no description exists for the current language. The tooltip is the display
        /// text, a newline, then the description tooltip.
        /// </summary>
        public List<GlobalParameterModel> GetGlobals()
        {
            var document = GetDocument();
            var globalParameterModels = new List<GlobalParameterModel>();
            var masterDescription = Api.FileService.GetFileDeserialize<MasterDescription>($"{nameof(GlobalSetting)}.json");
            var language = GetLanguageType().ToString();

            var globalParameterService = new GlobalParameterService();
            foreach (var nameDescription in masterDescription.Names)
            {
                var name = nameDescription.Name;
                var globalParameter = globalParameterService.SelectGlobalParameter(document, name);
                if (globalParameter is not null)
                {
                    var buttonDescription = masterDescription.GetDescription(name, language);
                    if (buttonDescription is not null)
                    {
                        var globalParameterModel = GlobalParameterModel.New(globalParameter);
                        globalParameterModel.Name = buttonDescription.Text;
                        globalParameterModel.ToolTip = buttonDescription.Text + "\n" + buttonDescription.ToolTip;
                        globalParameterModels.Add(globalParameterModel);
                    }
                }
            }

            return globalParameterModels;
        }
    }
}
