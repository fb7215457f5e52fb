using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.AppLoader.Command.Errors;
using zalrator.AppLoader.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// CommandService: one add-in assembly; loads a copy of the file, finds its IExternalCommand and IExternalApplication types,
    /// executes the commands, starts and shuts down the applications and loads the file again when it changes.
    /// </summary>
    public class CommandService
    {
        private IAssemblyLoader assemblyLoader;
        private Assembly assembly;
        private DateTime lastWriteTime;
        private List<Type> commandTypes = new List<Type>();
        private readonly List<IExternalApplication> applications = new List<IExternalApplication>();

        /// <summary>
        /// The UIControlledApplication given to the applications of the loaded assemblies (the AppLoader's own, set in its OnStartup)
        /// </summary>
        public static UIControlledApplication UIControlledApplication { get; set; }

        public CommandService(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; }
        public string Path { get; }
        public Assembly Assembly => assembly;

        /// <summary>
        /// Load again on each update when the file changes
        /// </summary>
        public bool AutoEnable { get; set; }

        /// <summary>
        /// The applications of the assembly are started
        /// </summary>
        public bool IsEnabled { get; private set; }

        public bool IsLoaded => assembly != null || commandTypes.Any();

        public bool HasChanged => File.Exists(Path) && File.GetLastWriteTimeUtc(Path) != lastWriteTime;

        public void Enable()
        {
            if (IsEnabled) return;
            if (!IsLoaded) Load();
            StartApplications();
            IsEnabled = true;
        }

        public void Disable()
        {
            if (!IsEnabled) return;
            ShutdownApplications();
            IsEnabled = false;
        }

        /// <summary>
        /// Load the file again if it changed (the applications are started again)
        /// </summary>
        public bool Update()
        {
            if (!HasChanged) return false;
            var enabled = IsEnabled;
            Disable();
            Load();
            if (enabled || AutoEnable) Enable();
            return true;
        }

        public void Shutdown()
        {
            Disable();
            if (assemblyLoader != null)
                AssemblyLoaderFactory.Unload(assemblyLoader);
            assemblyLoader = null;
        }

        /// <summary>
        /// The full names of the commands
        /// </summary>
        public IEnumerable<string> GetCommands()
        {
            if (!IsLoaded) Load();
            return commandTypes.Select(e => e.FullName).ToList();
        }

        public ApplicationModel GetApplicationModel()
        {
            var model = new ApplicationModel
            {
                Name = Name,
                Path = Path,
                IsEnabled = IsEnabled,
            };
            foreach (var command in GetCommands().OrderBy(e => e))
                model.Items.Add(new CommandModel { Name = command, Path = Path });
            return model;
        }

        /// <summary>
        /// Execute the command (full name) of the assembly
        /// </summary>
        public Result Execute(string commandName, ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!IsLoaded) Load();
            var type = commandTypes.FirstOrDefault(e => e.FullName == commandName);
            if (type is null)
            {
                message = $"Command {commandName} not found in {Name}";
                Error.WriteLine(message, Error.ErrorLevel.ShowError);
                return Result.Failed;
            }
            try
            {
                var command = (IExternalCommand)Activator.CreateInstance(type, true);
                return command.Execute(commandData, ref message, elements);
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                message = ex.Message;
                Error.WriteLine(commandName, ex, Error.ErrorLevel.ShowError);
                return Result.Failed;
            }
        }

        private void Load()
        {
            assembly = null;
            commandTypes = new List<Type>();
            if (!File.Exists(Path))
            {
                Error.WriteLine($"File not found: {Path}", Error.ErrorLevel.ShowError);
                return;
            }
            lastWriteTime = File.GetLastWriteTimeUtc(Path);
            try
            {
                assemblyLoader = assemblyLoader ?? AssemblyLoaderFactory.Create(Path);
                assembly = assemblyLoader.LoadFile(CopyToTempFolder(Path));
            }
            catch (Exception ex)
            {
                Error.WriteLine($"Load {Path}", ex, Error.ErrorLevel.ShowError);
                return;
            }
            commandTypes = GetTypes(assembly, typeof(IExternalCommand)) ?? new List<Type> { typeof(CommandTypeError) };
        }

        private List<Type> GetTypes(Assembly assembly, Type type)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch
            {
                try
                {
                    types = assembly.GetExportedTypes();
                }
                catch
                {
                    return null;
                }
            }
            return types.Where(e => e.IsClass && !e.IsAbstract && type.IsAssignableFrom(e)).ToList();
        }

        private void StartApplications()
        {
            if (assembly is null) return;
            foreach (var type in GetTypes(assembly, typeof(IExternalApplication)) ?? new List<Type>())
            {
                try
                {
                    var application = (IExternalApplication)Activator.CreateInstance(type, true);
                    application.OnStartup(UIControlledApplication);
                    applications.Add(application);
                }
                catch (Exception ex)
                {
                    if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    Error.WriteLine($"OnStartup {type.FullName}", ex, Error.ErrorLevel.ShowError);
                }
            }
        }

        private void ShutdownApplications()
        {
            foreach (var application in applications)
            {
                try
                {
                    application.OnShutdown(UIControlledApplication);
                }
                catch (Exception ex)
                {
                    Error.WriteLine($"OnShutdown {application.GetType().FullName}", ex, Error.ErrorLevel.ShowError);
                }
            }
            applications.Clear();
        }

        /// <summary>
        /// Each load uses a copy in a new folder, so the file stays free to be built again and the copy is a new assembly
        /// </summary>
        private string CopyToTempFolder(string path)
        {
            var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zalrator.AppLoader", Name, DateTime.Now.Ticks.ToString());
            Directory.CreateDirectory(folder);
            var file = System.IO.Path.Combine(folder, System.IO.Path.GetFileName(path));
            File.Copy(path, file, true);
            var pdb = System.IO.Path.ChangeExtension(path, ".pdb");
            if (File.Exists(pdb))
                File.Copy(pdb, System.IO.Path.ChangeExtension(file, ".pdb"), true);
            return file;
        }

        public override string ToString() => $"{Name} {Path}";
    }
}
