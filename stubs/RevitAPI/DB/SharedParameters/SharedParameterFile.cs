// Part of the stand-in for Autodesk Revit: shared parameter files (Application.SharedParametersFilename), their groups and
// external definitions. The file is a tab-separated text of *META, GROUP and PARAM lines, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB
{
    public partial class ExternalDefinition
    {
        public string Description { get; internal set; } = "";
        public bool UserModifiable { get; internal set; } = true;
        public bool Visible { get; internal set; } = true;
        public DefinitionGroup OwnerGroup { get; internal set; }
    }

    public partial class ExternalDefinitionCreationOptions
    {
        readonly ForgeTypeId dataType;

        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType) { Name = name; this.dataType = dataType; }

        public string Name { get; set; }
        public Guid GUID { get; set; }
        public string Description { get; set; } = "";
        public bool UserModifiable { get; set; } = true;
        public bool Visible { get; set; } = true;
        public ForgeTypeId GetDataType() => dataType;
    }

    public partial class DefinitionFile
    {
        internal DefinitionFile(string filename) { Filename = filename; Groups = new DefinitionGroups(this); }

        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        internal static DefinitionFile Read(string filename)
        {
            var file = new DefinitionFile(filename);
            var groups = new Dictionary<string, DefinitionGroup>();
            foreach (var cells in File.ReadAllLines(filename).Select(l => l.Split('\t')))
            {
                if (cells[0] == "GROUP" && cells.Length >= 3) groups[cells[1]] = file.Groups.Add(cells[2]);
                if (cells[0] == "PARAM" && cells.Length >= 9 && groups.TryGetValue(cells[5], out var group))
                    group.Definitions.Add(new ExternalDefinition
                    {
                        GUID = Guid.Parse(cells[1]), Name = cells[2], DataType = new ForgeTypeId(cells[3]), Visible = cells[6] == "1",
                        Description = cells[7], UserModifiable = cells[8] == "1", OwnerGroup = group,
                    });
            }
            return file;
        }

        internal void Write()
        {
            var lines = new List<string> { "# This is a Revit shared parameter file.", "# Do not edit manually.", "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME" };
            var groups = Groups.ToList();
            lines.AddRange(groups.Select((g, i) => $"GROUP\t{i + 1}\t{g.Name}"));
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE");
            for (var i = 0; i < groups.Count; i++)
                foreach (ExternalDefinition d in groups[i].Definitions)
                    lines.Add($"PARAM\t{d.GUID}\t{d.Name}\t{d.GetDataType().TypeId}\t\t{i + 1}\t{(d.Visible ? 1 : 0)}\t{d.Description}\t{(d.UserModifiable ? 1 : 0)}\t0");
            File.WriteAllLines(Filename, lines);
        }
    }

    public partial class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        readonly DefinitionFile file;
        readonly List<DefinitionGroup> items = new List<DefinitionGroup>();

        internal DefinitionGroups(DefinitionFile file) { this.file = file; }

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public DefinitionGroup get_Item(string name) => items.FirstOrDefault(g => g.Name == name);

        public DefinitionGroup Create(string name)
        {
            if (get_Item(name) != null) throw new Exceptions.ArgumentException($"The group {name} already exists in the shared parameter file.");
            var group = Add(name);
            file.Write();
            return group;
        }

        internal DefinitionGroup Add(string name) { var group = new DefinitionGroup(file, name); items.Add(group); return group; }

        public IEnumerator<DefinitionGroup> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, string name) { Name = name; Definitions = new Definitions(file, this); }

        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public partial class Definitions : IEnumerable<Definition>
    {
        readonly DefinitionFile file;
        readonly DefinitionGroup group;
        readonly List<Definition> items = new List<Definition>();

        internal Definitions(DefinitionFile file, DefinitionGroup group) { this.file = file; this.group = group; }

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public Definition get_Item(string name) => items.FirstOrDefault(d => d.Name == name);
        public bool Contains(Definition definition) => items.Contains(definition);

        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (string.IsNullOrWhiteSpace(options.Name)) throw new Exceptions.ArgumentException("The definition needs a name.");
            var all = file.Groups.SelectMany(g => g.Definitions).Cast<ExternalDefinition>().ToList();
            if (all.Any(d => d.Name == options.Name)) throw new Exceptions.ArgumentException($"The definition {options.Name} already exists in the shared parameter file.");
            if (options.GUID != Guid.Empty && all.Any(d => d.GUID == options.GUID)) throw new Exceptions.ArgumentException($"The GUID {options.GUID} already exists in the shared parameter file.");
            var definition = new ExternalDefinition
            {
                Name = options.Name, GUID = options.GUID == Guid.Empty ? Guid.NewGuid() : options.GUID, DataType = options.GetDataType(),
                Description = options.Description ?? "", UserModifiable = options.UserModifiable, Visible = options.Visible, OwnerGroup = group,
            };
            Add(definition);
            file.Write();
            return definition;
        }

        internal void Add(Definition definition) => items.Add(definition);

        public IEnumerator<Definition> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public string SharedParametersFilename { get; set; } = "";

        /// <summary>Reads the shared parameter file; null when no file is set or it does not exist.</summary>
        public DefinitionFile OpenSharedParameterFile() =>
            string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename) ? null : DefinitionFile.Read(SharedParametersFilename);
    }
}
