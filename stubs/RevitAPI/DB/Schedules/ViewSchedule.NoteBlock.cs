// Part of the stand-in for Autodesk Revit: note block schedules (the instances of one annotation family) and the text
// types of a schedule. The header of a schedule is one cell: its title.
namespace Autodesk.Revit.DB
{
    public enum ElementTypeGroup { TextNoteType = 1 }

    public partial class ViewSchedule
    {
        public ElementId BodyTextTypeId { get; set; } = ElementId.InvalidElementId;
        public ElementId HeaderTextTypeId { get; set; } = ElementId.InvalidElementId;
        internal ElementId NoteBlockFamilyId { get; private set; } = ElementId.InvalidElementId;

        public static ViewSchedule CreateNoteBlock(Document document, ElementId familyId)
        {
            var family = document.GetElement(familyId) as Family ?? throw new Exceptions.ArgumentException("familyId is no family.");
            var schedule = document.CreateElement(new ViewSchedule { CategoryId = family.FamilyCategoryId, NoteBlockFamilyId = familyId, ViewType = ViewType.Schedule, Name = family.Name });
            schedule.data.GetSectionData(SectionType.Header).Resize(1, 1);
            return schedule;
        }

        public bool IsValidTextTypeId(ElementId textTypeId) => Document.GetElement(textTypeId) is TextNoteType;
    }

    public partial class TextNoteType : ElementType { }

    public partial class Document
    {
        public ElementId GetDefaultElementTypeId(ElementTypeGroup group) =>
            new FilteredElementCollector(this).OfClass(typeof(TextNoteType)).FirstElementId();
    }
}
