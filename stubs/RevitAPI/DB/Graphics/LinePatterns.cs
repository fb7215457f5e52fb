// Part of the stand-in for Autodesk Revit: line patterns (named dash/space segments) kept as LinePatternElement elements.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum LinePatternSegmentType { Dash = 0, Space = 1 }

    public partial class LinePatternSegment
    {
        public LinePatternSegment(LinePatternSegmentType type, double length) { Type = type; Length = length; }
        public LinePatternSegmentType Type { get; set; }
        public double Length { get; set; }
    }

    public partial class LinePattern
    {
        List<LinePatternSegment> segments = new List<LinePatternSegment>();

        public LinePattern(string name) { Name = name; }
        public string Name { get; set; }
        public void SetSegments(IList<LinePatternSegment> segments) => this.segments = segments.ToList();
    }

    public partial class LinePatternElement : Element
    {
        LinePattern pattern;

        public static LinePatternElement GetLinePatternElementByName(Document document, string name) =>
            new FilteredElementCollector(document).OfClass(typeof(LinePatternElement)).Cast<LinePatternElement>().FirstOrDefault(e => e.Name == name);

        public static LinePatternElement Create(Document document, LinePattern linePattern)
        {
            if (GetLinePatternElementByName(document, linePattern.Name) != null) throw new Exceptions.ArgumentException("The name is already in use.");
            return document.CreateElement(new LinePatternElement { Name = linePattern.Name, pattern = linePattern });
        }
    }
}
