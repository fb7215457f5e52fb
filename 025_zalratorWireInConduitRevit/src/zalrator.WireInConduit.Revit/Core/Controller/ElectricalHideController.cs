/*
 * Lists the document's electrical circuits in a grid and toggles whether each one is hidden in the
 * active view. ShowDialog opens one transaction, shows DataGridView over Model wrappers and
 * commits after the dialog closes, whatever the dialog result. Pressing Space or double-clicking
 * items calls SwapHiddenModels, which flips each selected Model through ViewHideElementService.
 * Each Model reads its hidden state once, at construction, and then flips its own flag after every
 * hide or unhide.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using PropertyChanged;
using zalrator.Revit.UI;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views.Utils;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.Controller
{
    public class ElectricalHideController
    {
        public void ShowDialog(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            View activeView = uidoc.ActiveView;
            Autodesk.Revit.UI.Selection.Selection selection = uidoc.Selection;

            var electricalSystemService = new ElectricalSystemService();
            // Because the sorts are stable, equipment name is the primary key and circuit name
            // breaks ties; circuits with no base equipment have a null key and sort first.
            var models = electricalSystemService.SelectElectricalCircuit(doc)
                .OrderBy(e => e.Name).OrderBy(e => e.BaseEquipment?.Name)
                .Select(e => new Model(e));

            string TransactionName = "ElectricalSystem View Hide/Unhide";
            // The transaction starts before the dialog, so hide and unhide calls triggered from
            // the grid run inside it. It is committed even when the dialog is simply closed.
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start(TransactionName);

                var dataGridView = new DataGridView(models, TransactionName);

                dataGridView.KeyPressItems += (key, models) =>
                {
                    if (key == System.Windows.Input.Key.Space)
                    {
                        SwapHiddenModels(models);
                    }
                };

                dataGridView.MouseDoubleClickItems += (models) =>
                {
                    SwapHiddenModels(models);
                };

                dataGridView.ShowDialog();

                transaction.Commit();
            }
        }

        internal static void SwapHiddenModels(IList models)
        {
            // OfType skips any selected item that is not a Model.
            foreach (Model model in models.OfType<Model>())
            {
                model.SwapHidden();
                var electricalSystem = model.ElectricalSystem;
            }
        }

        public class Model : INotifyPropertyChanged
        {
            public Model(ElectricalSystem electricalSystem)
            {
                ElectricalSystem = electricalSystem;
                Hidden = GetIsHidden();
            }

            public string Equipment => ElectricalSystem?.BaseEquipment?.Name;
            public string Name => ElectricalSystem?.Name;
            public ElectricalSystemType System => ElectricalSystem?.SystemType ?? ElectricalSystemType.UndefinedSystemType;

            /// <summary>
            /// PropertyChanged.Fody raises change notifications for the three derived columns
            /// whenever ElectricalSystem is set.
            /// </summary>
            [AlsoNotifyFor(nameof(Equipment), nameof(Name), nameof(System))]
            internal ElectricalSystem ElectricalSystem { get; set; }

            public bool Hidden { get; private set; }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Hidden is flipped only after the service call returns, so an exception leaves the
            /// stored state unchanged.
            /// </summary>
            public void SwapHidden()
            {
                var viewHideElementService = new ViewHideElementService();
                var activeView = ElectricalSystem.Document.ActiveView;

                if (Hidden)
                {
                    viewHideElementService.UnhideElements(activeView, ElectricalSystem);
                }
                else
                {
                    viewHideElementService.HideElements(activeView, ElectricalSystem);
                }

                Hidden = !Hidden;
            }

            private bool GetIsHidden()
            {
                try
                {
                    var viewHideElementService = new ViewHideElementService();
                    return viewHideElementService.IsHidden(ElectricalSystem.Document.ActiveView, ElectricalSystem);
                }
                catch { }
                return false;
            }
        }
    }
}
