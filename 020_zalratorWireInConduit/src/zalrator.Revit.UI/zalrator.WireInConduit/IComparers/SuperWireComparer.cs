/*
 * Orders SuperWire items by their string form, returning 0 early only when x is Similar to y and x
 * == y also holds.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace zalrator.WireInConduit
{
    public class SuperWireComparer : IComparer<SuperWire>
    {
        public int Compare(SuperWire x, SuperWire y)
        {
            if (x.Similar(y))
            {
                if (x == y)
                    return 0;
            }
            return string.Compare(x.ToString(), y.ToString());
        }
    }
}
