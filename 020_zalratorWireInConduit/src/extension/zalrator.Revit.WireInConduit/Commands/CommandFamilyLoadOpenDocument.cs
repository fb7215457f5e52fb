/*
 * Loads a fixed set of WireInConduit families into the active document through
 * FamilyLoadOpenDocumentService. The load is wrapped in a transaction group and timed with a
 * stopwatch, whose elapsed milliseconds are printed at the end. Assimilating the group merges the
 * transactions made inside it into one undo step named "LoadFamilyFromDocument".
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandFamilyLoadOpenDocument : IExternalCommand
    {
        /// <summary>
        /// When copied elements bring types whose names already exist, this handler keeps the
        /// destination document's types instead of the incoming ones.
        /// </summary>
        private class DuplicateTypeNames : IDuplicateTypeNamesHandler
        {
            public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
            {
                return DuplicateTypeAction.UseDestinationTypes;
            }
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            Document document = uiapp.ActiveUIDocument.Document;

            var familyLoadOpenDocumentService = new FamilyLoadOpenDocumentService();
            var familyLoadService = new FamilyLoadService();
            var familyService = new FamilyService();

            // This name is passed as its own argument alongside the list, which also contains it.
            string familyName = "WireInConduit";

            // Seventeen names in total: the conduit, tag and data families plus fourteen diagram
            // families. The whole array goes to LoadFamilyFromDocument.
            string[] familyNames = new string[] {
            "WireInConduit",
            "TagInConduit",
            "DataInConduit",
            "WireInConduit Diagram Ground",
            "WireInConduit Diagram Point",
            "WireInConduit Diagram Out",
            "WireInConduit Diagram Space",
            "WireInConduit Diagram Spare",
            "WireInConduit Diagram Wire",
            "WireInConduit Diagram DrDi",
            "WireInConduit Diagram Dr",
            "WireInConduit Diagram Di",
            "WireInConduit Diagram DpsWire",
            "WireInConduit Diagram Dps",
            "WireInConduit Diagram In",
            "WireInConduit Diagram Info",
            "WireInConduit Diagram Dash"
            };

            void CopySuperWireFamily(Document documentWithFamily)
            {
                List<ElementId> elementIds = new List<ElementId>();
                foreach (var name in familyNames)
                {
                    var family = familyService.SelectFamily(documentWithFamily, name);
                    Console.WriteLine($"Family '{family?.Name}' found.");
                    if (family is not null)
                    {
                        elementIds.Add(family.Id);
                        var editDocument = documentWithFamily.EditFamily(family);
                        var loadedFamily = editDocument.LoadFamily(document, new FamilyLoadService.OnFamilyLoadOverWrite());
                        Console.WriteLine($"LoadFamily '{loadedFamily?.Name}'.");
                        editDocument.Close(false);
                    }
                }

                if (elementIds.Count == 0)
                {
                    Console.WriteLine("No families found to copy.");
                    return;
                }
            }

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            // If LoadFamilyFromDocument throws before Assimilate, disposing the started group
            // rolls back everything done inside it.
            using (var tg = new TransactionGroup(document))
            {
                tg.Start("LoadFamilyFromDocument");

                familyLoadOpenDocumentService.LoadFamilyFromDocument(document, familyName, familyNames);

                tg.Assimilate();
            }
            // The stopwatch starts before the group, so the printed time covers starting, loading
            // and assimilating it.
            Console.WriteLine(stopwatch.ElapsedMilliseconds + " ms to load families.");
            return Result.Succeeded;
        }

    }
}
