/*
 * Makes sure the wire-related global parameters exist in a project, reads them with range rules
 * applied, and lets the user edit them in a dialog. GlobalSettingController first creates any
 * missing parameters. It then opens a transaction around the dialog and builds the dialog rows
 * from GlobalSetting.json descriptions in the user's language. Edits are committed only when the
 * dialog returns true. The nested static classes are the read side; some of them write corrected
 * values back, so they need an open transaction when a correction happens.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleShortcuts;
using zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters;
using zalrator.WireInConduit.Revit.Models.Description;
using zalrator.WireInConduit.Revit.Models.Model.GlobalParameters;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting
{
    internal class GlobalSettingConfig
    {
        public static void WireGlobalParameter(Document document)
        {
            // Groups the three transactions below; Assimilate merges them into a single undo entry
            // named Global Parameter.
            using (var transaction = new TransactionGroup(document))
            {
                transaction.Start("Global Parameter");
                // Lengths, then tags, then colors, and each call commits before the next one
                // starts.
                WireLengthGlobalParameter(document);
                WireTagGlobalParameter(document);
                WireColorParameters(document);
                transaction.Assimilate();
            }
        }



        private static void WireColorParameters(Document document)
        {
            // Each Create changes the document, so every batch runs inside its own committed
            // transaction.
            using (var transaction = new Transaction(document))
            {
                transaction.Start("Global Parameters");
                new WireColorBranch().Create(document);
                new WireColorFeeder().Create(document);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Creates the multiplier and the six color-name parameters used for wire length.
        /// </summary>
        private static void WireLengthGlobalParameter(Document document)
        {
            var parameters = new IGlobalParameter[]
            {
                new WireLengthMultiply(),
                new WireLengthColorFa(),
                new WireLengthColorFb(),
                new WireLengthColorFc(),
                new WireLengthColorN(),
                new WireLengthColorT(),
                new WireLengthColorR(),
            };

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Create WireLength Parameter");
                foreach (var p in parameters)
                    p.Create(document);
                transaction.Commit();
            }
        }


        private static void WireTagGlobalParameter(Document document)
        {
            var parameters = new IGlobalParameter[]
            {
                new WireTagDefault(),
                new WireTagLength(),
                new WireTagPrefix(),
                new WireTagReturnCircuit(),
                new WireTagReturnJoin(),
                new WireTagRotation(),
                new WireTagSuffix(),
            };

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Create WireTag Parameter");
                foreach (var p in parameters)
                    p.Create(document);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Called in execution to clear the sufix when it is zalrator
        /// </summary>
        /// <param name="document"></param>
        /// <returns>Return true if is with zalrator</returns>
        public static bool CheckForZalratorSuffix(Document document)
        {
            // Compares the suffix with spaces removed. On a match, the suffix is reset to empty,
            // which needs an open transaction, and the caller uses true to toggle the debug menu.
            if (WireTag.Suffix(document).Equals("zalrator"))
            {
                new WireTagSuffix().Set(document, "");
                return true;
            }
            return false;
        }

        public static class WireLength
        {
            /// <summary>
            /// Clamps the multiplier to 0.5..1.5 and stores the clamped value: 2.0 is saved and
            /// returned as 1.5, and 0.2 as 0.5. Values inside the range are returned with no write.
            /// </summary>
            public static double Multiply(Document document)
            {
                var p = new WireLengthMultiply();

                var value = p.Get(document);

                if (value < 0.5)
                {
                    value = 0.5;
                    p.Set(document, value);
                }

                if (value > 1.5)
                {
                    value = 1.5;
                    p.Set(document, value);
                }

                return value;
            }
        }

        public static class WireColor
        {


            /// <summary>
            /// Color names are returned as stored, without the space removal applied to the WireTag
            /// strings.
            /// </summary>
            public static string Fa(Document document) => new WireLengthColorFa().Get(document);
            public static string Fb(Document document) => new WireLengthColorFb().Get(document);
            public static string Fc(Document document) => new WireLengthColorFc().Get(document);
            public static string N(Document document) => new WireLengthColorN().Get(document);
            public static string T(Document document) => new WireLengthColorT().Get(document);
            public static string R(Document document) => new WireLengthColorR().Get(document);
        }

        public static class WireTag
        {
            /// <summary>
            /// Non-positive lengths are returned as 0 without a write-back, so a stored -10 reads
            /// as 0 while the parameter keeps -10.
            /// </summary>
            public static double Length(Document document)
            {
                var p = new WireTagLength();

                var value = p.Get(document);

                if (value <= 0)
                    value = 0;

                return value;
            }

            public static bool ReturnJoin(Document document) => new WireTagReturnJoin().Get(document);
            public static bool ReturnCircuit(Document document) => new WireTagReturnCircuit().Get(document);
            /// <summary>
            /// All spaces are removed, so a stored "A B" is returned as "AB".
            /// </summary>
            public static string Suffix(Document document) => new WireTagSuffix().Get(document).Replace(" ", "");
            public static string Preffix(Document document) => new WireTagPrefix().Get(document).Replace(" ", "");
            public static string Default(Document document) => new WireTagDefault().Get(document).Replace(" ", "");
            public static bool IsRotation(Document document) => new WireTagRotation().Get(document);
        }
    }

    internal class GlobalSettingController : AppApplicationCommand
    {
        public GlobalSettingController(Autodesk.Revit.UI.UIApplication uiApplication) : base(uiApplication) { }

        /// <summary>
        /// Does nothing in family documents or when Api.CheckIsNotFull is true.
        /// </summary>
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
            // Runs and commits before the dialog transaction starts, so GetGlobals below can find
            // every parameter.
            GlobalSettingConfig.WireGlobalParameter(document);

            // The dialog edits parameters inside this transaction, so OK keeps the edits and any
            // other result rolls all of them back, including the suffix reset.
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(GetType().Name);
                var view = new GlobalConfigurationView(GetGlobals(), "Global Setting");
                // ShowDialog returns a nullable bool; only an explicit true commits.
                if (view.ShowDialog() == true)
                {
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
        /// Builds one row per name in GlobalSetting.json, in file order. Names with no global
        /// parameter in the document, or no description for the current language, are skipped. The
        /// tooltip is the localized text, a newline, then the description's tooltip.
        /// </summary>
        public List<GlobalParameterModel> GetGlobals()
        {
            var document = GetDocument();

            var globalParameters = new List<GlobalParameterModel>();
            var masterDescription = Api.FileService.GetFileDeserialize<MasterDescription>("GlobalSetting.json");
            var languageType = GetLanguageType().ToString();
            var globalParameterService = new GlobalParameterService();
            foreach (var nameDescription in masterDescription.Names)
            {
                string parameterName = nameDescription.Name;
                var globalParameter = globalParameterService.SelectGlobalParameter(document, parameterName);
                if (globalParameter is null)
                    continue;

                var buttonDescription = masterDescription.GetDescription(parameterName, languageType);
                if (buttonDescription == null)
                    continue;

                var model = GlobalParameterModel.New(globalParameter);
                model.Name = buttonDescription.Text;
                model.ToolTip = buttonDescription.Text + "\n" + buttonDescription.ToolTip;
                globalParameters.Add(model);
            }
            return globalParameters;
        }
    }
}
