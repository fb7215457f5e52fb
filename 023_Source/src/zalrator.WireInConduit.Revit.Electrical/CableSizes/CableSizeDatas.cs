using CircuitParameterHelpers;
using zalrator.Revit.ExtensibleStorage.Utils;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace zalrator.WireInConduit.Revit.Electrical.CableSizes;
public class CableSizeDatas : List<CableSizeData>
{
    /// <summary>
    /// Deserializes the specified JSON representation of a collection of cable size data objects.
    /// </summary>
    /// <param name="json">The JSON string containing the cable size data to deserialize. Cannot be null or empty.</param>
    /// <returns>A CableSizeDatas object containing the deserialized cable size data.</returns>
    internal static CableSizeDatas Deserialize(string json)
    {
        return json.FromJson<CableSizeDatas>();
    }
    const string CableSizesJson = "CableSizes.json";
    /// <summary>
    /// Gets the singleton instance of the <see cref="CableSizeDatas"/> class.
    ///<br />
    /// Access the data associated with cable sizes.
    /// </summary>
    public static CableSizeDatas Instance { get; private set; } = LoadFromEmbeddedResource();
    /// <summary>
    /// Loads an instance of CableSizeDatas from a file in the executing assembly's directory.
    /// </summary>
    /// <returns>A CableSizeDatas object deserialized from the specified file, or null if the file is not found.</returns>
    internal static CableSizeDatas LoadFromAssemblyDirectory()
    {
        // This search includes subfolders. If several CableSizes.json files exist, the one picked
        // depends on the order GetFiles returns them in, and that order is not guaranteed.
        var files = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), CableSizesJson, SearchOption.AllDirectories);
        var filePath = files.FirstOrDefault();
        if (filePath is not null)
            return Deserialize(File.ReadAllText(filePath));
        return null;
    }
    /// <summary>
    /// Find json in this assembly's resources and deserializes the specified JSON representation of a collection of cable size data objects.
    /// </summary>
    internal static CableSizeDatas LoadFromEmbeddedResource()
    {
        // The resource is found by file name. When it is missing the result is null, not an empty
        // list, so callers of Instance must check for null.
        var resource = ResourceExtensions.ReadResourceText(typeof(CableSizeDatas).Assembly, CableSizesJson);
        if (resource is not null)
            return Deserialize(resource);
        return null;
    }
}
