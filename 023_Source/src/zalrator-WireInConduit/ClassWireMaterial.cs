/*
 * Serializable snapshot of a Revit wire material type: its name, element id, ground conductor
 * sizes and temperature ratings, each rating holding its own wire sizes. The constructor copies
 * these from a WireMaterialType, and WireMaterialLoader keeps a list of the snapshots. VerifyName
 * finds the snapshot for a wire type's material, and GetWireSize then returns that wire type's
 * sizes for its temperature rating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Resources;

namespace zalrator.WireInConduit;

[Serializable]
public class ClassWireMaterial
{
    private string name;

    private ElementId elementId;

    private ClassWireTemperatureRating[] temperatureRatings;

    private ClassWireGroundSize[] groundSizes;

    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }

    public ElementId ElementId
    {
        get
        {
            return this.elementId;
        }
        set
        {
            this.elementId = value;
        }
    }

    public ClassWireTemperatureRating[] TemperatureRating
    {
        get
        {
            return this.temperatureRatings;
        }
        set
        {
            this.temperatureRatings = value;
        }
    }

    public ClassWireGroundSize[] GroundSize
    {
        get
        {
            return this.groundSizes;
        }
        set
        {
            this.groundSizes = value;
        }
    }

    /// <summary>
    /// Placeholder with the Text9 name, an invalid element id and empty arrays, so neither array
    /// starts out null.
    /// </summary>
    public ClassWireMaterial()
    {
        this.Name = StringTable.Text9();
        this.ElementId = ElementId.InvalidElementId;
        this.TemperatureRating = new ClassWireTemperatureRating[0];
        this.GroundSize = new ClassWireGroundSize[0];
    }

    public ClassWireMaterial(WireMaterialType wireMaterialType)
    {
        this.Name = wireMaterialType.Name;
        this.ElementId = wireMaterialType.Id;
        this.TemperatureRating = new ClassWireTemperatureRating[0];
        this.GroundSize = new ClassWireGroundSize[0];
        // Each array is sized from the collection's Size before the foreach fills it. If that
        // throws, the array stays empty when Size itself failed, or keeps null entries after the
        // last item copied.
        try
        {
            this.GroundSize = new ClassWireGroundSize[wireMaterialType.GroundConductorSizes.Size];
            int num = 0;
            foreach (GroundConductorSize groundConductorSize in wireMaterialType.GroundConductorSizes)
            {
                this.GroundSize[num++] = new ClassWireGroundSize().Set(groundConductorSize);
            }
        }
        catch (Exception)
        {
        }

        try
        {
            this.TemperatureRating = new ClassWireTemperatureRating[wireMaterialType.TemperatureRatings.Size];
            int num2 = 0;
            foreach (TemperatureRatingType temperatureRatingType in wireMaterialType.TemperatureRatings)
            {
                this.TemperatureRating[num2++] = new ClassWireTemperatureRating().Set(temperatureRatingType);
            }
        }
        catch (Exception)
        {
        }
    }

    public bool VerifyName(WireType wireType)
    {
        // Exact, case-sensitive comparison of the wire type's material name with this snapshot's
        // name.
        return WireTypeExtensions.GetMaterialType(wireType).Name.Equals(this.Name);
    }

    public List<ClassWireSize> GetWireSize(WireType wireType)
    {
        WireTypeExtensions.GetMaterialType(wireType);
        TemperatureRatingType temperatureRating = WireTypeExtensions.GetTemperatureRating(wireType);
        // Takes the first rating named like the wire type's temperature rating and sorts its sizes
        // by rising ampacity, keeping ties in stored order. Sizes with ampacities 30, 20 and 25
        // come back as 20, 25, 30.
        return (from size in this.TemperatureRating.Where((ClassWireTemperatureRating rating) => rating.Name.Equals(temperatureRating.Name)).FirstOrDefault().WireSize
                orderby size.Ampacity
                select size).ToList();
    }
}
