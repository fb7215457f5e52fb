/*
 * Pairs an element with a point, so the connector queries can report each neighbour with a
 * position. The one-argument constructor takes the element's center point. ToString formats the
 * id, name and three coordinates with separators and a number format from StringTable, so both
 * properties must be set first.
 */
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Resources;

namespace zalrator.WireInConduit.Extensions
{
    public class ElementXYZ
    {
        public ElementXYZ()
        {
        }

        public ElementXYZ(Element element)
        {
            Element = element;
            XYZ = element.GetCenterPoint();
        }

        public ElementXYZ(Element element, XYZ xyz)
        {
            Element = element;
            XYZ = xyz;
        }

        public Element Element { get; set; }
        public XYZ XYZ { get; set; }

        public override string ToString()
        {
            return $"{Element.Id}{StringTable.Text30()}{Element.Name}{StringTable.Text115()}{XYZ.X.ToString(StringTable.NumberFormat())}{StringTable.Text309()}{XYZ.Y.ToString(StringTable.NumberFormat())}{StringTable.Text309()}{XYZ.Z.ToString(StringTable.NumberFormat())}{StringTable.Text29()}";
        }
    }
}
