/*
 * Lists the document's electrical circuits in a grid and lets the user hide or unhide each one in
 * the active view. ShowDialog opens one transaction and shows a grid of Model rows. Space or a
 * double click on the selected rows calls ToggleHiddenItems, which flips each Model through
 * SwapHidden. The transaction is committed when the dialog closes, however it was closed, so every
 * toggle is kept. Model reads its starting hidden state from the active view and raises change
 * notifications so that the grid updates.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Resources;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views.Utils;

namespace zalrator.WireInConduit.Revit.Core.Controller
{
    public class ElectricalHideController
    {
        public void ShowDialog(UIApplication uiapp)
        {
            var uidoc = uiapp.ActiveUIDocument;
            var doc = uidoc.Document;

            var electricalSystemService = new ElectricalSystemService();

            // Both sorts are stable, so rows are grouped by base equipment name, with circuit
            // names in order within each group. A circuit with no base equipment has a null key,
            // which sorts first.
            var models = electricalSystemService.SelectElectricalCircuit(doc)
                .OrderBy(e => e.Name)
                .OrderBy(e => e.BaseEquipment?.Name)
                .Select(e => new Model(e));

            var name = StringTable.EZ();

            using (var transaction = new Transaction(doc))
            {
                transaction.Start(name);
                DataGridView dataGridView = new DataGridView(models, name);
                dataGridView.KeyPressItems += (Key key, System.Collections.IList iItems) =>
                {
                    if (key == Key.Space)
                    {
                        ToggleHiddenItems(iItems);
                    }
                };

                dataGridView.MouseDoubleClickItems += (System.Collections.IList obj) =>
                {
                    ToggleHiddenItems(obj);
                };

                dataGridView.ShowDialog();
                // Commit runs whatever ShowDialog returned, so hide changes are not undone when
                // the dialog is cancelled.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Rows that are not Model objects are skipped by OfType.
        /// </summary>
        internal static void ToggleHiddenItems(System.Collections.IList iItems)
        {
            var items = iItems.OfType<Model>();
            foreach (var item in items)
            {
                item.SwapHidden();
            }
        }

        /// <summary>
        /// Model
        /// </summary>
        public class Model : INotifyPropertyChanged
        {
            private ElectricalSystem _electricalSystem;

            public Model(ElectricalSystem electricalSystem)
            {
                ElectricalSystem = electricalSystem;
                // Hidden starts from the view's current state, so the first toggle reverses what
                // the view actually shows.
                Hidden = Update();
            }

            internal ElectricalSystem ElectricalSystem
            {
                get => _electricalSystem;
                set
                {
                    // Setting the same system again raises no notifications. A new system also
                    // refreshes Equipment, Name and System, since those read from it.
                    if (object.Equals(_electricalSystem, value)) return;
                    _electricalSystem = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(ElectricalSystem)));
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Equipment)));
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Name)));
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(System)));
                }
            }

            public string Equipment
            {
                get => ElectricalSystem?.BaseEquipment?.Name;
            }
            public string Name
            {
                get => ElectricalSystem?.Name;
            }
            /// <summary>
            /// Falls back to UndefinedSystemType when no system is set.
            /// </summary>
            public ElectricalSystemType System => ElectricalSystem?.SystemType ?? ElectricalSystemType.UndefinedSystemType;

            private bool _Hidden;
            public bool Hidden
            {
                get => _Hidden;
                private set
                {
                    if (_Hidden == value) return;
                    _Hidden = value;
                    RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Hidden)));
                }
            }
            /// <summary>
            /// Uses the cached Hidden flag, not a fresh query of the view, to choose between hide
            /// and unhide. It then flips the flag and notifies the grid.
            /// </summary>
            public void SwapHidden()
            {
                var transactionService = new ViewHideElementService();
                var view = ElectricalSystem.Document.ActiveView;
                if (Hidden)
                {
                    transactionService.UnhideElements(view, ElectricalSystem);
                }
                else
                {
                    transactionService.HideElements(view, ElectricalSystem);
                }
                Hidden = !Hidden;
            }
            /// <summary>
            /// Any exception from the lookup makes the row read as visible.
            /// </summary>
            private bool Update()
            {
                try
                {
                    var transactionService = new ViewHideElementService();
                    return transactionService.IsHidden(ElectricalSystem.Document.ActiveView, ElectricalSystem);
                }
                catch { }
                return false;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
            {
                PropertyChanged?.Invoke(this, eventArgs);
            }
        }
    }
}
