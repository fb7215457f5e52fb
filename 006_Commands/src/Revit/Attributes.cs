/*
 * Declares ConsoleAttribute, an empty marker applied as [Console] to the application classes.
 */
using static System.AppDomain;

namespace RevitAddin.ConsoleExample.Revit
{
    class ConsoleAttribute : System.Attribute
    {
    }
}
