/*
 * Opens a modal dialog that lets the user edit the active project's cable types and conductor
 * sizes. Execute returns at once for family documents or when VersionUtils reports expiry.
 * Otherwise it first adds the wire shared parameters in a committed transaction and tries to
 * create wires, both before the dialog's transaction group starts. It then fills a
 * CableSettingViewModel with CableTypeModel and ConductorSizeModel wrappers and shows the view
 * inside a TransactionGroup. Every edit in the dialog, whether a model property setter or a
 * create, duplicate or delete command, runs its own transaction through TransactionRunner; OK
 * merges them into a single undo step and any other result rolls all of them back.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.Mvvm;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Core.Data;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using zalrator.WireInConduit.Revit.Core.Version;
using zalrator.WireInConduit.Revit.Extensions;
using zalrator.WireInConduit.Revit.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace zalrator.WireInConduit.Revit.Command
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for the command, so every model change below
    /// runs inside a transaction started here or by TransactionRunner.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [DisplayName("Command - Cable Setting")]
    public class CableSettingCommand : ExternalCommand
    {
        /// <summary>
        /// Reports success in every case, including when Execute returns early or the dialog is
        /// cancelled; the outcome is carried by the transaction group, not by this result.
        /// </summary>
        public override Result Execute(ExternalCommandData commandData)
        {
            Execute(commandData.Application);
            return Result.Succeeded;
        }

        internal static void Execute(UIApplication application)
        {
            var document = application.ActiveUIDocument.Document;
            // Family documents and an expired version end the command before anything is changed
            // or shown.
            if (document.IsFamilyDocument || VersionUtils.IsExpired())
                return;

            // Committed in its own transaction before the group opens, so the shared parameters
            // remain in the project whatever the dialog result.
            SetupWireParameters(document);

            // A failure while creating wires is only logged; the dialog still opens with whatever
            // cable types exist.
            try {
                new DataWireTypeService(application).CreateWires();
            } catch (Exception ex)
            {
                Log.Error($"{Text.FAILED_TIIMEOUT_ERROR}{ex}");
            }

            // Only element types of class CableType are collected; the sequence is lazy and is
            // enumerated once by the loop below.
            var cableTypes = new FilteredElementCollector(document)
                .WhereElementIsElementType()
                .OfClass(typeof(CableType))
                .OfType<CableType>();

            var cableSettingViewModel = new CableSettingViewModel();

            foreach (var item in cableTypes)
                cableSettingViewModel.CableTypes.Add(new CableTypeModel(item));

            // Sorted by name with string.Compare before the selection is made, so the
            // alphabetically first cable type starts selected; with no cable types
            // SelectedCableType stays null.
            cableSettingViewModel.CableTypes.Sort((a, b) => string.Compare(a.Name, b.Name));
            cableSettingViewModel.SelectedCableType = cableSettingViewModel.CableTypes.FirstOrDefault();

            // Each conductor size id is resolved to its element and wrapped together with the
            // document, which the model uses to read the wire-diameter format options.
            var conductorSizeIds = ConductorSize.GetConductorSizeIds(document);
            foreach (var conductorSizeId in conductorSizeIds)
            {
                var conductorSize = ConductorSize.GetConductorSize(document, conductorSizeId);
                cableSettingViewModel.ConductorSizes.Add(new ConductorSizeModel(document, conductorSize));
            }

            // The group must be open before ShowDialog, because each edit made while the dialog is
            // up commits its own transaction and the group collects them all.
            using (var transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start(Text.CABLE_TYPE_SETTING);

                var title = Text.WireInConduitTitle + VersionUtils.GetVersion();

                // ShowDialog returns a nullable bool; only an explicit true counts as
                // confirmation, so closing the window, false or null all fall into RollBack.
                var dialog = new CableSettingView(cableSettingViewModel, title).ShowDialog();
                if (dialog == true)
                {
                    // Assimilate merges the inner transactions into one undo entry named after the
                    // group.
                    transactionGroup.Assimilate();
                }
                else
                {
                    // Undoes every transaction committed while the dialog was open, including
                    // created, duplicated and deleted cable types and renamed conductor sizes.
                    transactionGroup.RollBack();
                }
            }
        }

        /// <summary>
        /// Runs Create for each shared parameter definition from WireTypeParameters inside one
        /// transaction that is committed after the loop; an exception from any Create leaves before
        /// Commit and the using block disposes the transaction uncommitted.
        /// </summary>
        private static void SetupWireParameters(Document document)
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start(Text.WIRE_TYPE_PARAMETER);
                foreach (var sharedParameter in WireTypeParameters.GetSharedParameters())
                {
                    sharedParameter.Create(document);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Runs a model change in a named transaction and turns any exception into a rollback, a
        /// log entry and a task dialog, so callers such as property setters never see the
        /// exception.
        /// </summary>
        public static class TransactionRunner
        {
            /// <summary>
            /// Builds a fresh RibbonItemEventArgs and returns its Application; Invoke takes the
            /// active document from it on every call.
            /// </summary>
            private static UIApplication GetApplication()
            {
                var ribbonItemEventArgs = new Autodesk.Revit.UI.Events.RibbonItemEventArgs();
                return ribbonItemEventArgs.Application;
            }

            /// <summary>
            /// Adapter for actions that do not need the document; name defaults to the calling
            /// member's name through CallerMemberName, though every caller in this file passes a
            /// Text constant.
            /// </summary>
            public static void Invoke(Action action, [CallerMemberName] string name = null)
            {
                Invoke((document) => action?.Invoke(), name);
            }
            /// <summary>
            /// The transaction is started before the action runs so the action may modify the
            /// document; afterwards the still-open transaction is handed to
            /// Extensions.ErrorHandling.
            /// </summary>
            public static void Invoke(Action<Document> action, [CallerMemberName] string name = null)
            {
                var document = GetApplication().ActiveUIDocument.Document;
                using (var transaction = new Transaction(document, name))
                {
                    transaction.Start();
                    try
                    {
                        action?.Invoke(document);
                        Extensions.Extensions.ErrorHandling(transaction);
                    }
                    catch (Exception ex)
                    {
                        // Nothing is rethrown after the rollback, log and task dialog, so a setter
                        // that called Invoke goes on to raise PropertyChanged and the bound view
                        // rereads the unchanged element value.
                        transaction.RollBack();
                        Log.Error($"{name} Error {ex}");
                        TaskDialog.Show(name, ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// View model the dialog binds to. It holds the cable type and conductor size lists, the
        /// selected cable type and four commands whose actions edit the document through
        /// TransactionRunner. Each action mirrors its change in CableTypes so the view updates
        /// without a reload.
        /// </summary>
        public class CableSettingViewModel : INotifyPropertyChanged
        {
            private readonly ObservableCollection<CableTypeModel> _cableTypes = new ObservableCollection<CableTypeModel>();
            private readonly ObservableCollection<CableTypeModel> _selectedCableTypes = new ObservableCollection<CableTypeModel>();
            private readonly ObservableCollection<ConductorSizeModel> _conductorSizes = new ObservableCollection<ConductorSizeModel>();
            private CableTypeModel _selectedCableType = default;

            public ObservableCollection<CableTypeModel> CableTypes => _cableTypes;
            public ObservableCollection<CableTypeModel> SelectedCableTypes => _selectedCableTypes;
            public CableTypeModel SelectedCableType
            {
                get => _selectedCableType;
                set
                {
                    // Equals is reference equality here, since CableTypeModel does not override
                    // it; assigning the same wrapper again raises no notification.
                    if (Equals(_selectedCableType, value))
                        return;

                    _selectedCableType = value;
                    OnPropertyChanged(nameof(SelectedCableType));
                }
            }

            public ObservableCollection<ConductorSizeModel> ConductorSizes => _conductorSizes;

            public CableSettingViewModel()
            {
                // Duplicate and delete take the list of selected rows as their parameter and share
                // one can-execute check; the two create commands take no parameter.
                CommandCreateCableType = new RelayCommand(ButtonCableTypeCreateAction);
                CommandDuplicateCableTypes = new RelayCommand<IList<CableTypeModel>>(ButtonCableTypeDuplicateAction, ButtonCableTypesCanExecuteAction);
                CommandDeleteCableTypes = new RelayCommand<IList<CableTypeModel>>(ButtonCableTypeDeleteAction, ButtonCableTypesCanExecuteAction);
                CommandCreateCableTypesAndConductorSizes = new RelayCommand(ButtonCableTypesAndConductorSizeCreateAction);
            }

            public IRelayCommand CommandCreateCableType { get; }
            public IRelayCommand<IList<CableTypeModel>> CommandDuplicateCableTypes { get; }
            public IRelayCommand<IList<CableTypeModel>> CommandDeleteCableTypes { get; }
            public IRelayCommand CommandCreateCableTypesAndConductorSizes { get; }

            /// <summary>
            /// False for a null or empty list, which keeps duplicate and delete disabled while no
            /// rows are selected.
            /// </summary>
            private bool ButtonCableTypesCanExecuteAction(IList<CableTypeModel> cableTypes)
            {
                return cableTypes != null && cableTypes.Count > 0;
            }

            private void ButtonCableTypeDuplicateAction(IList<CableTypeModel> items)
            {
                // Repeated guard, since ICommand.Execute can be called without consulting
                // CanExecute first.
                if (items == null || items.Count == 0)
                    return;

                TransactionRunner.Invoke((document) =>
                {
                    // ToArray takes a snapshot, so the loop is unaffected if the passed list
                    // changes while CableTypes is being edited.
                    foreach (var item in items.ToArray())
                    {
                        var duplicate = document.GetElement(item.GetElementId()) as CableType;
                        var newCableType = duplicate.Duplicate();
                        // New models are appended at the end of CableTypes, not in the sorted
                        // position set up in Execute.
                        CableTypes.Add(new CableTypeModel(newCableType));
                    }
                }, Text.DUPLICATE_CABLE_TYPE);
            }

            private void ButtonCableTypeDeleteAction(IList<CableTypeModel> items)
            {
                if (items == null || items.Count == 0)
                    return;

                TransactionRunner.Invoke((document) =>
                {
                    // All elements are deleted before any model is removed, so an exception during
                    // a delete reaches TransactionRunner while CableTypes is still untouched and
                    // still matches the rolled-back document.
                    foreach (var item in items.ToArray())
                    {
                        document.Delete(item.GetElementId());
                    }
                    foreach (var item in items.ToArray())
                    {
                        CableTypes.Remove(item);
                    }
                }, Text.DELETE_CABLE_TYPE);
            }

            private void ButtonCableTypeCreateAction()
            {
                // The method group is passed as Action<Document>, so the new cable type is created
                // in the document whose transaction is open.
                TransactionRunner.Invoke(OperationActionCreateCableType, Text.NEW_CABLE_TYPE);
            }

            private void ButtonCableTypesAndConductorSizeCreateAction()
            {
                TransactionRunner.Invoke(OperationActionCreateCableTypesAndConductorSizes, Text.NEW_CABLE_TYPE_AND_SIZE);
            }

            /// <summary>
            /// Must run inside an open transaction, which TransactionRunner supplies; the wrapper
            /// is appended only after Create returns.
            /// </summary>
            private void OperationActionCreateCableType(Document document)
            {
                var cableType = CableType.Create(document);
                CableTypes.Add(new CableTypeModel(cableType));
            }

            private void OperationActionCreateCableTypesAndConductorSizes(Document document)
            {
                var conductors = CableTypeExtension.CreateAndConductorSizes(document);

                foreach (var cableType in conductors)
                {
                    var model = new CableTypeModel(cableType);

                    // Matched by element id, so cable types returned by CreateAndConductorSizes
                    // that are already listed are not added a second time.
                    if (CableTypes.All(e => e.GetElementId() != model.GetElementId()))
                    {
                        CableTypes.Add(model);
                    }
                }
            }


            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
            {
                PropertyChanged?.Invoke(this, eventArgs);
            }

            protected void OnPropertyChanged(string propertyName)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Wraps one ConductorSize element as an editable row. Name writes go straight to the
        /// element, while Diameter goes through a factory that converts between the element's
        /// Diameter and text formatted with the document's wire-diameter format options.
        /// </summary>
        public class ConductorSizeModel : INotifyPropertyChanged
        {
            private Document _document;
            private ConductorSize _conductorSize;
            private ActionFormatParameterFactory _parameterFactoryDiameter;

            public event PropertyChangedEventHandler PropertyChanged;

            public ElementId GetElementId() => _conductorSize.Id;

            public ConductorSizeModel(Document document, ConductorSize conductorSize)
            {
                _document = document;
                _conductorSize = conductorSize;

                // Format options are read once here, so changes to the project units while the
                // dialog is open are not picked up.
                var forgeFormatOptions = document.GetUnits().GetForgeFormatOptions(ForgeDataTypeId.WireDiameter);
                _parameterFactoryDiameter = new ActionFormatParameterFactory(SetDiameter, GetDiameter)
                {
                    ForgeFormatOptions = forgeFormatOptions,
                };
            }

            /// <summary>
            /// Delegates handed to the factory so it reads and writes the element directly; the
            /// write only happens inside the transaction opened by the Diameter setter.
            /// </summary>
            private void SetDiameter(double value)
            {
                _conductorSize.Diameter = value;
            }

            private double GetDiameter()
            {
                return _conductorSize.Diameter;
            }

            [DisplayName("Conductor Name")]
            public string Name
            {
                get => _conductorSize.Name;
                set
                {
                    // An unchanged name returns before any transaction opens, so no empty
                    // transaction is added to the group.
                    if (string.Equals(Name, value))
                        return;

                    TransactionRunner.Invoke(() => _conductorSize.SetName(value), Text.RENAME_ACTION);
                    OnPropertyChanged(nameof(Name));
                }
            }

            [DisplayName("Diameter")]
            public string Diameter
            {
                get => _parameterFactoryDiameter?.Value; 
                set
                {
                    // The comparison is on display text, so the same value typed in a different
                    // form still runs SetValue in a transaction.
                    if (string.Equals(Diameter, value))
                        return;

                    TransactionRunner.Invoke(() => _parameterFactoryDiameter?.SetValue(value), Text.DIAMETER_CONDUCTOR);
                    // Raised even when the transaction failed; the getter then formats the
                    // element's current diameter again.
                    OnPropertyChanged(nameof(Diameter)); 
                }
            }

            protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
            {
                PropertyChanged?.Invoke(this, eventArgs);
            }

            protected void OnPropertyChanged(string propertyName)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Wraps one CableType element as a grid row. Every getter reads the element or its
        /// parameters live, and every setter returns on an unchanged value or otherwise writes
        /// through TransactionRunner under its own transaction name.
        /// </summary>
        public class CableTypeModel : INotifyPropertyChanged
        {
            private CableType _cableType;

            public event PropertyChangedEventHandler PropertyChanged;
            public ElementId GetElementId() => _cableType.Id;

            public CableTypeModel(CableType cableType)
            {
                _cableType = cableType;
            }

            [DisplayName("Cable Type\rName")]
            public string Name
            {
                get => _cableType.GetName(); 
                set
                {
                    if (string.Equals(Name, value))
                        return;

                    TransactionRunner.Invoke(() => _cableType.SetName(value), Text.RENAME_ACTION);
                    OnPropertyChanged(nameof(Name));
                }
            }

            public string Description
            {
                get
                {
                    // Read from the built-in model description parameter on each access, so the
                    // value always reflects the element, including after a rollback.
                    var xParameter = _cableType.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
                    var value = xParameter.AsString();
                    return value;
                }
                set
                {
                    if (string.Equals(Description, value))
                        return;

                    TransactionRunner.Invoke(() =>
                    {
                        var xParameter = _cableType.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
                        xParameter.Set(value);
                    }, Text.DESCRIPTION_SET);

                    OnPropertyChanged(nameof(Description));
                }
            }

            [DisplayName("Wiring Annotation\rAbbreviation")]
            public string TagMaterialName
            {
                // The extension method reads when called without a value and writes when given
                // one; the four grounding flags below follow the same pattern.
                get => _cableType.TagMaterialNameParameter();
                set
                {
                    if (string.Equals(TagMaterialName, value))
                        return;

                    TransactionRunner.Invoke(() => _cableType.TagMaterialNameParameter(value), Text.TAG_MATERIAL_SET);
                    OnPropertyChanged(nameof(TagMaterialName));
                }
            }

            [DisplayName("Shared Ground\rConductor")]
            public bool SharedGroundConductors
            {
                get => _cableType.ShareGroundConductorParameter();
                set
                {
                    // Value comparison of bools, so assigning the current value opens no
                    // transaction.
                    if (SharedGroundConductors.Equals(value))
                        return;

                    TransactionRunner.Invoke(() => _cableType.ShareGroundConductorParameter(value), Text.SHARE_GROUND_CONDUCTOR_SET);
                    OnPropertyChanged(nameof(SharedGroundConductors));
                }
            }

            [DisplayName("Ground Lighting\rDevices")]
            public bool GroundLightingDevices
            {
                get => _cableType.GroundLightingDevicesParameter();
                set
                {
                    if (GroundLightingDevices.Equals(value))
                        return;

                    TransactionRunner.Invoke(() => _cableType.GroundLightingDevicesParameter(value), Text.GROUND_LIGHTING_DEVICES_SET);
                    OnPropertyChanged(nameof(GroundLightingDevices));
                }
            }

            [DisplayName("Ground Lighting\rFixtures")]
            public bool GroundLightingFixtures
            {
                get => _cableType.GroundLightingFixturesParameter();
                set
                {
                    if (GroundLightingFixtures.Equals(value))
                        return;

                    TransactionRunner.Invoke(() => _cableType.GroundLightingFixturesParameter(value), Text.GROUND_LIGHTING_FIXTURES_SET);
                    OnPropertyChanged(nameof(GroundLightingFixtures));
                }
            }

            [DisplayName("Ground Electrical\rFixtures")]
            public bool GroundElectricalFixtures
            {
                get => _cableType.GroundElectricalFixturesParameter();
                set
                {
                    if (GroundElectricalFixtures.Equals(value))
                        return;

                    TransactionRunner.Invoke(() => _cableType.GroundElectricalFixturesParameter(value), Text.GROUND_ELECTRICAL_FIXTURES_SET);
                    OnPropertyChanged(nameof(GroundElectricalFixtures));
                }
            }

            [DisplayName("Ground Electrical\rEquipment")]
            public bool GroundElectricalEquipment
            {
                get => _cableType.GroundElectricalEquipmentParameter();
                set
                {
                    if (GroundElectricalEquipment.Equals(value))
                        return;

                    TransactionRunner.Invoke(() => _cableType.GroundElectricalEquipmentParameter(value), Text.GROUND_ELECTRICAL_EQUIPMENT_SET);
                    OnPropertyChanged(nameof(GroundElectricalEquipment));
                }
            }

            /// <summary>
            /// Hidden from views that honor BrowsableAttribute; each of these selection properties
            /// is paired with a list property that supplies its choices.
            /// </summary>
            [Browsable(false)]
            [DisplayName("Conductor\rMaterial")]
            public ConductorMaterial ConductorMaterial
            {
                get => _cableType.GetConductorMaterial();
                set
                {
                    if (Equals(ConductorMaterial, value))
                        return;

                    TransactionRunner.Invoke(() => _cableType.SetConductorMaterial(value), Text.CONDUCTOR_MATERIAL_SET);
                    OnPropertyChanged(nameof(ConductorMaterial));
                }
            }

            /// <summary>
            /// The choices are fetched from the cable type on every read.
            /// </summary>
            [Browsable(false)]
            public IList<ConductorMaterial> ConductorMaterials => _cableType.GetConductorMaterials();

            [Browsable(false)]
            [DisplayName("Temperature\rRating")]
            public TemperatureRating TemperatureRating
            {
                get => _cableType.GetTemperatureRating();
                set
                {
                    if (Equals(TemperatureRating, value))
                        return;

                    TransactionRunner.Invoke(() => _cableType.SetTemperatureRating(value), Text.TEMPERATURE_RATING_SET);
                    OnPropertyChanged(nameof(TemperatureRating));
                }
            }

            [Browsable(false)]
            public IList<TemperatureRating> TemperatureRatings => _cableType.GetTemperatureRatings();

            [Browsable(false)]
            [DisplayName("Insulation\rMaterial")]
            public InsulationMaterial InsulationMaterial
            {
                get => _cableType.GetInsulationMaterial();
                set
                {
                    if (Equals(InsulationMaterial, value))
                        return;

                    TransactionRunner.Invoke(() => _cableType.SetInsulationMaterial(value), Text.INSULATION_MATERIAL_SET);
                    OnPropertyChanged(nameof(InsulationMaterial));
                }
            }

            [Browsable(false)]
            public IList<InsulationMaterial> InsulationMaterials => _cableType.GetInsulationMaterials();

            [Browsable(false)]
            [DisplayName("Core Type")]
            public CoreTypeData CoreType
            {
                // A new CoreTypeData is built on every read from the element's CoreType enum
                // value.
                get => new CoreTypeData(_cableType.CoreType);
                set
                {
                    if (Equals(CoreType, value))
                        return;

                    // Only the enum value is written back; the wrapper's display label is not
                    // stored.
                    TransactionRunner.Invoke(() => _cableType.CoreType = value.CoreType, Text.CORE_TYPE_SET);
                    OnPropertyChanged(nameof(CoreType));
                }
            }

            [Browsable(false)]
            public IList<CoreTypeData> CoreTypes => System.Enum.GetValues(typeof(CoreType)).Cast<CoreType>().Select(e => new CoreTypeData(e)).ToList();

            /// <summary>
            /// Lets lists and combo boxes without a template show the cable type's name.
            /// </summary>
            public override string ToString() => Name;

            /// <summary>
            /// Computed by an extension on the cable type each time the property is read.
            /// </summary>
            [Browsable(false)]
            public CableTypeSizeInfo CableSizeInfo => _cableType.CableSizeInfo();

            protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
            {
                PropertyChanged?.Invoke(this, eventArgs);
            }

            protected void OnPropertyChanged(string propertyName)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Pairs a CoreType value with a readable label made from its enum name; both are fixed
            /// at construction.
            /// </summary>
            public class CoreTypeData
            {
                private readonly CoreType _coreType;
                private readonly string _name;

                public CoreTypeData(CoreType coreType)
                {
                    _coreType = coreType;
                    _name = SpaceBetweenWords(coreType.ToString());
                }

                public CoreType CoreType => _coreType;
                public string Name => _name;

                /// <summary>
                /// Inserts a space before every uppercase letter except the first character and
                /// letters already preceded by whitespace, then trims. For example "OneTwo" becomes
                /// "One Two", and consecutive capitals are split too, so "ABc" becomes "A Bc". Null
                /// and empty input is returned unchanged.
                /// </summary>
                private static string SpaceBetweenWords(string text)
                {
                    if (string.IsNullOrEmpty(text))
                        return text;

                    var sb = new System.Text.StringBuilder();
                    for (int i = 0; i < text.Length; i++)
                    {
                        var c = text[i];
                        if (i > 0 && char.IsUpper(c) && !char.IsWhiteSpace(text[i - 1]))
                        {
                            sb.Append(' ');
                        }
                        sb.Append(c);
                    }

                    return sb.ToString().Trim();
                }
            }
        }
    }
}
