using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace zalrator.Revit.Api.Utils
{
    /// <summary>
    /// Class StackTraceUtils.
    /// </summary>
    internal static class StackTraceUtils
    {
        /// <summary>
        /// Gets the assembly repack.
        /// </summary>
        /// <returns>set.</returns>
        private static bool GetAssemblyRepack()
        {
            var execute = Assembly.GetExecutingAssembly();
            // Prefix used for the check, e.g. "zalrator.Revit.Api.Utils" becomes
            // "zalrator.Revit.Api".
            var repack = typeof(StackTraceUtils).Namespace.Replace(".Utils", string.Empty);
            if (execute.GetName().Name.StartsWith(repack))
                return false;

            // The assembly name does not start with this namespace prefix, so the code is treated
            // as merged into another assembly.
            return true;
        }

        /// <summary>
        /// Gets the is assembly repack.
        /// </summary>
        /// <value>The is assembly repack.</value>
        internal static bool IsAssemblyRepack { get; } = StackTraceUtils.GetAssemblyRepack();

        /// <summary>
        /// Gets the calling assembly.
        /// </summary>
        /// <returns>The calling assembly.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Assembly GetCallingAssembly()
        {
            // NoInlining keeps this method as its own frame, so Assembly.GetCallingAssembly
            // reports the assembly of the direct caller.
            var result = Assembly.GetCallingAssembly();
            var executing = Assembly.GetExecutingAssembly();

            // GetCallingAssembly is working outside this assembly
            if (result != executing)
                return result;

            // When repacked, the stack walk is skipped and the executing assembly is returned as
            // is.
            if (IsAssemblyRepack)
            {
                System.Diagnostics.Debug.WriteLine($"IsAssemblyRepack: {result}");
                return result;
            }

            // Skips this method's own frame and walks outward to the first frame whose declaring
            // type lives outside this assembly; when called from a constructor here, that is
            // whoever invoked the constructor.
            var frames = new StackTrace(1).GetFrames();
            if (frames == null)
                return null;

            foreach (StackFrame frame in frames)
            {
                var declaringType = frame.GetMethod().DeclaringType;
                // A frame without a declaring type ends the walk, and the result stays the
                // executing assembly.
                if (declaringType == null)
                    break;

                var assembly = declaringType.Assembly;
                if (assembly == executing)
                    continue;

                result = assembly;
                break;
            }

            return result;
        }

        /// <summary>
        /// Gets the calling assembly nested.
        /// </summary>
        /// <returns>The calling assembly nested.</returns>
        internal static Assembly GetCallingAssemblyNested() => GetCallingAssembly();

    }
}
