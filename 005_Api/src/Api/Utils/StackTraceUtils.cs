/*
 * Finds the assembly of the code that called into this library. If the direct caller lies in
 * another assembly it is returned at once. Otherwise the stack frames above this method are walked
 * to the first one whose declaring type belongs to another assembly. NoInlining keeps this
 * method's own frame, so Assembly.GetCallingAssembly sees the real caller.
 */
using System.Diagnostics;
using System.Reflection;

namespace zalrator.Revit.Api.Utils
{
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    static class StackTraceUtils
    {
        /// <summary>
        /// Gets the current assembly.
        /// </summary>
        /// <returns>The current assembly.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Assembly GetCallingAssembly()
        {
            Assembly assembly = Assembly.GetCallingAssembly();
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            if (assembly != executingAssembly) return assembly;

            StackFrame[] frames = new StackTrace(1).GetFrames();
            // With no frames available the result is null.
            if (frames is null) return null;

            foreach (StackFrame frame in frames)
            {
                Assembly nextAssembly = frame.GetMethod().DeclaringType?.Assembly;
                // A frame without a declaring type stops the walk, and this library's own assembly
                // is returned.
                if (nextAssembly is null) break;
                if (nextAssembly != executingAssembly)
                {
                    assembly = nextAssembly;
                    break;
                }
            }
            return assembly;
        }

        internal static Assembly GetCallingAssemblyNested()
        {
            return StackTraceUtils.GetCallingAssembly();
        }

    }
}
