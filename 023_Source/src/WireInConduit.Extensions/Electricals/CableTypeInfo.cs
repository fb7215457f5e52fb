/*
 * Wraps a Revit cable type and its cable sizes so that each size's name and usable flag can be
 * read and toggled. CableTypeSizeInfo builds one CableSizeInfo for each size returned by
 * GetAllCableSizes. Each CableSizeInfo caches Name and Usable when it is built, and
 * SetCableSizeUsable writes changes through to the cable type. Equality and hashing use only the
 * size's Id.
 */
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Extensions.Electricals;

public class CableTypeSizeInfo
{
    public IList<CableSizeInfo> CableSizes { get; } = new List<CableSizeInfo>();
    public CableType CableType;

    /// <summary>
    /// CableTypeSizeInfo
    /// </summary>
    /// <param name="cableType"></param>
    public CableTypeSizeInfo(CableType cableType)
    {
        CableType = cableType;
        foreach (var cableSize in cableType.GetAllCableSizes())
        {
            CableSizes.Add(new CableSizeInfo(cableType, cableSize));
        }
    }
}
public class CableSizeInfo
{
    public string? Name { get; private set; }
    public bool Usable { get; private set; }
    public CableType CableType;
    public CableSize CableSize;

    /// <summary>
    /// CableSizeInfo
    /// </summary>
    /// <param name="cableType"></param>
    /// <param name="cableSize"></param>
    public CableSizeInfo(CableType cableType, CableSize cableSize)
    {
        CableType = cableType;
        CableSize = cableSize;
        UpdateInfo();
    }

    /// <summary>
    /// UpdateInfo
    /// </summary>
    public void UpdateInfo()
    {
        Name = CableSize.Name;
        // Usable is a snapshot, so call UpdateInfo again after the cable type is changed
        // elsewhere.
        Usable = CableType.IsCableSizeUsable(CableSize.Id);
    }

    /// <summary>
    /// SetCableSizeUsable
    /// </summary>
    /// <param name="usable"></param>
    public void SetCableSizeUsable(bool usable)
    {
        // Compares against the live value on the cable type rather than the cached Usable, and
        // writes only when they differ.
        if (CableType.IsCableSizeUsable(CableSize.Id) != usable)
        {
            CableType.SetCableSizeUsable(CableSize.Id, usable);
            Usable = usable;
        }
    }

    public override int GetHashCode()
    {
        // Uses the same Id that Equals compares, so equal wrappers hash alike.
        return CableSize.Id.GetHashCode();
    }
    public override bool Equals(object? obj)
    {
        if (obj is not CableSizeInfo other)
            return false;
        return CableSize.Id == other.CableSize.Id;
    }
}
