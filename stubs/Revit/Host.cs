// Part of the stand-in for Autodesk Revit: the host that does Revit's part for add-ins (manifests, start-up, model, commands, Idling).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    /// <summary>One AddIn entry of a .addin manifest.</summary>
    public class AddInEntry
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Assembly { get; set; }
        public string FullClassName { get; set; }
        public string ClientId { get; set; }
        public string AvailabilityClassName { get; set; }
        internal object Instance { get; set; }
    }

    public class Host
    {
        readonly List<string> folders = new List<string>();
        readonly TextWriter output;

        public Host(TextWriter output = null)
        {
            this.output = output ?? Console.Out;
            UIHost.Start();
            AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        }

        public List<AddInEntry> AddIns { get; } = new List<AddInEntry>();
        public Application Application => UIHost.Application;
        public UIApplication UIApplication => UIHost.UIApplication;
        public UIControlledApplication UIControlledApplication => UIHost.UIControlledApplication;
        public Document ActiveDocument => UIHost.ActiveDocument;

        /// <summary>Reads a manifest in Revit's format, or every *.addin of a folder.</summary>
        public void LoadManifest(string path)
        {
            if (Directory.Exists(path))
            {
                foreach (var file in Directory.GetFiles(path, "*.addin").OrderBy(f => f)) LoadManifest(file);
                return;
            }
            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!folders.Contains(folder)) folders.Add(folder);
            foreach (var addIn in XDocument.Load(path).Root.Elements("AddIn"))
            {
                var assembly = (string)addIn.Element("Assembly");
                AddIns.Add(new AddInEntry
                {
                    Type = (string)addIn.Attribute("Type"),
                    Name = (string)addIn.Element("Name") ?? (string)addIn.Element("Text"),
                    Assembly = Path.IsPathRooted(assembly) ? assembly : Path.Combine(folder, assembly),
                    FullClassName = (string)addIn.Element("FullClassName"),
                    ClientId = (string)addIn.Element("ClientId"),
                    AvailabilityClassName = (string)addIn.Element("AvailabilityClassName"),
                });
            }
        }

        /// <summary>Calls OnStartup of the DB applications, then of the applications; a failure is reported and the host goes on.</summary>
        public void Startup()
        {
            foreach (var addIn in AddIns.Where(a => a.Type == "DBApplication"))
                Start(addIn, i => ((IExternalDBApplication)i).OnStartup(UIHost.ControlledApplication).ToString());
            foreach (var addIn in AddIns.Where(a => a.Type == "Application"))
                Start(addIn, i => ((IExternalApplication)i).OnStartup(UIHost.UIControlledApplication).ToString());
            UIHost.ActiveAddInId = null;
            try { UIHost.Application.RaiseApplicationInitialized(); }
            catch (Exception e) { output.WriteLine($"ApplicationInitialized failed in an add-in: {Unwrap(e).GetType().Name}: {Unwrap(e).Message}"); }
        }

        void Start(AddInEntry addIn, Func<object, string> startup)
        {
            UIHost.ActiveAddInId = Guid.TryParse(addIn.ClientId, out var clientId) ? new AddInId(clientId) { Name = addIn.Name } : null;
            try
            {
                addIn.Instance = Activator.CreateInstance(FindType(addIn.Assembly, addIn.FullClassName), true);
                var result = startup(addIn.Instance);
                if (result != "Succeeded") output.WriteLine($"Add-in {addIn.FullClassName} did not start: {result}");
            }
            catch (Exception e)
            {
                addIn.Instance = null;
                output.WriteLine($"Add-in {addIn.FullClassName} failed to start: {Unwrap(e).GetType().Name}: {Unwrap(e).Message}");
            }
        }

        public Document OpenModel(string path)
        {
            var document = Application.OpenDocumentFile(path);
            UIHost.Activate(document);
            return document;
        }

        public void Activate(Document document) => UIHost.Activate(document);

        public void Select(IEnumerable<long> ids) => UIHost.Selections[ActiveDocument] = ids.Select(i => new ElementId(i)).ToList();

        public void Pick(IEnumerable<long> ids) { foreach (var id in ids) UIHost.Picks.Enqueue(new ElementId(id)); }

        /// <summary>Answers the next PickPoint with the point (x, y, z in feet).</summary>
        public void PickPoint(params double[] xyz) => UIHost.Points.Enqueue(new XYZ(xyz[0], xyz[1], xyz[2]));

        /// <summary>Runs the push button at "Tab/Panel/Button" that an add-in created.</summary>
        public Result Press(string path, out string message)
        {
            var button = Autodesk.Revit.UI.Ribbon.Find(path);
            if (button == null)
            {
                message = $"No button {path} on the ribbon.";
                output.WriteLine(message);
                return Result.Failed;
            }
            return Run(button.AssemblyName, button.ClassName, button.AvailabilityClassName, out message);
        }

        /// <summary>Runs an IExternalCommand of a loaded add-in by its full class name, as Revit runs a manifest command.</summary>
        public Result RunCommand(string fullClassName, out string message)
        {
            var entry = AddIns.FirstOrDefault(a => a.FullClassName == fullClassName);
            var assembly = entry?.Assembly ?? AddIns.Select(a => a.Assembly).Distinct()
                .FirstOrDefault(a => { try { return FindType(a, fullClassName) != null; } catch { return false; } });
            if (assembly == null)
            {
                message = $"No loaded add-in has the command {fullClassName}.";
                output.WriteLine(message);
                return Result.Failed;
            }
            return Run(assembly, fullClassName, entry?.AvailabilityClassName, out message);
        }

        Result Run(string assembly, string className, string availabilityClassName, out string message)
        {
            message = "";
            Result result;
            try
            {
                if (!string.IsNullOrEmpty(availabilityClassName))
                {
                    var availability = (IExternalCommandAvailability)Activator.CreateInstance(FindType(assembly, availabilityClassName), true);
                    var categories = new CategorySet();
                    var document = ActiveDocument;
                    if (document != null)
                        foreach (var id in new UIDocument(document).Selection.GetElementIds())
                            if (document.GetElement(id)?.Category is Category c) categories.Insert(c);
                    if (!availability.IsCommandAvailable(UIApplication, categories))
                    {
                        message = "The command is not available.";
                        output.WriteLine($"Command {className}: not available");
                        return Result.Cancelled;
                    }
                }
                var command = (IExternalCommand)Activator.CreateInstance(FindType(assembly, className), true);
                result = command.Execute(new ExternalCommandData(UIApplication), ref message, new ElementSet());
            }
            catch (Exception e)
            {
                e = Unwrap(e);
                message = e.Message;
                result = Result.Failed;
                output.WriteLine($"Command {className} threw {e.GetType().Name}");
            }
            output.WriteLine($"Command {className}: {result}{(string.IsNullOrEmpty(message) ? "" : ": " + message)}");
            Idle();
            return result;
        }

        /// <summary>Reports the commands posted so far (Revit would run them now), then raises Idling; the external events raised so far run there.</summary>
        public void Idle()
        {
            foreach (var posted in UIHost.Posted) output.WriteLine($"Posted command {posted}");
            UIHost.Posted.Clear();
            try { UIHost.RaiseIdling(); }
            catch (Exception e) { output.WriteLine($"An add-in failed at Idling: {Unwrap(e).GetType().Name}: {Unwrap(e).Message}"); }
        }

        public void Save(string path) => ActiveDocument.SaveAs(path);

        /// <summary>Calls OnShutdown of the applications, then of the DB applications.</summary>
        public void Shutdown()
        {
            foreach (var addIn in AddIns.Where(a => a.Type == "Application" && a.Instance != null))
                Try(addIn, () => ((IExternalApplication)addIn.Instance).OnShutdown(UIHost.UIControlledApplication));
            foreach (var addIn in AddIns.Where(a => a.Type == "DBApplication" && a.Instance != null))
                Try(addIn, () => ((IExternalDBApplication)addIn.Instance).OnShutdown(UIHost.ControlledApplication));
            UIHost.ActiveAddInId = null;
            AppDomain.CurrentDomain.AssemblyResolve -= Resolve;
        }

        void Try(AddInEntry addIn, Action action)
        {
            UIHost.ActiveAddInId = Guid.TryParse(addIn.ClientId, out var clientId) ? new AddInId(clientId) { Name = addIn.Name } : null;
            try { action(); }
            catch (Exception e) { output.WriteLine($"Add-in {addIn.FullClassName} failed to shut down: {Unwrap(e).Message}"); }
        }

        static Type FindType(string assemblyPath, string fullClassName)
        {
            var assembly = Assembly.LoadFrom(assemblyPath);
            return assembly.GetType(fullClassName, true);
        }

        Assembly Resolve(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name).Name;
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null) return loaded;
            foreach (var folder in folders)
            {
                var file = Path.Combine(folder, name + ".dll");
                if (File.Exists(file)) return Assembly.LoadFrom(file);
            }
            return null;
        }

        static Exception Unwrap(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            return e;
        }
    }
}
