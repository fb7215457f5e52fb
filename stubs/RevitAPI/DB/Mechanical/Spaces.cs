// Part of the stand-in for Autodesk Revit: MEP spaces (a JSON "box" is the space's extent) and the space an instance
// stands in. JSON: {"class":"Space","name":"Office","box":{"min":[..],"max":[..]}}
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FamilyInstance
    {
        /// <summary>The space whose extent holds the instance's point.</summary>
        public Mechanical.Space Space
        {
            get
            {
                if (!(Location is LocationPoint point) || Document == null) return null;
                return Document.Elements.OfType<Mechanical.Space>().FirstOrDefault(s => s.get_BoundingBox(null) is BoundingBoxXYZ box
                    && new Outline(box.Min, box.Max).Contains(point.Point, 1e-9));
            }
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Space : Element { }
}
