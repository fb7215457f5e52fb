using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// AssemblyLoaderContext: loads the assembly and its references from the bytes of the files of its folder,
    /// each load a new copy that keeps no file locked; the context knows the assemblies it loaded.
    /// </summary>
    public class AssemblyLoaderContext : IAssemblyLoader
    {
        private readonly string folder;
        private readonly List<Assembly> assemblies = new List<Assembly>();

        public AssemblyLoaderContext(string assemblyPath)
        {
            AssemblyName = AssemblyName.GetAssemblyName(assemblyPath);
            folder = Path.GetDirectoryName(Path.GetFullPath(assemblyPath));
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        public AssemblyName AssemblyName { get; }

        public Assembly LoadFile(string assemblyPath)
        {
            var pdb = Path.ChangeExtension(assemblyPath, ".pdb");
            var assembly = File.Exists(pdb)
                ? Assembly.Load(File.ReadAllBytes(assemblyPath), File.ReadAllBytes(pdb))
                : Assembly.Load(File.ReadAllBytes(assemblyPath));
            assemblies.Add(assembly);
            if (AssemblyLoadContext.DebugShow)
                Console.WriteLine($"AssemblyLoaderContext Load: {assembly.GetName()}");
            return assembly;
        }

        public Assembly Load(AssemblyName assemblyName)
        {
            var assembly = assemblies.LastOrDefault(e => e.GetName().Name == assemblyName.Name);
            if (assembly != null) return assembly;
            var file = Path.Combine(folder, assemblyName.Name + ".dll");
            if (File.Exists(file)) return LoadFile(file);
            return null;
        }

        public Assembly[] GetAssemblies()
        {
            return assemblies.ToArray();
        }

        public void Unload()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
            if (AssemblyLoadContext.DebugShow)
                foreach (var assembly in assemblies)
                    Console.WriteLine($"AssemblyLoaderContext Unload: {assembly.GetName()}");
            assemblies.Clear();
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.RequestingAssembly != null && !assemblies.Contains(args.RequestingAssembly)) return null;
            var name = new AssemblyName(args.Name);
            return assemblies.LastOrDefault(e => e.GetName().Name == name.Name)
                ?? AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(e => e.GetName().Name == name.Name)
                ?? Load(name);
        }

        public override string ToString() => $"{AssemblyName} (context: {assemblies.Count})";
    }
}
