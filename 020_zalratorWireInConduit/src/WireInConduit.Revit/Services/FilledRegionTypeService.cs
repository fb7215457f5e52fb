/*
 * Looks up, duplicates and recolours filled region types, and draws square filled regions in a
 * view. Select is the shared source for the other methods: Contain matches a type name without
 * regard to case, and Create duplicates the first type found when no name matches.
 * CreateFilledRegion uses the first type Select yields, whatever its name. ChangeColor sets both
 * pattern layers to one colour on the document's first solid fill pattern.
 */
using Autodesk.Revit.DB;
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
            // Both names are upper-cased before comparing, so "Red" matches "RED".
            return Select(document).FirstOrDefault(e => e.Name.ToUpper() == name.ToUpper());
        }

        public FilledRegionType Create(Document document, string name)
        {
            var filledRegionType = Contain(document, name);
            if (filledRegionType == null)
            {
                // The new type copies the first type's settings under the given name. Like any
                // model change in Revit, it needs an open transaction.
                filledRegionType = Select(document)
                    .FirstOrDefault()
                    .Duplicate(name) as FilledRegionType;
            }

            return filledRegionType;
        }

        /// <summary>
        /// Radius is half the side length: radius 1 around (0,0,z) gives a square from -1 to 1 on
        /// both X and Y.
        /// </summary>
        public FilledRegion CreateFilledRegionBox(Document document, View view, XYZ location, double radius)
        {
            var boundaries = CreateRectangle(location, radius);

            return CreateFilledRegion(document, view, boundaries);
        }

        public FilledRegion CreateFilledRegion(Document document, View view, CurveLoop boundaries)
        {
            var filledRegionType = Select(document).FirstOrDefault();

            var filledRegion = FilledRegion.Create(document, filledRegionType.Id, view.Id, new List<CurveLoop> { boundaries });
            return filledRegion;
        }

        public FilledRegionType ChangeColor(FilledRegionType filledRegionType, Color color)
        {
            var document = filledRegionType.Document;
            var fillPatternSolid = GetFillPatternSolid(document);

            // Foreground and background get the same colour and solid pattern, so the region shows
            // as one flat fill.
            filledRegionType.ForegroundPatternColor = color;
            filledRegionType.ForegroundPatternId = fillPatternSolid.Id;
            filledRegionType.BackgroundPatternColor = color;
            filledRegionType.BackgroundPatternId = fillPatternSolid.Id;

            return filledRegionType;
        }

        public CurveLoop CreateRectangle(XYZ center, double radius)
        {
            var curveLoop = new CurveLoop();
            // Relative to the center, the corners run (-r,-r), (-r,+r), (+r,+r), (+r,-r) and keep
            // the center's Z. Each line ends where the next begins, so the four appends close the
            // loop.
            var pt1 = center.Subtract(new XYZ(+radius, +radius, 0));
            var pt2 = center.Subtract(new XYZ(+radius, -radius, 0));
            var pt3 = center.Subtract(new XYZ(-radius, -radius, 0));
            var pt4 = center.Subtract(new XYZ(-radius, +radius, 0));

            curveLoop.Append(Line.CreateBound(pt1, pt2));
            curveLoop.Append(Line.CreateBound(pt2, pt3));
            curveLoop.Append(Line.CreateBound(pt3, pt4));
            curveLoop.Append(Line.CreateBound(pt4, pt1));

            return curveLoop;
        }

        private FillPatternElement GetFillPatternSolid(Document document)
        {
            // Picks the first fill pattern whose pattern is a solid fill.
            return new FilteredElementCollector(document)
                .OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                .Where(e => e.GetFillPattern().IsSolidFill)
                .FirstOrDefault();
        }
    }
}
