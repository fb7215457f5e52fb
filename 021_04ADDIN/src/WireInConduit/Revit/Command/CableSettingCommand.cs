/*
 * Opens a modal Revit editor for cable types and conductor sizes. The command first creates the
 * shared wire-type parameters and tries to create data wires. It then loads every cable type and
 * conductor size into a view model that a WPF dialog displays. Each edit runs as its own
 * transaction through TransactionRunner, whether it comes from a model property setter or from a
 * Ctrl shortcut that duplicates, creates or deletes cable types. All of these transactions sit
 * inside one transaction group: accepting the dialog merges them into one undo step, while
 * cancelling rolls them all back.
 */
#region Namespaces

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using PropertyChanged;
using zalrator.WireInConduit.Extensions;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.Revit.Attribute;
using zalrator.WireInConduit.Revit.Core.Data;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using zalrator.WireInConduit.Revit.Extensions;
using zalrator.WireInConduit.Revit.Utilities;
using zalrator.WireInConduit.Revit.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

#endregion

namespace zalrator.WireInConduit.Revit.Command
{
	[DisplayName("Command - Cable Setting")]
	[Transaction(TransactionMode.Manual)]
	public class CableSettingCommand : IExternalCommand
	{
		/// <summary>
		/// Always returns Succeeded once the dialog closes; only data wire creation is guarded, so
		/// other exceptions leave this method uncaught.
		/// </summary>
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			// Execute the command
			ExecuteCableSettingUI(commandData.Application);
			// Return the result
			return Result.Succeeded;
		}

		/// <summary>
		/// ExecuteCableSettingUI
		/// </summary>
		/// <param name="uiapp"></param>
		internal static void ExecuteCableSettingUI(UIApplication uiapp)
		{
			var document = uiapp.ActiveUIDocument.Document;
			// Runs in its own committed transaction before the group starts, so cancelling the
			// dialog does not remove these parameters.
			CreateSharedParameters(document);

			try
			{
				// A failure here is only logged and does not stop the dialog from opening.
				new DataWireTypeService(uiapp).CreateWires();
			}
			catch (Exception ex)
			{
				Log.Error($"Create Data Wires Error {ex}");
			}

			var cableTypes = new FilteredElementCollector(document).WhereElementIsElementType().OfClass(typeof(CableType)).OfType<CableType>();
			var cableSettingsViewModel = new CableSettingViewModel();
			foreach (var item in cableTypes)
				cableSettingsViewModel.CableTypes.Add(new CableTypeModel(item));
			// With no cable types in the document, FirstOrDefault leaves the selection null.
			cableSettingsViewModel.SelectedCableType = cableSettingsViewModel.CableTypes.FirstOrDefault();
			foreach (var id in ConductorSize.GetConductorSizeIds(document))
			{
				var conductorSize = ConductorSize.GetConductorSize(document, id);
				cableSettingsViewModel.ConductorSizes.Add(new ConductorSizeModel(document, conductorSize));
			}

			// Every transaction started by the shortcuts and setters while the dialog is open
			// nests inside this group.
			using (TransactionGroup transaction = new TransactionGroup(document))
			{
				transaction.Start("Cable Setting");

				var view = new CableSettingView(cableSettingsViewModel);
				view.PreviewKeyDown += (sender, e) =>
				{
					// The comparison is exact, so Ctrl combined with Shift or Alt triggers none of
					// the shortcuts.
					if (e.KeyboardDevice.Modifiers != ModifierKeys.Control)
						return;

					// Ctrl + D
					if (e.Key == Key.D)
					{
						// Marking the key handled keeps Ctrl+D from also reaching the focused
						// control.
						e.Handled = true;
						void action()
						{
							// ToArray takes a fixed copy of the selection, so the loop is not
							// affected if the bound selection changes while new rows are added.
							var cableTypeToDuplicate = cableSettingsViewModel.SelectedCableTypes.ToArray();
							foreach (var cableTypeModel in cableTypeToDuplicate)
							{
								var cableType = document.GetElement(cableTypeModel.GetElementId()) as CableType;
								var newCableType = cableType.Duplicate();
								cableSettingsViewModel.CableTypes.Add(new CableTypeModel(newCableType));
							}
						}
						// The transaction name comes from CallerMemberName, which here resolves to
						// the enclosing method, not to the shortcut.
						TransactionRunner.Invoke(action);
					}

					// Ctrl + N
					if (e.Key == Key.N)
					{
						e.Handled = true;

						void action()
						{
							var cableType = CableType.Create(document);
							cableSettingsViewModel.CableTypes.Add(new CableTypeModel(cableType));
						}
						TransactionRunner.Invoke(action);
					}


					// Ctrl + Del or Ctrl + E
					if (e.Key == Key.Delete || e.Key == Key.E)
					{
						e.Handled = true;

						void action()
						{
							// A copy is needed because rows are removed from CableTypes inside the
							// loop.
							var cableTypeToDelete = cableSettingsViewModel.SelectedCableTypes.ToArray();
							foreach (var cableTypeModel in cableTypeToDelete)
							{
								// If a delete throws, TransactionRunner rolls back the whole
								// transaction, including deletions of earlier selected types in
								// this loop.
								document.Delete(cableTypeModel.GetElementId());
								cableSettingsViewModel.CableTypes.Remove(cableTypeModel);
							}
						}
						TransactionRunner.Invoke(action);
					}
				};

				// ShowDialog returns a nullable bool, so both false and null roll back the
				// changes.
				if (view.ShowDialog() == true)
				{
					// Assimilate merges the nested transactions into one undo entry named "Cable
					// Setting".
					transaction.Assimilate();
				}
				else
				{
					transaction.RollBack();
				}
			}
		}

