// Part of the stand-in for Autodesk Revit: families, family types and family instances (with their MEP model).
// JSON: {"class":"Family","name":"Panel"}, {"class":"FamilySymbol","name":"400A","family":id},
//       {"class":"FamilyInstance","type":symbolId,"host":id,"superComponent":id,"connectors":[...]}
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Family : Element
    {
        public Category FamilyCategory => Document?.Elements.OfType<FamilySymbol>().FirstOrDefault(s => s.familyId == Id)?.Category ?? Category;
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(Document.Elements.OfType<FamilySymbol>().Where(s => s.familyId == Id).Select(s => s.Id));
    }

    public partial class FamilySymbol : ElementType
    {
        internal ElementId familyId = ElementId.InvalidElementId;

        public Family Family => Document?.GetElement(familyId) as Family;
        public bool IsActive { get; internal set; } = true;
        public void Activate() { IsActive = true; }

        internal override void ReadJson(JObject json)
        {
            if (json["family"] != null) familyId = new ElementId((long)json["family"]);
            if (FamilyName == null) FamilyName = Family?.Name;
            Connectors.Read(this, json);
        }

        internal override void WriteJson(JObject json) { json["family"] = familyId.Value; }
    }

    public partial class FamilyInstance : Element
    {
        internal ElementId hostId = ElementId.InvalidElementId, superComponentId = ElementId.InvalidElementId;
        MEPModel mepModel;

        public FamilySymbol Symbol { get => Document?.GetElement(TypeId) as FamilySymbol; set => ChangeTypeId(value.Id); }
        public Element Host => Document?.GetElement(hostId);
        public Element SuperComponent => Document?.GetElement(superComponentId);
        public ICollection<ElementId> GetSubComponentIds() => Document.Elements.OfType<FamilyInstance>().Where(f => f.superComponentId == Id).Select(f => f.Id).ToList();
        public MEPModel MEPModel => mepModel ?? (mepModel = MEPModel.Of(this));

        internal override void ReadJson(JObject json)
        {
            if (json["host"] != null) hostId = new ElementId((long)json["host"]);
            if (hostId != ElementId.InvalidElementId && get_Parameter(BuiltInParameter.ELEM_HOST_PARAM) == null) AddParameter(nameof(BuiltInParameter.ELEM_HOST_PARAM), StorageType.ElementId, hostId).IsReadOnly = true;
            if (json["superComponent"] != null) superComponentId = new ElementId((long)json["superComponent"]);
            Connectors.Read(this, json);
        }

        internal override void WriteJson(JObject json)
        {
            if (hostId != ElementId.InvalidElementId) json["host"] = hostId.Value;
            if (superComponentId != ElementId.InvalidElementId) json["superComponent"] = superComponentId.Value;
            Connectors.Write(this, json);
        }
    }
}
