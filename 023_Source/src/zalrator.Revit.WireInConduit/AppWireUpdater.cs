/*
 * Registers two Revit dynamic model updaters at add-in startup through one static
 * RevitUpdaterBuilder, and disposes that builder at shutdown. The wire updater watches electrical
 * circuits in project documents. For each added or modified circuit, it asks WireAmpacityService
 * for the hot-wire size, ampacity and diameter, then writes these and a number parsed from the
 * size into parameters looked up by name. The equipment updater watches electrical equipment
 * instances that are added or change geometry, and refreshes their distribution system when
 * UpdateMonitoringPanel returns true. Each updater reads its name and GUID from the string table
 * when it is configured.
 */
using zalrator.Revit.ExtensibleUpdate;
using zalrator.WireInConduit.Revit.Services;

namespace zalrator.WireInConduit.Revit
{
    public class AppWireUpdater : Autodesk.Revit.UI.IExternalApplication
    {
        #region Updater
        /// <summary>
        /// Static and shared by both updaters: OnStartup configures and initializes it, and
        /// OnShutdown disposes it, so it lives as long as the add-in.
        /// </summary>
        public static RevitUpdaterBuilder RevitUpdaterBuilder { get; private set; } = new RevitUpdaterBuilder();
        /// <summary>
        /// Keeps the wire parameters of electrical circuits in step with the values
        /// WireAmpacityService computes for them.
        /// </summary>
        class WireParameterUpdater : IRevitUpdater
        {
            /// <summary>
            /// The circuit's parameters are found by these exact names, and a circuit without one
            /// of them is not written for that value.
            /// </summary>
            const string parameterNameSize = "Wire (Size)";
            const string parameterNameNumber = "Wire (Number)";
            const string parameterNameDiameter = "Wire (Diameter)";
            const string parameterNameAmpacity = "Wire (Ampacity)";

            public bool CanRegisterUpdater(Autodesk.Revit.DB.Document document)
            {
                // A null document gives null, which does not equal false, so the updater registers
                // only for a non-null project document and never for a family document.
                return document?.IsFamilyDocument == false;
            }

            /// <summary>
            /// Addition plus any change means Execute gets both new circuits and edits to existing
            /// ones, through the added and modified id lists.
            /// </summary>
            public System.Collections.Generic.ICollection<Autodesk.Revit.DB.ChangeType> ChangeTypes(Autodesk.Revit.DB.Document document)
            {
                return new Autodesk.Revit.DB.ChangeType[]
                {
                    Autodesk.Revit.DB.Element.GetChangeTypeElementAddition(),
                    Autodesk.Revit.DB.Element.GetChangeTypeAny(),
                };
            }

            public Autodesk.Revit.DB.ElementFilter ElementFilter()
            {
                return new Autodesk.Revit.DB.ElementCategoryFilter(Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalCircuit);
            }

            public void Execute(Autodesk.Revit.DB.UpdaterData data)
            {
                // An exception stops the loop for the remaining circuits in this call, and it is
                // not passed back to Revit.
                try
                {
                    var document = data.GetDocument();
                    foreach (var electricalSystem in GetElements<Autodesk.Revit.DB.Electrical.ElectricalSystem>(data))
                    {
                        UpdateElectricalSystem(electricalSystem);
                    }
                }
                catch (System.Exception)
                {

                }
            }
            /// <summary>
            /// All three values are computed before any is written. The numeric parameter comes
            /// from ParseLeadingDouble applied to the same size text, so the size and number
            /// parameters follow one computed size.
            /// </summary>
            internal static void UpdateElectricalSystem(Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem)
            {
                // Update
                var wireAmpacityService = new WireAmpacityService();
                string sizeHot = wireAmpacityService.GetWireSizeHot(electricalSystem);
                double ampacity = wireAmpacityService.GetWireAmpacity(electricalSystem);
                double diameter = wireAmpacityService.GetWireDiameter(electricalSystem);

                // Set
                ApplyUpdate(electricalSystem, sizeHot, ampacity, diameter);

                // Apply Update number
                double number = global::CircuitParameterHelpers.StringExtensions.ParseLeadingDouble(sizeHot);
                ApplyUpdateNumber(electricalSystem, number);
            }

            private static void ApplyUpdate(Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem, string sizeHot, double ampacity, double diameter)
            {
                // LookupParameter returns null when no parameter has the name, and the
                // null-conditional Set then skips it; the bool that Set returns is ignored.
                var wireSize = electricalSystem.LookupParameter(parameterNameSize);
                wireSize?.Set(sizeHot);

                var wireAmpacity = electricalSystem.LookupParameter(parameterNameAmpacity);
                wireAmpacity?.Set(ampacity);

                var wireDiameter = electricalSystem.LookupParameter(parameterNameDiameter);
                wireDiameter?.Set(diameter);
            }
            private static void ApplyUpdateNumber(Autodesk.Revit.DB.Electrical.ElectricalSystem electricalSystem, double number)
            {
                var wireNumber = electricalSystem.LookupParameter(parameterNameNumber);
                wireNumber?.Set(number);
            }

