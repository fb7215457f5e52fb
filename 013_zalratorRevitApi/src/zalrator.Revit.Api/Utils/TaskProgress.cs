using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace zalrator.Revit.Api.Utils
{
    /// <summary>
    /// The background threads of each app, by name; an app that finishes lets its threads go.
    /// </summary>
    internal static class TaskProgress
    {
        private static readonly Dictionary<string, Dictionary<string, Thread>> threads = new Dictionary<string, Dictionary<string, Thread>>();

        /// <summary>
        /// Forget the threads of the app of the assembly, marking those still running as background threads.
        /// </summary>
        public static void ClearThreadNames(Assembly assembly)
        {
            lock (threads)
            {
                if (!threads.TryGetValue(assembly.GetApp(), out var named))
                    return;

                foreach (var thread in named.Values)
                {
                    if (thread.IsAlive)
                        thread.IsBackground = true;
                }
                threads.Remove(assembly.GetApp());
            }
        }
    }
}
