// Part of the stand-in for Autodesk Revit: Revit.exe, the host's command line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RevitHost
{
    public static class Program
    {
        const string Usage = "Revit.exe [--addin FILE|FOLDER]... [--model FILE.json] [--select ID,...] [--pick ID,...] [--point X,Y,Z] [--press \"Tab/Panel/Button\"] [--command Full.Class.Name]... [--save FILE.json]";

        public static int Main(string[] args)
        {
            var steps = new List<KeyValuePair<string, string>>();
            for (var i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--") || i + 1 >= args.Length)
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
                steps.Add(new KeyValuePair<string, string>(args[i], args[++i]));
            }

            var host = new Host();
            foreach (var step in steps.Where(s => s.Key == "--addin")) host.LoadManifest(step.Value);
            host.Startup();
            foreach (var step in steps.Where(s => s.Key == "--model")) host.OpenModel(step.Value);
            foreach (var step in steps)
            {
                string message;
                switch (step.Key)
                {
                    case "--addin": case "--model": case "--save": break;
                    case "--select": host.Select(Ids(step.Value)); break;
                    case "--pick": host.Pick(Ids(step.Value)); break;
                    case "--point": host.PickPoint(step.Value.Split(',').Select(s => double.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture)).ToArray()); break;
                    case "--press": host.Press(step.Value, out message); break;
                    case "--command": host.RunCommand(step.Value, out message); break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }
            foreach (var step in steps.Where(s => s.Key == "--save")) host.Save(step.Value);
            host.Shutdown();
            return 0;
        }

        static IEnumerable<long> Ids(string list) => list.Split(',').Select(s => long.Parse(s.Trim()));
    }
}
