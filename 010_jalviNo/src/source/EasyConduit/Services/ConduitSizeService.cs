/*
 * Maps conduit types to the size tables in the document's ConduitSizeSettings, using the name of
 * the conduit standard each type references. Names are trimmed on both sides before comparison.
 * GetConduitSizes is the core lookup, and the other methods apply it to one conduit, to every
 * conduit type in the document or to a single first-size diameter. A null result means the type
 * has no standard parameter or its standard's name has no size table.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace jalviNo.Services;

public class ConduitSizeService
{
    public ConduitSizes GetConduitSizes(Conduit conduit)
    {
        var conduitType = conduit.Document.GetElement(conduit.GetTypeId()) as ConduitType;
        return GetConduitSizes(conduitType);
    }

    /// <summary>
    /// Returns the nominal diameter of the first size. It returns 0 when there is no table or the
    /// table is empty, and ConduitFittingService treats 0 as keeping the conduit's default.
    /// </summary>
    public double GetValidDiameter(ConduitType conduitType)
    {
        double diameter = 0;

        var sizes = GetConduitSizes(conduitType);
        if (sizes != null)
        {
            diameter = sizes.FirstOrDefault()?.NominalDiameter ?? 0;
        }

        return diameter;
    }
    /// <summary>
    /// Rebuilds the name-to-sizes dictionary on every call, so repeated lookups redo the whole
    /// scan.
    /// </summary>
    public ConduitSizes GetConduitSizes(ConduitType conduitType)
    {
        var document = conduitType.Document;

        var valuePar = (conduitType as Element).get_Parameter(BuiltInParameter.RBS_CONDUIT_STANDARD_TYPE_PARAM);

        if (valuePar is not null)
        {
            ElementId elementId = valuePar.AsElementId();
            string elementName = document.GetElement(elementId).Name.Trim();

            if (SelectConduitStandardNameWithConduitSizes(document).TryGetValue(elementName, out var value))
            {
                return value;
            }
        }
        return null;
    }

    public IEnumerable<ConduitType> SelectConduitTypes(Document document)
    {
        var collector = new FilteredElementCollector(document);
        return collector.WhereElementIsElementType().OfClass(typeof(ConduitType)).OfType<ConduitType>();
    }

    /// <summary>
    /// Skips types without a size table, whereas SelectConduitTypeWithConduitSizes keeps them with
    /// a null value.
    /// </summary>
    public IDictionary<ConduitType, IEnumerable<ConduitSize>> SelectConduitTypeWithConduitSizeList(Document document)
    {
        var dictionary = new Dictionary<ConduitType, IEnumerable<ConduitSize>>();
        var conduitTypes = SelectConduitTypes(document);
        foreach (var conduitType in conduitTypes)
        {
            var conduitSizes = GetConduitSizes(conduitType);
            if (conduitSizes is not null)
            {
                dictionary.Add(conduitType, conduitSizes.ToList());
            }
        }
        return dictionary;
    }

    public IDictionary<ConduitType, ConduitSizes> SelectConduitTypeWithConduitSizes(Document document)
    {
        var dictionary = new Dictionary<ConduitType, ConduitSizes>();
        var conduitTypes = SelectConduitTypes(document);
        foreach (var conduitType in conduitTypes)
        {
            dictionary.Add(conduitType, GetConduitSizes(conduitType));
        }
        return dictionary;
    }

    /// <summary>
    /// Lists standard types that have at least one size under their exact, untrimmed name. The
    /// filter is lazy and runs when enumerated.
    /// </summary>
    public IEnumerable<ElementType> SelectConduitStandards(Document document)
    {
        ConduitSizeSettings cndsizes = ConduitSizeSettings.GetConduitSizeSettings(document);
        var collector = new FilteredElementCollector(document)
            .WhereElementIsElementType()
            .OfCategory(BuiltInCategory.OST_ConduitStandards)
            .Where(e => cndsizes.GetSizeCount(e.Name) > 0)
            .OfType<ElementType>();
        return collector;
    }

    /// <summary>
    /// ToDictionary throws if two standard names become equal after trimming.
    /// </summary>
    IDictionary<string, ConduitSizes> SelectConduitStandardNameWithConduitSizes(Document document)
    {
        return ConduitSizeSettings.GetConduitSizeSettings(document)
            .ToDictionary(x => x.Key.Trim(), x => x.Value);
    }
}
