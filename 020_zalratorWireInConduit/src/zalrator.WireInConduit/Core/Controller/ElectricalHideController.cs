/*
 * Shows a grid of selected electrical circuits and lets the user hide or unhide each one in the
 * active view by pressing Space or double-clicking rows. Each row wraps one circuit and remembers
 * whether it is hidden; toggling calls the hide service and flips that flag. A single transaction
 * stays open for the whole modal dialog and is committed when the dialog closes, whatever its
 * result, so all toggles become one undo step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views.Utils;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace zalrator.WireInConduit.Revit.Core.Controller
{
    /// <summary>
    /// ElectricalHideController
    /// </summary>
    public class ElectricalHideController
    {
        /// <summary>
        /// ShowDialog
        /// </summary>
        /// <param name="uiapp"></param>
        public void ShowDialog(UIApplication uiapp)
        {
            var uIDocument = uiapp.ActiveUIDocument;
            var document = uIDocument.Document;

            ElectricalSystemService electricalSystemService = new ElectricalSystemService();


            // Rows sort by base equipment name and then by circuit name, because the later OrderBy
            // becomes the main key. Circuits with no base equipment have a null key and come
            // first. The Select is lazy, so rows are built when the grid enumerates them.
            var models = electricalSystemService.SelectElectricalCircuit(document)
                .OrderBy(e => e.Name)
                .OrderBy(e => e.BaseEquipment?.Name)
                .Select(e => new Model(e));

            var name = "ElectricalSystem View Hide/Unhide";

            using Transaction transaction = new Transaction(document);
            // The transaction is opened before the dialog so each hide or unhide made during it
            // runs inside this transaction.
            transaction.Start(name);

            DataGridView view = new DataGridView(models, name);

            view.KeyPressItems += (Key key, IList models) =>
            {
                if (key == Key.Space)
                    ToggleHidden(models);
            };

            view.MouseDoubleClickItems += (IList models) =>
            {
                ToggleHidden(models);
            };

            view.ShowDialog();

            transaction.Commit();
        }
        /// <summary>
        /// Items that are not Model rows are skipped. Each selected row flips on its own, so a
        /// selection mixing hidden and shown rows swaps each one rather than making them all alike.
        /// </summary>
        internal static void ToggleHidden(IList models)
        {
            foreach (var model in models.OfType<Model>())
            {
                model.SwapHidden();
            }
        }

        public class Model : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public Model(ElectricalSystem electricalSystem)
            {
                ElectricalSystem = electricalSystem;
                // The hidden state is read once at construction; later changes made outside this
                // row are not seen.
                Hidden = GetIsHidden();
            }
            public string Equipment => ElectricalSystem?.BaseEquipment?.Name;
            public string Name => ElectricalSystem?.Name;
            public ElectricalSystemType System => ElectricalSystem?.SystemType ?? ElectricalSystemType.UndefinedSystemType;
            public bool Hidden { get; private set; }
            /// <summary>
            /// Works on the view that is active at call time. It chooses unhide or hide from the
            /// flag alone, so it relies on Hidden matching that view.
            /// </summary>
            public void SwapHidden()
            {
                ViewHideElementService viewIsolateService = new ViewHideElementService();
                var view = ElectricalSystem.Document.ActiveView;

                if (Hidden)
                {
                    viewIsolateService.UnhideElements(view, new Element[] { ElectricalSystem });
                }
                else
                {
                    viewIsolateService.HideElements(view, new Element[] { ElectricalSystem });
                }
                Hidden = !Hidden;
            }
            /// <summary>
            /// Any exception is swallowed and reported as not hidden.
            /// </summary>
            bool GetIsHidden()
            {
                try
                {
                    ViewHideElementService viewIsolateService = new ViewHideElementService();
                    var view = ElectricalSystem.Document.ActiveView;
                    return viewIsolateService.IsHidden(view, ElectricalSystem);
                }
                catch { }
                return false;
            }
            internal ElectricalSystem ElectricalSystem { get; set; }
        }
    }
}
