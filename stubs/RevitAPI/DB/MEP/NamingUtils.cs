// Part of the stand-in for Autodesk Revit: name comparison as Revit orders names (digits compare as numbers, case ignored).
using System;
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB
{
    public static partial class NamingUtils
    {
        public static int CompareNames(string nameA, string nameB)
        {
            var a = Regex.Split(nameA ?? "", @"(\d+)");
            var b = Regex.Split(nameB ?? "", @"(\d+)");
            for (var i = 0; i < Math.Min(a.Length, b.Length); i++)
            {
                int result;
                if (i % 2 == 1 && long.TryParse(a[i], out var x) && long.TryParse(b[i], out var y)) result = x.CompareTo(y);
                else result = string.Compare(a[i], b[i], StringComparison.OrdinalIgnoreCase);
                if (result != 0) return Math.Sign(result);
            }
            return a.Length.CompareTo(b.Length);
        }

    }
}
