/*
 * Holds two internal string constants with version numbers for Fody and its PropertyChanged
 * add-in.
 */
using System.Runtime.CompilerServices;

class ProcessedByFody
{
    internal const string FodyVersion = "3.1.3.0";
    internal const string PropertyChanged = "2.6.0.0";
}
