// Part of the stand-in for Autodesk Revit: linked models in the JSON model. A RevitLinkInstance names its model file
// ({"class":"RevitLinkInstance","linkModel":"path.json"}, read at the first GetLinkDocument); an element that
// copy/monitors elements of links lists them ({"monitors":[{"link":3,"element":5}]}).
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public partial class RevitLinkInstance
    {
        string linkModel;

        internal override void ReadJson(JObject json) => linkModel = (string)json["linkModel"];

        Document ReadLinkDocument() => linkModel == null ? null : JsonModel.Read(Document.Application, linkModel);
    }

    public partial class Element
    {
        internal void ReadLinkJson(JObject json)
        {
            if (json["monitors"] is JArray monitors)
                foreach (JObject monitor in monitors)
                    MonitoredLinkElementIds.Add(new LinkElementId(new ElementId((long)monitor["link"]), new ElementId((long)monitor["element"])));
        }
    }
}
