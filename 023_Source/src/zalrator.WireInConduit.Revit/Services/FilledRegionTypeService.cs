/*
 * Helpers for making and styling filled region types and drawing square filled regions with them.
 * Types are found by name case-insensitively and, when missing, copied from the first type the
 * document holds, so at least one filled region type must already exist. Regions are always
 * created with that first type and recoloured afterwards by changing their type id, as the
 * controller does. The creating and editing calls change the document and need an open
 * transaction.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class FilledRegionTypeService
    {
        public IEnumerable<FilledRegionType> Select(Document document)
        {
            return new FilteredElementCollector(document)
                    .WhereElementIsElementType()
                    .OfClass(typeof(FilledRegionType))
                    .Cast<FilledRegionType>();
        }

        public FilledRegionType Contain(Document document, string name)
        {
            // Both names are upper-cased before comparing, so "Red" finds a type named "RED".
            return Select(document).FirstOrDefault(f => f.Name.ToUpper() == name.ToUpper());
        }

        public FilledRegionType Create(Document document, string name)
        {
            FilledRegionType result = Contain(document, name);
            if (result == null)
            {
                result = Select(document).FirstOrDefault().Duplicate(name) as FilledRegionType;
            }
            return result;
        }

        public FilledRegion CreateFilledRegionBox(Document document, View view, XYZ location, double radius)
        {
            return CreateFilledRegion(document, view, CreateRectangle(location, radius));
        }

        public FilledRegion CreateFilledRegion(Document document, View view, CurveLoop boundaries)
        {
            var filledRegionType = Select(document).FirstOrDefault();
            return FilledRegion.Create(document, filledRegionType.Id, view.Id, new List<CurveLoop>() { boundaries });
        }

        public FilledRegionType ChangeColor(FilledRegionType filledRegionType, Color color)
        {
            Document document = filledRegionType.Document;
            // Takes the first solid fill pattern; the document must contain one, since its Id is
            // read below.
            var fillPatternElement = GetFillPatternElement(document);
            {
                // Use ForegroundPatternId to use with others applications
                filledRegionType.ForegroundPatternColor = color;
                filledRegionType.ForegroundPatternId = fillPatternElement.Id;
            }
            {
                // Use BackgroundPatternId to use with Revit
                filledRegionType.BackgroundPatternColor = color;
                filledRegionType.BackgroundPatternId = fillPatternElement.Id;
            }
            return filledRegionType;

        }
        /// <summary>
        /// radius is half the side length. With center (0,0,0) and radius 1 the corners are
        /// (-1,-1), (-1,1), (1,1), (1,-1), joined in that order and back to the first to close the
        /// loop. Z stays that of center.
        /// </summary>
        public CurveLoop CreateRectangle(XYZ center, double radius)
        {
            CurveLoop curveLoop = new CurveLoop();
            XYZ pnt00 = center.Subtract(new XYZ(radius, radius, 0));
            XYZ pnt01 = center.Subtract(new XYZ(radius, -radius, 0));
            XYZ pnt11 = center.Subtract(new XYZ(-radius, -radius, 0));
            XYZ pnt10 = center.Subtract(new XYZ(-radius, radius, 0));

            curveLoop.Append(Line.CreateBound(pnt00, pnt01));
            curveLoop.Append(Line.CreateBound(pnt01, pnt11));
            curveLoop.Append(Line.CreateBound(pnt11, pnt10));
            curveLoop.Append(Line.CreateBound(pnt10, pnt00));
            return curveLoop;
        }

        #region GetFillPattern

        private FillPatternElement GetFillPatternElement(Document document)
        {
            var collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(FillPatternElement));
            return collector.Cast<FillPatternElement>().Where(d => d.GetFillPattern().IsSolidFill).FirstOrDefault();
        }


        #endregion

    }
}
