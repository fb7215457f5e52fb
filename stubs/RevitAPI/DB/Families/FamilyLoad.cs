// Part of the stand-in for Autodesk Revit: loading a family file into a project (the stand-in reads no .rfa content:
// the family is known by its file name).
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum FamilySource { Family, Project }

    public interface IFamilyLoadOptions
    {
        bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues);
        bool OnSharedFamilyFound(Family sharedFamily, bool familyInUse, out FamilySource source, out bool overwriteParameterValues);
    }

    public partial class Document
    {
        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            EnsureModifiable();
            family = null;
            if (!File.Exists(filename)) return false;
            var name = Path.GetFileNameWithoutExtension(filename);
            family = Elements.OfType<Family>().FirstOrDefault(f => f.Name == name);
            if (family != null)
                return familyLoadOptions != null && familyLoadOptions.OnFamilyFound(true, out _);
            family = CreateElement(new Family { Name = name });
            return true;
        }
    }
}
