// Part of the stand-in for Autodesk Revit: the basic information of a Revit file (the stand-in reads no Revit file
// format: a file that exists is of the stand-in's own version).
using System.IO;

namespace Autodesk.Revit.DB
{
    public partial class BasicFileInfo
    {
        BasicFileInfo() { }

        public string Format { get; private set; }

        public static BasicFileInfo Extract(string file)
        {
            if (!File.Exists(file)) throw new Exceptions.ArgumentException($"The file {file} does not exist.");
            return new BasicFileInfo { Format = (typeof(BasicFileInfo).Assembly.GetName().Version.Major + 2000).ToString() };
        }
    }
}
