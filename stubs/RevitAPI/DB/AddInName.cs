// Part of the stand-in for Autodesk Revit: the name of an add-in (its manifest's Name), which the host gives the
// AddInId of the add-in it is calling; the controlled application writes to the journal of its application.
namespace Autodesk.Revit.DB
{
    public partial class AddInId
    {
        internal string Name { get; set; }
        public string GetAddInName() => Name ?? "";
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class ControlledApplication
    {
        public void WriteJournalComment(string comment, bool timeStamp) => Application.WriteJournalComment(comment, timeStamp);
    }
}
