// Part of the stand-in for Autodesk Revit: the application, its documents and its controlled view for add-ins.
// No user is signed in here, and this is no preview release.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { Unknown = -1, English_USA = 0, Brazilian_Portuguese }

    public partial class Application
    {
        internal readonly List<Document> documents = new List<Document>();

        internal Application() { }

        public string VersionNumber => "2024";
        public string VersionName => "Autodesk Revit 2024";
        public string VersionBuild => "24.0.0.0";
        public LanguageType Language { get; internal set; } = LanguageType.English_USA;
        public string Username => "";
        public static bool IsLoggedIn => false;
        public string LoginUserId => "";
        public DocumentSet Documents => new DocumentSet(documents);
        /// <summary>Revit's: the shortest curve it draws, in feet (about 0.78 mm).</summary>
        public double ShortCurveTolerance => 0.00256026455729167;

        public Document OpenDocumentFile(string fileName)
        {
            var document = JsonModel.Read(this, fileName);
            documents.Add(document);
            OnDocumentOpened(document);
            return document;
        }

        internal void CloseDocument(Document document)
        {
            OnDocumentClosing(document);
            documents.Remove(document);
        }

        /// <summary>Hooks of the parts of the stand-in that raise the document events.</summary>
        partial void OnDocumentOpened(Document document);
        partial void OnDocumentClosing(Document document);
    }

    public partial class ControlledApplication
    {
        internal ControlledApplication(Application application) { Application = application; }
        internal Application Application { get; }

        public string VersionNumber => Application.VersionNumber;
        public string VersionName => Application.VersionName;
        public string VersionBuild => Application.VersionBuild;
        public LanguageType Language => Application.Language;
    }

    public partial class DocumentSet : IEnumerable<Document>
    {
        readonly List<Document> items;
        internal DocumentSet(IEnumerable<Document> items) { this.items = items.ToList(); }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IEnumerator<Document> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
