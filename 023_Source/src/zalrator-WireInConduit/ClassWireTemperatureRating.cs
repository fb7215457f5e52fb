/*
 * Serializable snapshot of a Revit temperature rating: its name with arrays of wire sizes,
 * correction factors and insulation types. Set copies each collection into its array.
 * ClassWireMaterial builds one snapshot per rating of a material and later searches them by Name
 * to list wire sizes.
 */
using System;
using Autodesk.Revit.DB.Electrical;

namespace zalrator.WireInConduit;

[Serializable]
public class ClassWireTemperatureRating
{
    private string name;

    private ClassWireSize[] wireSizes;

    private ClassWireCorrectionFactor[] correctionFactors;

    private ClassWireInsulation[] insulations;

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

    public ClassWireSize[] WireSize
    {
        get
        {
            return this.wireSizes;
        }
        set
        {
            this.wireSizes = value;
        }
    }

    public ClassWireCorrectionFactor[] CorrectionFactor
    {
        get
        {
            return this.correctionFactors;
        }
        set
        {
            this.correctionFactors = value;
        }
    }

    public ClassWireInsulation[] Insulation
    {
        get
        {
            return this.insulations;
        }
        set
        {
            this.insulations = value;
        }
    }

    /// <summary>
    /// The three collections are copied in separate try blocks, so a failure in one does not stop
    /// the others. Each array is sized from Size before it is filled. If that read throws, the
    /// field keeps its previous value, which is null on a new instance. A throw partway through a
    /// loop leaves null entries after the last item copied.
    /// </summary>
    public ClassWireTemperatureRating Set(TemperatureRatingType temperature)
    {
        this.Name = temperature.Name;
        try
        {
            this.WireSize = new ClassWireSize[temperature.WireSizes.Size];
            int num = 0;
            foreach (WireSize wireSize in temperature.WireSizes)
            {
                this.WireSize[num++] = new ClassWireSize().Set(wireSize);
            }
        }
        catch (Exception)
        {
        }

        try
        {
            this.CorrectionFactor = new ClassWireCorrectionFactor[temperature.CorrectionFactors.Size];
            int num2 = 0;
            foreach (CorrectionFactor correctionFactor in temperature.CorrectionFactors)
            {
                this.CorrectionFactor[num2++] = new ClassWireCorrectionFactor().Set(correctionFactor);
            }
        }
        catch (Exception)
        {
        }

        try
        {
            this.Insulation = new ClassWireInsulation[temperature.InsulationTypes.Size];
            int num3 = 0;
            foreach (InsulationType insulationType in temperature.InsulationTypes)
            {
                this.Insulation[num3++] = new ClassWireInsulation().Set(insulationType);
            }
        }
        catch (Exception)
        {
        }

        return this;
    }
}
