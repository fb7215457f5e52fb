// Part of the stand-in for Autodesk Revit: the distribution systems of the electrical settings.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Electrical
{
    public partial class DistributionSysTypeSet : CatalogueSet<DistributionSysType> { internal DistributionSysTypeSet(IEnumerable<DistributionSysType> items) : base(items) { } }

    public partial class ElectricalSetting
    {
        public DistributionSysTypeSet DistributionSysTypes => new DistributionSysTypeSet(Document.Elements.OfType<DistributionSysType>());
    }
}
