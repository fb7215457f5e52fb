// Part of the stand-in for Autodesk Revit: what the wire settings of WireInConduit use besides the catalogue: removing
// a wire type, and the document's units.
namespace Autodesk.Revit.DB.Electrical
{
    public partial class ElectricalSetting
    {
        public void RemoveWireType(WireType wireType) => Document.Delete(wireType.Id);
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        public void SetUnits(Units units)
        {
            EnsureModifiable();
            var previous = this.units;
            this.units = units;
            Record(() => this.units = previous);
        }
    }
}
