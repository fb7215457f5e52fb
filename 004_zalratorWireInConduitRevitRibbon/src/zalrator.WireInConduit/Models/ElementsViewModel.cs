using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Models
{
    /// <summary>
    /// The elements SelectPanelView offers and the one chosen among them
    /// </summary>
    public class ElementsViewModel
    {
        public List<Element> Elements { get; } = new List<Element>();

        public Element SelectedElement { get; set; }

        public Element GetSelectedElement() => SelectedElement;

        public List<Element> GetElements() => Elements;
    }
}
