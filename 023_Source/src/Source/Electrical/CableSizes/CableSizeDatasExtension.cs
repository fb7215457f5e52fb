/*
 * Extends CableSizeDatas to pass each entry, with the Revit document, to a ParameterTypeIdBuilder
 * and collect the returned element ids in iteration order.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Electrical.CableSizes
{
    public static class CableSizeDatasExtension
    {
        public static IList<ElementId> CreateCableSizeDatas(this CableSizeDatas cableSizeDatas, Document document)
        {
            var elementIds = new List<ElementId>();
            // One builder instance serves every entry in the loop.
            var parameterTypeIdBuilder = new ParameterTypeIdBuilder();

            foreach (CableSizeData cableSizeData in cableSizeDatas)
            {
                var elementData = parameterTypeIdBuilder.CreateElementData(document, cableSizeData);
                elementIds.Add(elementData);
            }

            // An empty collection returns an empty list, not null.
            return elementIds;
        }
    }
}