		/// <summary>
		/// If any Create throws, Commit is skipped and disposing the started transaction rolls back
		/// all parameters made so far.
		/// </summary>
		private static void CreateSharedParameters(Document document)
		{
			using (Transaction transaction = new Transaction(document))
			{
				transaction.Start("Create Shared CableType");
				foreach (var parameter in WireTypeParameters.GetSharedParameters())
				{
					parameter.Create(document);
				}
				transaction.Commit();
			}
		}

		/// <summary>
		/// The attribute lets the PropertyChanged weaver raise notifications for SelectedCableType;
		/// the collections are get-only, so the bound instances never change.
		/// </summary>
		[PropertyChanged.AddINotifyPropertyChangedInterface]
		public class CableSettingViewModel : INotifyPropertyChanged
		{
			public CableSettingViewModel()
			{
			}

			public event PropertyChangedEventHandler PropertyChanged;

			public CableTypeModel SelectedCableType { get; set; }

			public System.Collections.ObjectModel.ObservableCollection<CableTypeModel> CableTypes { get; } = new System.Collections.ObjectModel.ObservableCollection<CableTypeModel>();
			/// <summary>
			/// The view fills this collection; in this code only the Ctrl+D and Ctrl+Del/Ctrl+E
			/// shortcuts read it.
			/// </summary>
			public System.Collections.ObjectModel.ObservableCollection<CableTypeModel> SelectedCableTypes { get; } = new System.Collections.ObjectModel.ObservableCollection<CableTypeModel>();
			public System.Collections.ObjectModel.ObservableCollection<ConductorSizeModel> ConductorSizes { get; } = new System.Collections.ObjectModel.ObservableCollection<ConductorSizeModel>();
		}

		/// <summary>
		/// Wraps one ConductorSize and exposes its diameter as formatted text, converting through
		/// the getter and setter delegates handed to the factory.
		/// </summary>
		[PropertyChanged.AddINotifyPropertyChangedInterface]
		public class ConductorSizeModel : INotifyPropertyChanged
		{
			private Document document;
			private ConductorSize conductorSize;
			private ActionFormatParameterFactory diameter;

			public event PropertyChangedEventHandler PropertyChanged;

			public ElementId GetElementId()
			{
				return conductorSize.Id;
			}

			public ConductorSizeModel(Document document, ConductorSize conductorSize)
			{
				this.document = document;
				this.conductorSize = conductorSize;
				// Format options are read once at construction, so a later change to the document
				// units is not reflected in existing rows.
				var forgeFormatOptions = document.GetUnits().GetForgeFormatOptions(ForgeDataTypeId.WireDiameter);

				diameter = new ActionFormatParameterFactory(setDiameter, getDiameter)
				{
					ForgeFormatOptions = forgeFormatOptions
				};
			}
			private void setDiameter(double value)
			{
				conductorSize.Diameter = value;
			}
			private double getDiameter()
			{
				return conductorSize.Diameter;
			}

