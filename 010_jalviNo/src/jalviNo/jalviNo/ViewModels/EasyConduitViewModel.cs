/*
 * Drives a conduit window inside Revit: it lists the document's conduit types, tracks the chosen
 * type and size, and runs an auto-connect on the current selection with them. A single static
 * instance creates the window on demand, and once the window is initialized it subscribes to
 * element changes so the type list follows edits to conduit types and conduit size settings. Every
 * type or size change is written to the per-document settings, and UpdateConduitTypeModel reads
 * them back to restore the choice. Revit API work is queued through RevitTask.RunAsync, and
 * IsEnabled guards against starting a second auto-connect while one runs.
 */
using jalviNo.Models;
using jalviNo.ViewModels.Extensions;
using jalviNo.Views;
using zalrator.Revit.Async;
using zalrator.Revit.ExtensibleIdling;
using zalrator.Revit.ExtensibleIdling.Events;
using zalrator.Revit.Mvvm;
using zalrator.Revit.UI;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace jalviNo.ViewModels
{
    /// <summary>
    /// <see cref="EasyConduitViewModel"/>
    /// </summary>
    public class EasyConduitViewModel : ObservableObject
    {
        /// <summary>
        /// EasyConduitViewModel ViewModel
        /// </summary>
        public static EasyConduitViewModel ViewModel { get; set; } = new EasyConduitViewModel();
        /// <summary>
        /// <see cref="ViewAlt"/>
        /// </summary>
        public bool ViewAlt
        {
            get => viewAlt;
            // Flipped by F5 or Left Shift in the window's key handler.
            private set => Set(ref viewAlt, value);
        }
        private bool viewAlt;

        /// <summary>
        /// Inverse of ViewAlt, computed on each read.
        /// </summary>
        public bool ViewNotAlt => !ViewAlt;
        /// <summary>
        /// <see cref="IsEnabled"/>
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            private set => Set(ref isEnabled, value);
        }
        /// <summary>
        /// Starts true; cleared while an auto-connect runs, or when a Revit selection exists as the
        /// window is shown.
        /// </summary>
        private bool isEnabled = true;

        /// <summary>
        /// <see cref="ConduitType"/>
        /// </summary>
        public Models.ConduitTypeIdModel ConduitType
        {
            get => conduitType;
            set => Set(ref conduitType, value);
        }
        private Models.ConduitTypeIdModel conduitType;
        /// <summary>
        /// <see cref="Size"/>
        /// </summary>
        public Models.SizeModel Size
        {
            get => size;
            set => Set(ref size, value);
        }
        private Models.SizeModel size;

        /// <summary>
        /// ConduitTypes
        /// </summary>
        public ObservableCollection<Models.ConduitTypeIdModel> ConduitTypes { get; } = new ObservableCollection<Models.ConduitTypeIdModel>();


        /// <summary>
        /// <see cref="OnConduitTypeChanged"/>
        /// </summary>
        public void OnConduitTypeChanged()
        {
            // Size becomes what the new type's SimilarSize returns for the current size, or null
            // when no type is selected.
            Size = ConduitType?.SimilarSize(Size);

            // Saves the chosen type id for the active document; the returned task is not awaited.
            Settings.Setting.Update(data => data.Id = ConduitType.Id);
        }
        /// <summary>
        /// <see cref="OnSizeChanged"/>
        /// </summary>
        public void OnSizeChanged()
        {
            // Saves the nominal diameter, which UpdateConduitTypeModel later matches exactly
            // against the type's sizes.
            Settings.Setting.Update(data => data.Diameter = Size.NominalDiameter);
        }

        public object Icon { get; } = "Resources/zalrator.ico".GetBitmapSource();

        public static object IconDiameter { get; } = Properties.GlobalResource.ConduitTypeDiameter;

        public string Title { get; } = Api.AppVersion ?? "";

        public EasyConduitView Window { get; private set; }
        /// <summary>
        /// Restores the previous window's position on the next window created by Show.
        /// </summary>
        WindowLocation WindowLocation = new WindowLocation();

        /// <summary>
        /// EasyConduitViewModel constructor
        /// </summary>
        public EasyConduitViewModel()
        {
        }

        /// <summary>
        /// documentElementIdService
        /// </summary>
        public DocumentActiveElementIdService documentElementIdService { get; private set; }

        private const string CommandTeeConduitDeleteText = "Delete Tee Conduit Parameter";
        private const string CommandTeeConduitCreateText = "Create Tee Conduit Parameter";
        /// <summary>
        /// Set by UpdateCommandTeeConduitText from whether the parameter exists; the command checks
        /// it for the word Create to choose between creating and deleting.
        /// </summary>
        public string CommandTeeConduitText { get; private set; } = CommandTeeConduitCreateText;

        void UpdateCommandTeeConduitText(Autodesk.Revit.UI.UIApplication uiapp)
        {
            CommandTeeConduitText = CableTrayConduit.AppCableTrayConduit.ExistsParameter(uiapp) ? CommandTeeConduitDeleteText : CommandTeeConduitCreateText;
        }

        public IRelayCommand CommandTeeConduit { get; private set; }

        /// <summary>
        /// <see cref="Show"/>
        /// </summary>
        public void Show()
        {
            // The command is built once and reused by every later window.
            if (CommandTeeConduit == null)
            {
                CommandTeeConduit = new RelayCommand(() =>
                {
                    // Closes the window before queuing the parameter change.
                    Window?.Close();

                    if (CommandTeeConduitText.Contains("Create"))
                    {
                        RevitTask.RunAsync(CableTrayConduit.AppCableTrayConduit.CreateParameter);
                    }
                    else
                    {
                        RevitTask.RunAsync(CableTrayConduit.AppCableTrayConduit.DeleteParameter);
                    }
                });
            }

            // A new window is built only when none is open; Closed clears Window so the next Show
            // builds a fresh one.
            if (Window == null)
            {
                Window = new EasyConduitView();
                WindowLocation.Record(Window);

                AddPreviewKeyDown(Window);

                Window.DataContext = this;
                Window.Closed += (s, e) => Window = null;
                // Must run after Window is assigned, since it hooks events on it.
                InitializeDocumentActiveElementIdService();
            }

            // Queued on each Show, so an already open window is rechecked too.
            WindowDisableWithRevitSelection();
            Window?.Show();
            Window?.Activate();
        }

        /// <summary>
        /// InitializeDocumentActiveElementIdService
        /// </summary>
        private void InitializeDocumentActiveElementIdService()
        {
            // Revit work waits until the window's handle exists, then runs in Revit's context.
            Window.SourceInitialized += (s, e) =>
            {
                RevitTask.RunAsync(uiapp =>
                {
                    UpdateCommandTeeConduitText(uiapp);

                    // Family documents get no conduit list; the window closes instead.
                    if (uiapp.ActiveUIDocument.Document.IsFamilyDocument)
                    {
                        Close();
                        return;
                    }

                    // Matches conduit element types; kept as its own variable because change
                    // events reuse it to pick the changed type ids.
                    var conduitTypeFilter = new Autodesk.Revit.DB.LogicalAndFilter(
                            new Autodesk.Revit.DB.ElementIsElementTypeFilter(),
                            new Autodesk.Revit.DB.ElementCategoryFilter(Autodesk.Revit.DB.BuiltInCategory.OST_Conduit)
                        );

                    // Changes to conduit size settings also raise events, even though they are not
                    // types.
                    var filterClassSelect = new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.Electrical.ConduitSizeSettings));

                    var filter = new Autodesk.Revit.DB.LogicalOrFilter(conduitTypeFilter, filterClassSelect);

                    documentElementIdService = new DocumentActiveElementIdService(uiapp, filter);
                    documentElementIdService.DocumentActiveElementIdChanged += (d, o) =>
                    {
                        // A change event with no document closes the window.
                        if (o.GetDocument() == null)
                        {
                            Close();
                            return;
                        }

                        switch (o.Operation)
                        {
                            case ActiveElementIdOperation.Modified:
                            case ActiveElementIdOperation.Added:
                                var document = o.GetDocument();
                                var conduitsTyIds = new Autodesk.Revit.DB.FilteredElementCollector(document, o.GetElementIds()).WherePasses(conduitTypeFilter).ToElementIds();

                                // No changed type, for example only size settings changed: every
                                // listed type re-reads its data, and passing the collection as its
                                // own source removes nothing.
                                if (conduitsTyIds.Count == 0)
                                {
                                    ConduitTypes.Update(ConduitTypes, model => model.Update(document));
                                    break;
                                }

                                foreach (var conduitId in conduitsTyIds)
                                {
                                    // Adds a new type, or updates the listed instance that equals
                                    // the model built from the id.
                                    ConduitTypes.Update(conduitId.ToModel<Models.ConduitTypeIdModel>(), model => model.Update(document));
                                }
                                ConduitTypes.ObservableOrderBy(a => a.Description);
                                break;
                            case ActiveElementIdOperation.Deleted:
                                foreach (var id in o.GetElementIds())
                                {
                                    // Remove finds the listed model equal to the one built from
                                    // the deleted id; when none is equal, nothing changes.
                                    ConduitTypes.Remove(id.ToModel<Models.ConduitTypeIdModel>());
                                }
                                break;
                        }

                        // Re-applies the saved or fallback type and size after every handled
                        // change.
                        UpdateConduitTypeModel(o.GetDocument());
                    };
                });
            };

            Window.Closed += (s, e) =>
            {
                // Stops change notifications once the window is gone.
                documentElementIdService?.Dispose();
            };
        }

        private void AddPreviewKeyDown(EasyConduitView window)
        {
            window.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F5 || e.Key == Key.LeftShift)
                {
                    ViewAlt = !ViewAlt;
                }
            };
        }

        /// <summary>
        /// Close
        /// </summary>
        public void Close()
        {
            // An empty list makes the next auto-connect fill it again from the document.
            ConduitTypes.Clear();
            Window?.Close();
        }

        /// <summary>
        /// <see cref="ExecuteShow"/>
        /// </summary>
        public void ExecuteShow()
        {
            // Shows the window when none is open, then starts an auto-connect without awaiting;
            // Run discards any exception.
            if (Window == null)
            {
                Show();
            }

            RevitAutoConnect().Run();
        }

        void WindowDisableWithRevitSelection()
        {
            RevitTask.RunAsync(uiapp =>
            {
                var uidoc = uiapp.ActiveUIDocument;
                var document = uidoc.Document;
                var activeView = uidoc.ActiveView;

                // One or more selected elements clear IsEnabled; this method never sets it back to
                // true.
                var hasSelection = uidoc.Selection.GetElementIds().Count() >= 1;

                if (hasSelection)
                {
                    IsEnabled = false;
                }
            });
        }

        /// <summary>
        /// RevitAutoConnect
        /// </summary>
        /// <returns></returns>
        private async Task RevitAutoConnect()
        {
            // Returns at once while disabled, so a call made during a run does nothing.
            if (!this.IsEnabled) return;
            this.IsEnabled = false;
            try
            {
                await RevitTask.RunAsync(uiapp =>
                {
                    var document = uiapp.ActiveUIDocument.Document;
                    var uidoc = uiapp.ActiveUIDocument;
                    var activeView = uidoc.ActiveView;

                    var selection = uidoc.Selection;
                    var elementIds = selection.GetElementIds();

                    // With nothing selected the Revit task ends here and IsEnabled is restored
                    // below.
                    if (!elementIds.Any()) return;

                    // Fills the type list when the window has not loaded it yet, using the conduit
                    // size service, then sorts by description.
                    if (!ConduitTypes.Any())
                    {
                        var service = new Services.ConduitSizeService();

                        foreach (var conduitTypeId in service.SelectConduitTypes(document).Select(e => e.Id))
                        {
                            ConduitTypes.Update(conduitTypeId.ToModel<Models.ConduitTypeIdModel>(), model => model.Update(document));
                        }

                        ConduitTypes.ObservableOrderBy(e => e.Description);
                    }

                    var elements = elementIds.Select(id => document.GetElement(id));
                    var conduits = elements.OfType<Autodesk.Revit.DB.Electrical.Conduit>();

                    // First restores the saved or fallback type and size.
                    UpdateConduitTypeModel(document);

                    // A single selected conduit overrides that with its own type and the first
                    // listed size whose nominal diameter is at least the conduit's diameter.
                    if (elements.Count() == 1 && conduits.Any())
                    {
                        var conduit = conduits.First();
                        UpdateConduitTypeModel(conduit);
                    }

                    var easyConduit = new EasyConduit(uiapp);
                    // Connects the selection using the current type id and nominal diameter.
                    easyConduit.AutoConnectWithConduitTypeId(ConduitType.Id, Size.NominalDiameter);
                });
            }
            catch (Exception)
            {
            }
            // Reached after success or a caught exception, so the window is re-enabled either way
            // once past the guard.
            this.IsEnabled = true;
        }

        private void UpdateConduitTypeModel(Autodesk.Revit.DB.Document document)
        {
            if (Settings.Setting.TryGet(document, out var data))
            {
                // Type is matched by saved id and size by exact saved diameter; either becomes
                // null when nothing matches.
                ConduitType = ConduitTypes.FirstOrDefault(e => e.Id == data.Id);
                Size = ConduitType?.Sizes.FirstOrDefault(e => e.NominalDiameter == data.Diameter);
            }
            // Fallbacks keep any current value, else take the first type and its first size.
            // Example: a saved id missing from the list gives null, then the first listed type.
            ConduitType = ConduitType ?? ConduitTypes.FirstOrDefault();
            Size = Size ?? ConduitType?.Sizes.FirstOrDefault();
        }

        private void UpdateConduitTypeModel(Autodesk.Revit.DB.Electrical.Conduit conduit)
        {
            var diameter = conduit.Diameter;
            var conduitTypeId = conduit.GetTypeId();

            ConduitType = ConduitTypes.FirstOrDefault(type => type.Id == conduitTypeId);
            // Example: sizes listed as 0.5, 0.75, 1.0 and a conduit diameter of 0.6 give 0.75; a
            // diameter above every size gives null.
            Size = ConduitType.Sizes.FirstOrDefault(size => size.NominalDiameter >= conduit.Diameter);
        }
    }
    internal static class TaskExtension
    {
        /// <summary>
        /// Awaits the task and drops any exception, so none escapes this async void.
        /// </summary>
        internal static async void Run(this Task task)
        {
            try { await task; } catch { }
        }
    }
}
