/*
 * Keeps a static list of assembly loaders, one per assembly full name. Create returns the listed
 * loader for a file's name or makes a new one, choosing its type by ForceToUseContext, so the
 * switch affects only loaders created after it is changed. The Unload overloads call Unload on a
 * loader and take it off the list; UnloadAll does this for each listed loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace zalrator.AppLoader.Services
{
    public static class AssemblyLoaderFactory
    {
        public static bool ForceToUseContext
        {
            get; set;
        } = false;

        public static void ForceToUseContextSwap()
        {
            ForceToUseContext = !ForceToUseContext;
            Console.WriteLine($"ForceToUseContext: {ForceToUseContext}");
        }

        private static List<IAssemblyLoader> _assemblyLoaders = new List<IAssemblyLoader>();
        public static void Show()
        {
            foreach (var loader in _assemblyLoaders)
                Console.WriteLine($"{loader.GetHashCode()}\t{loader}");
        }

        public static void DebugShow()
        {
            AssemblyLoadContext.DebugShow = !AssemblyLoadContext.DebugShow;
            Console.WriteLine($"AssemblyLoadContext DebugShow: {AssemblyLoadContext.DebugShow}");
        }

        private static IAssemblyLoader New(string assemblyPath)
        {
            if (ForceToUseContext)
                return new AssemblyLoaderContext(assemblyPath);

            return new AssemblyLoader(assemblyPath);
        }

        public static IAssemblyLoader Create(string assemblyPath)
        {
            // GetAssemblyName reads the file's identity without loading it and throws if the file
            // is missing or is not an assembly.
            var loader = Get(AssemblyName.GetAssemblyName(assemblyPath));
            if (loader is null)
            {
                loader = New(assemblyPath);
                _assemblyLoaders.Add(loader);
            }

            return loader;
        }

        public static IAssemblyLoader Get(AssemblyName assemblyName)
        {
            // Names are compared as full display strings, so the same name with a different
            // version gets its own loader.
            return _assemblyLoaders.FirstOrDefault(e => e.AssemblyName.ToString() == assemblyName.ToString());
        }

        public static void Unload(AssemblyName assemblyName)
        {
            var loader = Get(assemblyName);
            if (loader is null) return;
            loader.Unload();
            _assemblyLoaders.Remove(loader);
        }

        public static void Unload(IAssemblyLoader assemblyLoader)
        {
            if(assemblyLoader != null)
            {
                assemblyLoader.Unload();
                _assemblyLoaders.Remove(assemblyLoader);
            }
        }

        /// <summary>
        /// Looks up or creates the loader for the path, then unloads it and drops it from the list.
        /// </summary>
        public static void Unload(string assemblyPath)
        {
            var domain = Create(assemblyPath);
            domain.Unload();
            _assemblyLoaders.Remove(domain);
        }

        public static void UnloadAll()
        {
            foreach (var domain in _assemblyLoaders)
            {
                domain.Unload();
            }
            // The list is cleared after the loop because removing items while enumerating it would
            // throw.
            _assemblyLoaders.Clear();
        }
    }

    /// <summary>
    /// Stores only the assembly name; LoadFile goes through AssemblyLoadFileUtils, Load uses
    /// Assembly.Load, and GetAssemblies lists every assembly in the current AppDomain, not only
    /// this loader's.
    /// </summary>
    class AssemblyLoader : IAssemblyLoader
    {
        AssemblyName _assemblyName;
        public AssemblyName AssemblyName => _assemblyName;
        public AssemblyLoader(string assemblyPath)
        {
            _assemblyName = AssemblyName.GetAssemblyName(assemblyPath);
        }

        public Assembly LoadFile(string assemblyPath)
        {
            return AssemblyLoadFileUtils.LoadFile(assemblyPath);
        }

        public Assembly Load(AssemblyName assemblyName)
        {
            return Assembly.Load(assemblyName);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public void Unload()
        {
        }
    }
}