			[DisplayName("Conductor Name")]
			public string Name
			{
				get => conductorSize.Name;
				// The ordinal check skips the transaction when the grid writes back unchanged
				// text, while a change only in letter case still counts as an edit.
				set
				{ if (string.Equals(Name, value, StringComparison.Ordinal)) return; TransactionRunner.Invoke(() => { conductorSize.SetName(value); }); }
			}

			[DisplayName("Diameter")]
			public string Diameter
			{
				get => diameter?.Value;
				set
				{ if (string.Equals(Diameter, value, StringComparison.Ordinal)) return; TransactionRunner.Invoke(() => { diameter?.SetValue(value); }); }
			}
		}

		/// <summary>
		/// Each getter reads the live Revit element. Each setter returns early on an equal value
		/// and otherwise writes in a transaction that CallerMemberName names after the property,
		/// for example "Description".
		/// </summary>
		[PropertyChanged.AddINotifyPropertyChangedInterface]
		public class CableTypeModel : INotifyPropertyChanged
		{
			private CableType cableType;

			public event PropertyChangedEventHandler PropertyChanged;

			public ElementId GetElementId()
			{
				return cableType.Id;
			}

			public CableTypeModel(CableType cableType)
			{
				this.cableType = cableType;
			}

			[DisplayName("Cable Type\rName")]
			public string Name
			{
				get => cableType.GetName();
				set
				{ if (string.Equals(Name, value, StringComparison.Ordinal)) return; TransactionRunner.Invoke(() => { cableType.SetName(value); }); }
			}

