using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CircuitParameterHelpers
{
    // Compares strings using natural sorting.
    // Natural sorting orders embedded runs of digits as numbers.
    // It uses the Win32 function StrCmpLogicalW to compare strings.
    internal sealed class NaturalStringComparer : IComparer<string>
    {
        // Shared instance, avoids creating a new comparer for each sort
        public static readonly NaturalStringComparer Instance = new NaturalStringComparer();

        /// <summary>
        /// Needs shlwapi.dll from Windows, so this comparer only works there.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(string x, string y);

        // Win32 string comparer provides natural sort order for strings
        // containing embedded runs of digits.
        public int Compare(string x, string y)
        {
            // Null is treated as an empty string, so null and "" compare equal.
            return StrCmpLogicalW(x ?? string.Empty, y ?? string.Empty);
        }
    }
}
