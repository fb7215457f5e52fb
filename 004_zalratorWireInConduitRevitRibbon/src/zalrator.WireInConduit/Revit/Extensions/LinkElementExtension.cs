using Autodesk.Revit.DB;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Extensions
{
    public static class LinkElementExtension
    {
        /// <summary>
        /// The element of a link this element monitors (null when it monitors none).
        /// </summary>
        public static LinkElementId GetLinkedElementId(this Element element)
        {
            return element.GetMonitoredLinkElementIds().FirstOrDefault();
        }
    }
}
