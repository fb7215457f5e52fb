// Part of the stand-in for Autodesk Revit: drafting views, a view's discipline, its view template and its title.
// JSON: {"class":"ViewDrafting"}
namespace Autodesk.Revit.DB
{
    public enum ViewDiscipline { Electrical = 8, Coordination = 4095 }

    public partial class View
    {
        ViewDiscipline discipline = ViewDiscipline.Coordination;
        ElementId viewTemplateId = ElementId.InvalidElementId;

        /// <summary>As the title bar shows it: the kind of view and its name.</summary>
        public string Title => $"{ViewType}: {Name}";

        public ViewDiscipline Discipline
        {
            get => discipline;
            set { Document?.EnsureModifiable(); var old = discipline; discipline = value; Document?.Record(() => discipline = old); Document?.Modified(this); }
        }

        public ElementId ViewTemplateId
        {
            get => viewTemplateId;
            set { Document?.EnsureModifiable(); var old = viewTemplateId; viewTemplateId = value; Document?.Record(() => viewTemplateId = old); Document?.Modified(this); }
        }
    }

    public partial class ViewDrafting : View
    {
        public static ViewDrafting Create(Document document, ElementId viewFamilyTypeId) =>
            document.CreateElement(new ViewDrafting { Name = "Drafting View", TypeId = viewFamilyTypeId, ViewType = ViewType.DraftingView });
    }
}
