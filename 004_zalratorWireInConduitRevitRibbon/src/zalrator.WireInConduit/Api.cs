using System;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// Api: the licence, the about message and the bundle's files of the add-in, through zalrator.Revit.Api
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// Controller
        /// </summary>
        public static zalrator.Revit.Api.IApiController Controller { get; } = new zalrator.Revit.Api.ApiController();

        /// <summary>
        /// FileService
        /// </summary>
        public static zalrator.Revit.Api.Services.IFileService FileService => Controller.GetFileService();

        private static bool IsInDevelop()
        {
            try
            {
                if (IsPreviewReleaseNotLoggedIn && IsAppPreReleaseVersion) return true;
            }
            catch { }
            return false;
        }

        private static bool IsPreviewReleaseNotLoggedIn => zalrator.Revit.Api.Revit.RevitApplicationPreview.IsPreviewReleaseNotLoggedIn();
        private static bool IsAppPreReleaseVersion => zalrator.Revit.Api.AssemblyExtension.GetSemanticVersion(typeof(Api).Assembly) != zalrator.Revit.Api.AssemblyExtension.GetVersion(typeof(Api).Assembly);

        /// <summary>
        /// Check the licence (true when valid)
        /// </summary>
        public static bool Check() => CheckIsValid;

        /// <summary>
        /// CheckIsNotFull
        /// </summary>
        public static bool CheckIsNotFull => !CheckIsValid;

        /// <summary>
        /// CheckIsValid
        /// </summary>
        public static bool CheckIsValid => IsInDevelop() || Controller.Check();

        /// <summary>
        /// App
        /// </summary>
        public static string App => zalrator.Revit.Api.AssemblyExtension.GetApp(typeof(Api).Assembly);

        /// <summary>
        /// Version
        /// </summary>
        public static string Version => zalrator.Revit.Api.AssemblyExtension.GetSemanticVersion(typeof(Api).Assembly);

        /// <summary>
        /// ShowAbout
        /// </summary>
        public static void ShowAbout() => Controller.Show(App + Environment.NewLine + Version);
    }
}
