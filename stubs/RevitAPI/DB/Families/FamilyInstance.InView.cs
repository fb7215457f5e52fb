// Part of the stand-in for Autodesk Revit: a family instance placed in a view (annotation), which takes the instance
// parameters its family defines. JSON: {"class":"Family","name":"WireLength","instanceParameters":{name: value, ...}}
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.Creation
{
    public abstract partial class ItemFactoryBase
    {
        public DB.FamilyInstance NewFamilyInstance(DB.XYZ origin, DB.FamilySymbol symbol, DB.View specView)
        {
            var instance = NewFamilyInstance(origin, symbol, null, DB.Structure.StructuralType.NonStructural);
            instance.OwnerViewId = specView.Id;
            if (symbol.Family?.instanceParameters is JObject parameters)
                foreach (var property in parameters.Properties())
                    DB.JsonModel.ReadParameter(instance, property.Name, property.Value);
            return instance;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Family
    {
        internal JObject instanceParameters;

        internal override void ReadJson(JObject json) { instanceParameters = json["instanceParameters"] as JObject; }
        internal override void WriteJson(JObject json) { if (instanceParameters != null) json["instanceParameters"] = instanceParameters; }
    }
}