            /// <summary>
            /// Joins the added and modified ids, resolves each one in the document and keeps only
            /// elements of type T; ids that resolve to null or to another type are dropped by
            /// OfType. The sequence is lazy, so elements are fetched while Execute iterates.
            /// </summary>
            private System.Collections.Generic.IEnumerable<T> GetElements<T>(Autodesk.Revit.DB.UpdaterData data) where T : Autodesk.Revit.DB.Element
            {
                var document = data.GetDocument();
                var allID = new System.Collections.Generic.List<Autodesk.Revit.DB.ElementId>();
                allID.AddRange(data.GetAddedElementIds());
                allID.AddRange(data.GetModifiedElementIds());
                var elements = System.Linq.Enumerable.Select(allID, id => document.GetElement(id));
                return System.Linq.Enumerable.OfType<T>(elements);
            }

            public void ConfigureSetting(RevitUpdaterSettings config)
            {
                // The name and the information text share one string-table entry.
                config.UpdaterName = global::Resources.StringTable.StringAt792();
                config.UpdaterInformation = global::Resources.StringTable.StringAt792();
                config.ChangePriority = Autodesk.Revit.DB.ChangePriority.FloorsRoofsStructuralWalls;
                // The text must parse as a GUID or the Guid constructor throws; it comes from a
                // different entry than the equipment updater's, so the two updaters get separate
                // ids.
                config.UpdaterGuid = new System.Guid(global::Resources.StringTable.StringAt793());
            }
        }
        /// <summary>
        /// Reacts to electrical equipment instances and refreshes their distribution system through
        /// the equipment info extension methods.
        /// </summary>
        class EquipmentParameterUpdater : IRevitUpdater
        {
            public bool CanRegisterUpdater(Autodesk.Revit.DB.Document document)
            {
                return document?.IsFamilyDocument == false;
            }
            public System.Collections.Generic.ICollection<Autodesk.Revit.DB.ChangeType> ChangeTypes(Autodesk.Revit.DB.Document document)
            {
                // Only additions and geometry changes trigger this updater, so an edit that leaves
                // geometry unchanged does not reach Execute.
                return new Autodesk.Revit.DB.ChangeType[]
                {
                    Autodesk.Revit.DB.Element.GetChangeTypeElementAddition(),
                    Autodesk.Revit.DB.Element.GetChangeTypeGeometry(),
                };
            }
            public Autodesk.Revit.DB.ElementFilter ElementFilter()
            {
                // The inverted ElementIsElementTypeFilter excludes element types, so only placed
                // instances in the electrical equipment category pass.
                return new Autodesk.Revit.DB.LogicalAndFilter(
                    new Autodesk.Revit.DB.ElementIsElementTypeFilter(true),
                    new Autodesk.Revit.DB.ElementCategoryFilter(Autodesk.Revit.DB.BuiltInCategory.OST_ElectricalEquipment));
            }

            public void Execute(Autodesk.Revit.DB.UpdaterData data)
            {
                try
                {
                    var document = data.GetDocument();
                    var electricalFixtures = GetElements<Autodesk.Revit.DB.FamilyInstance>(data);

                    foreach (var elementElectricalSize in electricalFixtures)
                    {
                        var electricalEquipmentInfo = elementElectricalSize.GetElectricalEquipmentInfo();
                        // UpdateDistributionSystem runs only for equipment whose
                        // UpdateMonitoringPanel call returns true; as in the wire updater, an
                        // exception silently ends the remaining items.
                        if (electricalEquipmentInfo.UpdateMonitoringPanel())
                        {
                            electricalEquipmentInfo.UpdateDistributionSystem();
                        }
                    }
                }
                catch (System.Exception)
                {

                }
            }
            private System.Collections.Generic.IEnumerable<T> GetElements<T>(Autodesk.Revit.DB.UpdaterData data) where T : Autodesk.Revit.DB.Element
            {
                var document = data.GetDocument();
                var allID = new System.Collections.Generic.List<Autodesk.Revit.DB.ElementId>();
                allID.AddRange(data.GetAddedElementIds());
                allID.AddRange(data.GetModifiedElementIds());
                var elements = System.Linq.Enumerable.Select(allID, id => document.GetElement(id));
                return System.Linq.Enumerable.OfType<T>(elements);
            }

            public void ConfigureSetting(RevitUpdaterSettings config)
            {
                config.UpdaterName = global::Resources.StringTable.StringAt794();
                config.UpdaterInformation = global::Resources.StringTable.StringAt794();
                config.ChangePriority = Autodesk.Revit.DB.ChangePriority.FloorsRoofsStructuralWalls;
                config.UpdaterGuid = new System.Guid(global::Resources.StringTable.StringAt795());
            }
        }
        #endregion

        #region IExternalApplication
        public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            // Both updater types are configured on the shared builder before Initialize receives
            // the application.
            RevitUpdaterBuilder
                .ConfigureUpdater<WireParameterUpdater>()
                .ConfigureUpdater<EquipmentParameterUpdater>()
                .Initialize(application);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            RevitUpdaterBuilder.Dispose();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        #endregion
    }
}
