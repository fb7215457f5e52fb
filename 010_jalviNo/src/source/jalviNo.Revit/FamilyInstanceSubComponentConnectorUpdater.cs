/*
 * Keeps the round conduit connectors of nested family instances equal in radius to the connectors
 * they are joined to. Revit triggers it for family instances on any change and on changes to the
 * calculated-size parameter. Execute takes the added and modified instances, keeps those that have
 * a super component and a calculated-size parameter, and copies the radius from each connected
 * round conduit connector whenever the two radii differ. A loop-guard service can stop the run
 * early, and exceptions inside the loop are swallowed. The settings supply the name, the
 * Connections priority and a fixed GUID.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using jalviNo.Extensions;
using zalrator.Revit.ExtensibleUpdate;
using zalrator.Revit.ExtensibleUpdate.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace jalviNo.Revit
{
    internal class FamilyInstanceSubComponentConnectorUpdater : IRevitUpdater
    {
        /// <summary>
        /// The guard's state lives with this updater instance, so it persists across Execute calls.
        /// </summary>
        private UpdaterInfiniteLoopService InfiniteLoopService { get; set; } = new UpdaterInfiniteLoopService();

        public bool CanRegisterUpdater(Document document)
        {
            return true;
        }

        public ICollection<ChangeType> ChangeTypes(Document document)
        {
            // GetChangeTypeAny already matches every change, so the calculated-size trigger is
            // also covered by it.
            return new[] {
                Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.RBS_CALCULATED_SIZE)),
                Element.GetChangeTypeAny()
            };
        }

        public ElementFilter ElementFilter()
        {
            return new ElementClassFilter(typeof(FamilyInstance));
        }

        public void Execute(UpdaterData data)
        {
            // When the guard reports a loop, the call returns before any connector is touched.
            if (InfiniteLoopService.HasInfiniteLoop(data)) return;

            var document = data.GetDocument();

            try
            {
                foreach (var instance in GetElements<FamilyInstance>(data)
                    .Where(IsSubComponent)
                    .Where(HasCalculatedSizeParameter))
                {
                    // Only connected round connectors in the cable-tray/conduit domain qualify,
                    // and ordering by Id keeps the processing order stable from run to run.
                    foreach (var connector in instance.GetConnectors()
                        .Where(IsRoundConnected)
                        .OrderBy(e => e.Id))
                    {
                        // The connector on the other side comes back through the out parameter,
                        // and its radius is the value to copy.
                        var element = connector.GetElementConnected(out Connector otherConnector);

                        // The tolerance comparison leaves radii that differ only by floating-point
                        // noise untouched. For example, 0.0625 against a connected 0.0833 gets
                        // rewritten to 0.0833.
                        if (!UtilDouble.IsAlmostEqualTo(connector.Radius, otherConnector.Radius))
                        {
                            // The outcome of the try-set call is ignored, so a radius that cannot
                            // be set is simply left as it is.
                            connector.TrySetRadius(otherConnector.Radius);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void WriteLine(object value)
        {
            Console.WriteLine(value);
        }

        private bool IsRoundConnected(Connector connector)
        {
            // The null check comes first, so the other properties are read only on a real
            // connector.
            return
                connector != null &&
                connector.Shape == ConnectorProfileType.Round &&
                connector.Domain == Domain.DomainCableTrayConduit &&
                connector.IsConnected;
        }

        private bool IsSubComponent(FamilyInstance familyInstance)
        {
            return familyInstance.SuperComponent != null;
        }

        private bool HasCalculatedSizeParameter(FamilyInstance familyInstance)
        {
            return familyInstance.get_Parameter(BuiltInParameter.RBS_CALCULATED_SIZE) != null;
        }

        /// <summary>
        /// Added ids are gathered before modified ids, and an id whose element is null or not of
        /// type T is filtered out by OfType.
        /// </summary>
        private IEnumerable<T> GetElements<T>(UpdaterData data) where T : Element
        {
            var document = data.GetDocument();
            var ids = new List<ElementId>();
            ids.AddRange(data.GetAddedElementIds());
            ids.AddRange(data.GetModifiedElementIds());
            return ids.Select(id => document.GetElement(id)).OfType<T>();
        }

        public void ConfigureSetting(RevitUpdaterSettings config)
        {
            config.UpdaterName = "Updater FamilyInstance SubComponent Connector";
            config.UpdaterInformation = "Updater FamilyInstance SubComponent Connector";
            config.ChangePriority = ChangePriority.Connections;
            // The fixed GUID identifies this updater, so changing it would register it as a
            // different updater.
            config.UpdaterGuid = new Guid("2BED843F-5419-4E33-91BD-2E503E0B232F");
        }
    }
}
