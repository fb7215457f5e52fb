using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// CommandFactory: the CommandService of each loaded add-in assembly, by assembly name
    /// </summary>
    public class CommandFactory
    {
        private readonly List<CommandService> commandServices = new List<CommandService>();

        /// <summary>
        /// A CommandService loaded its assembly again (its commands changed)
        /// </summary>
        public event Action<CommandService> OnAddCommand;

        public CommandFactory()
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        public IEnumerable<CommandService> CommandServices => commandServices.ToList();

        public CommandService GetCommandService(string name)
        {
            return commandServices.FirstOrDefault(e => e.Name == name);
        }

        /// <summary>
        /// The CommandService of the assembly; a new one when the name is new or comes from another path
        /// </summary>
        public CommandService GetCommandService(string name, string path)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var commandService = GetCommandService(name);
            if (commandService != null && !string.Equals(Path.GetFullPath(commandService.Path), Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase))
            {
                RemoveCommandService(name);
                commandService = null;
            }
            if (commandService is null)
            {
                commandService = new CommandService(name, path);
                commandServices.Add(commandService);
            }
            return commandService;
        }

        public void RemoveCommandService(string name)
        {
            var commandService = GetCommandService(name);
            if (commandService is null) return;
            commandService.Shutdown();
            commandServices.Remove(commandService);
        }

        public CommandService EnableDisableCommandService(string name, bool enable)
        {
            var commandService = GetCommandService(name);
            if (commandService is null) return null;
            commandService.AutoEnable = enable;
            if (enable)
                commandService.Enable();
            else
                commandService.Disable();
            return commandService;
        }

        /// <summary>
        /// Load again the assemblies that changed (of the services that auto enable)
        /// </summary>
        public void RunUpdateCommandServices()
        {
            foreach (var commandService in CommandServices.Where(e => e.AutoEnable))
            {
                try
                {
                    if (commandService.Update())
                    {
                        Message.WriteLine($"Update: {commandService.Name}", Message.MessageLevel.ShowMessage);
                        OnAddCommand?.Invoke(commandService);
                    }
                }
                catch (Exception ex)
                {
                    Error.WriteLine($"Update {commandService.Name}", ex, Error.ErrorLevel.ShowError);
                }
            }
        }

        public void ShutdownCommandServices()
        {
            foreach (var commandService in CommandServices)
                commandService.Shutdown();
        }

        /// <summary>
        /// The references of a loaded copy are found beside the original file
        /// </summary>
        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var commandService = CommandServices.FirstOrDefault(e => e.Assembly != null && e.Assembly == args.RequestingAssembly);
            if (commandService is null) return null;
            var name = new AssemblyName(args.Name).Name;
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(e => e.GetName().Name == name);
            if (loaded != null) return loaded;
            var file = Path.Combine(Path.GetDirectoryName(commandService.Path), name + ".dll");
            return File.Exists(file) ? AssemblyLoadFileUtils.LoadFile(file) : null;
        }
    }
}
