/*
 * Fills a family document's active view with one swatch per .NET known color. Each color gets a
 * filled region type of the same name, reused if it exists, with its solid fill set to that color,
 * and a small square region drawn in that type. All swatches are made in one transaction. In a
 * project document the command does nothing. Before drawing, it only logs the document's sheet
 * names.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class FilledRegionTypeController
    {
        private readonly UIApplication uiapp;

        public FilledRegionTypeController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
        }
        public void Execute()
        {
            var uidoc = uiapp.ActiveUIDocument;
            var doc = uidoc.Document;
            var view = doc.ActiveView;

            if (doc.IsFamilyDocument)
            {
                var filledRegionTypeService = new FilledRegionTypeService();

                ViewSheetService viewSheetService = new ViewSheetService();

                foreach (var sheet in viewSheetService.Select(doc))
                {
                    Log.WriteLine(sheet.Name ?? Resources.StringTable.Text9());
                }

                IEnumerable<System.Drawing.Color> colors = Enum.GetValues(typeof(KnownColor)).Cast<KnownColor>().Select(k => System.Drawing.Color.FromKnownColor(k));

                XYZ location = XYZ.Zero;
                using (var transaction = new Transaction(doc))
                {
                    transaction.Start(Resources.StringTable.Text312());

                    foreach (var color in colors)
                    {
                        var filledRegionType = filledRegionTypeService.Create(doc, color.Name);
                        filledRegionTypeService.ChangeColor(filledRegionType, new Autodesk.Revit.DB.Color(color.R, color.G, color.B));
                        // Squares are 0.02 feet wide (half-size 0.01 in Revit's internal feet).
                        // Each one is placed 0.025 higher on Y, leaving a 0.005 gap between
                        // neighbours.
                        filledRegionTypeService.CreateFilledRegionBox(doc, view, location, 0.01)
                            .ChangeTypeId(filledRegionType.Id);

                        location = location + XYZ.BasisY * 0.025;
                    }

                    transaction.Commit();
                }

            }
        }

    }
}
