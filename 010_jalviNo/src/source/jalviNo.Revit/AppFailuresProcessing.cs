/*
 * Hooks a failure-processing service at startup and handles failure messages whose definition is
 * the electrical conduit-modified failure. For each such message it deletes the failing elements
 * through the failures accessor, sets the result to ProceedWithRollBack and prints the
 * description. The service is kept in a static field so that OnShutdown can dispose of it. Two
 * private methods repeat the deletion logic without the console output and disconnect the
 * connected connectors of given elements.
 */
#pragma warning disable CS0672 // Membro substituiu obsoleto
#pragma warning disable CS0618 // O tipo ou membro é obsoleto
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using jalviNo.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using static jalviNo.Services.ConduitFittingService;

namespace jalviNo.Revit
{
    [Obsolete]
    public class AppFailuresProcessing : IExternalApplication
    {
        static FailuresProcessingService failureService;

        public Result OnStartup(UIControlledApplication application)
        {
            failureService = new FailuresProcessingService(application);

            // Every message is examined, and the processing result is set once per matching
            // message; when nothing matches, the result is left as the event args already hold it.
            failureService.FailuresProcessing += (s, e) =>
            {
                var failures = e.GetFailuresAccessor();
                var failList = failures.GetFailureMessages();

                foreach (var failure in failList)
                {
                    var failureId = failure.GetFailureDefinitionId();

                    if (BuiltInFailures.ElectricalFailures.ConduitModified == failureId)
                    {
                        var doc = failures.GetDocument();
                        var elementIds = failure.GetFailingElementIds();

                        // The failing elements are deleted through the accessor before the
                        // rollback result is requested for the transaction.
                        failures.DeleteElements(elementIds.ToList());
                        e.SetProcessingResult(FailureProcessingResult.ProceedWithRollBack);

                        Console.WriteLine(failure.GetDescriptionText());
                    }
                }
            };

            return Result.Succeeded;
        }

        /// <summary>
        /// Same filter and action as the lambda in OnStartup, minus the console output.
        /// </summary>
        private void ConduitModified_Delete_FailuresProcessing(object sender, FailuresProcessingEventArgs e)
        {
            var failures = e.GetFailuresAccessor();
            var failList = failures.GetFailureMessages();

            foreach (var failure in failList)
            {
                var failureId = failure.GetFailureDefinitionId();

                if (BuiltInFailures.ElectricalFailures.ConduitModified == failureId)
                {
                    var elementIds = failure.GetFailingElementIds();

                    failures.DeleteElements(elementIds.ToList());
                    e.SetProcessingResult(FailureProcessingResult.ProceedWithRollBack);
                }
            }
        }

        /// <summary>
        /// For each element, every connector that is actually connected to one of its referenced
        /// connectors is disconnected from it, with each step printed.
        /// </summary>
        private void DisconnectConnectors(Document document, ICollection<ElementId> elementIds)
        {
            foreach (var elementId in elementIds)
            {
                try
                {
                    foreach (var connector in document.GetElement(elementId).GetConnectors())
                    {
                        Console.WriteLine($"Connector: {connector.Id} {connector.Owner.Id}");

                        // AllRefs can hold more than connectors of interest, so OfType keeps only
                        // Connector items, and IsConnectedTo skips references that are not live
                        // connections.
                        foreach (var connected in connector.AllRefs.OfType<Connector>())
                        {
                            if (connector.IsConnectedTo(connected))
                            {
                                Console.WriteLine($"\tDisconnectFrom {connected.Id} {connected.Owner.Id}");
                                connector.DisconnectFrom(connected);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // The null-conditional call covers a shutdown without a matching successful startup.
            failureService?.Dispose();
            return Result.Succeeded;
        }
    }
}
