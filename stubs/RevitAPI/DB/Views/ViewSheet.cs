// Part of the stand-in for Autodesk Revit: sheets (category Sheets). JSON: {"class":"ViewSheet","name":"A101"}
namespace Autodesk.Revit.DB
{
    public partial class ViewSheet : View
    {
        internal ViewSheet() { Category = Category.Of(BuiltInCategory.OST_Sheets); }
    }
}