			public string Description
			{
				get => cableType.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION).AsString();
				set
				{ if (string.Equals(Description, value, StringComparison.Ordinal)) return; TransactionRunner.Invoke(() => { cableType.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION).Set(value); }); }
			}

			[DisplayName("Wiring Annotation\rAbbreviation")]
			public string TagMaterialName
			{
				get => cableType.TagMaterialNameParameter();
				set
				{ if (string.Equals(TagMaterialName, value, StringComparison.Ordinal)) return; TransactionRunner.Invoke(() => { cableType.TagMaterialNameParameter(value); }); }
			}

			[DisplayName("Shared Ground\rConductor")]
			public bool SharedGroundConductors
			{
				get => cableType.ShareGroundConductorParameter();
				set
				{ if (SharedGroundConductors == value) return; TransactionRunner.Invoke(() => { cableType.ShareGroundConductorParameter(value); }); }
			}

			[DisplayName("Ground Lighting\rDevices")]
			public bool GroundLightingDevices
			{
				get => cableType.GroundLightingDevicesParameter();
				set
				{ if (GroundLightingDevices == value) return; TransactionRunner.Invoke(() => { cableType.GroundLightingDevicesParameter(value); }); }
			}

			[DisplayName("Ground Lighting\rFixtures")]
			public bool GroundLightingFixtures
			{
				get => cableType.GroundLightingFixturesParameter();
				set
				{ if (GroundLightingFixtures == value) return; TransactionRunner.Invoke(() => { cableType.GroundLightingFixturesParameter(value); }); }
			}

			[DisplayName("Ground Electrical\rFixtures")]
			public bool GroundElectricalFixtures
			{
				get => cableType.GroundElectricalFixturesParameter();
				set
				{ if (GroundElectricalFixtures == value) return; TransactionRunner.Invoke(() => { cableType.GroundElectricalFixturesParameter(value); }); }
			}

			[DisplayName("Ground Electrical\rEquipment")]
			public bool GroundElectricalEquipment
			{
				get => cableType.GroundElectricalEquipmentParameter();
				set
				{ if (GroundElectricalEquipment == value) return; TransactionRunner.Invoke(() => { cableType.GroundElectricalEquipmentParameter(value); }); }
			}

			/// <summary>
			/// Non-browsable values each have a companion list property that returns the options
			/// available from the cable type.
			/// </summary>
			[DisplayName("Conductor\rMaterial")]
			[Browsable(false)]
			public ConductorMaterial ConductorMaterial
			{
				get => cableType.GetConductorMaterial();
				set
				{ if (object.Equals(ConductorMaterial, value)) return; TransactionRunner.Invoke(() => { cableType.SetConductorMaterial(value); }); }
			}

			[Browsable(false)]
			public IList<ConductorMaterial> ConductorMaterials
			{
				get => cableType.GetConductorMaterials();
			}


			[DisplayName("Temperature\rRating")]
			[Browsable(false)]
			public TemperatureRating TemperatureRating
			{
				get => cableType.GetTemperatureRating();
				set
				{ if (object.Equals(TemperatureRating, value)) return; TransactionRunner.Invoke(() => { cableType.SetTemperatureRating(value); }); }
			}

			[Browsable(false)]
			public IList<TemperatureRating> TemperatureRatings
			{
				get => cableType.GetTemperatureRatings();
			}

			[DisplayName("Insulation\rMaterial")]
			[Browsable(false)]
			public InsulationMaterial InsulationMaterial
			{
				get => cableType.GetInsulationMaterial();
				set
				{ if (object.Equals(InsulationMaterial, value)) return; TransactionRunner.Invoke(() => { cableType.SetInsulationMaterial(value); }); }
			}

			[Browsable(false)]
			public IList<InsulationMaterial> InsulationMaterials
			{
				get => cableType.GetInsulationMaterials();
			}

			/// <summary>
			/// Pairs a CoreType enum value with a display name derived from its text.
			/// </summary>
			public class CoreTypeData
			{
				public CoreTypeData(CoreType coreType)
				{
					CoreType = coreType;
					Name = AddSpaceBeforeUpCase(coreType.ToString());
				}
				public CoreType CoreType { get; }
				public string Name { get; }
				/// <summary>
				/// Inserts a space before each uppercase letter that is not the first character and
				/// does not follow whitespace, so "AbcDef" becomes "Abc Def" and "ABC" becomes "A B
				/// C"; null or empty input is returned as is.
				/// </summary>
				private static string AddSpaceBeforeUpCase(string name)
				{
					if (string.IsNullOrEmpty(name))
						return name;

					var result = new System.Text.StringBuilder();
					for (int i = 0; i < name.Length; i++)
					{
						char c = name[i];
						if (i > 0 && char.IsUpper(c) && !char.IsWhiteSpace(name[i - 1]))
							result.Append(' ');
						result.Append(c);
					}
					return result.ToString().Trim();
				}
			}

			[DisplayName("Core Type")]
			[Browsable(false)]
			public CoreTypeData CoreType
			{
				get => new CoreTypeData(cableType.CoreType);
				set
				{ if (object.Equals(CoreType, value)) return; TransactionRunner.Invoke(() => { cableType.CoreType = value.CoreType; }); }
			}

			[Browsable(false)]
			public IList<CoreTypeData> CoreTypes
			{
				// A new list is built on every read, with one entry per enum value.
				get => Enum.GetValues(typeof(CoreType)).Cast<CoreType>().Select(e => new CoreTypeData(e)).ToList();
			}

			/// <summary>
			/// Wherever a model is shown as plain text, the cable type name appears.
			/// </summary>
			public override string ToString()
			{
				return Name;
			}

			[Browsable(false)]
			public UtilElectrical2026ConductorSize.CableTypeSizeInfo CableSizeInfo
			{
				get => cableType.GetCableTypeSizeInfo();
			}
		}

		/// <summary>
		/// Resolves the active document on every call instead of holding one, so each action runs
		/// against whatever document is active at that moment.
		/// </summary>
		public static class TransactionRunner
		{
			private static UIApplication UIApplication => new RibbonItemEventArgs().Application;
			public static void Invoke(Action action, [CallerMemberName] string name = null)
			{
				// Passes its own name parameter through, so the transaction keeps the original
				// caller's member name instead of "Invoke".
				Invoke((Document) =>
				{
					action?.Invoke();
				}, name);
			}
			public static void Invoke(Action<Document> action, [CallerMemberName] string name = null)
			{
				Document document = UIApplication.ActiveUIDocument.Document;
				using (Transaction transaction = new Transaction(document, name))
				{
					transaction.Start();
					try
					{
						action?.Invoke(document);
						transaction.CommitIgnoreFailure();
					}
					catch (Exception ex)
					{
						// The exception is not rethrown, so a setter returns normally and the next
						// read shows the unchanged element value.
						transaction.RollBack();
						Log.Error($"{name} Error {ex}");
						// The fallback title applies only when a caller passes null explicitly,
						// since CallerMemberName otherwise supplies a name.
						TaskDialog.Show(name ?? "Cable Setting", ex.Message);
					}
				}
			}
		}
	}
}
