// Part of the stand-in for Autodesk Revit: the formula of a global parameter (an empty formula is none).
namespace Autodesk.Revit.DB
{
    public partial class GlobalParameter
    {
        internal string Formula { get; set; } = "";

        public void SetFormula(string expression)
        {
            Document?.EnsureModifiable();
            var old = Formula;
            Formula = expression ?? "";
            Document?.Record(() => Formula = old);
            Document?.Modified(this);
        }
    }
}
