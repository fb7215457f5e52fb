// Part of the stand-in for Autodesk Revit: linked models. A RevitLinkInstance holds the linked document; an element
// that monitors (copy/monitor) an element of a link keeps the LinkElementIds it monitors.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class RevitLinkInstance : Element
    {
        internal Document LinkDocument { get; set; }
        public Document GetLinkDocument() => LinkDocument ?? (LinkDocument = ReadLinkDocument());
    }

    public partial class LinkElementId
    {
        public LinkElementId(ElementId linkInstanceId, ElementId linkedElementId) { LinkInstanceId = linkInstanceId; LinkedElementId = linkedElementId; }
        public ElementId LinkInstanceId { get; }
        public ElementId LinkedElementId { get; }
    }

    public partial class Element
    {
        internal List<LinkElementId> MonitoredLinkElementIds { get; } = new List<LinkElementId>();
        public bool IsMonitoringLinkElement() => MonitoredLinkElementIds.Count > 0;
        public IList<LinkElementId> GetMonitoredLinkElementIds() => new List<LinkElementId>(MonitoredLinkElementIds);
    }
}
