/*
 * Orders SuperWire objects by their ToString text, returning zero directly when Similar holds and
 * x == y.
 */
using System.Collections.Generic;

namespace zalrator.WireInConduit
{
    public class SuperWireComparer : IComparer<SuperWire>
    {
        public int Compare(SuperWire x, SuperWire y)
        {
            if (x.Similar(y) == false)
                return string.Compare(x.ToString(), y.ToString());
            return (x == y) ? 0 : string.Compare(x.ToString(), y.ToString());
        }
    }
}
