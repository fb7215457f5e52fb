using System;
namespace zalrator.SuperDimension
{
    /// <summary>
    /// Api
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// Controller
        /// </summary>
        public static Revit.Api.IApiController Controller { get; } = new Revit.Api.ApiController();

        /// <summary>
        /// FileService
        /// </summary>
        public static Revit.Api.Services.IFileService FileService => Controller.GetFileService();
        private static bool IsInDevelop()
        {
            try
            {
                if (IsPreviewReleaseNotLoggedIn && IsAppPreReleaseVersion) return true;
            }
            catch { }
            return false;
        }
        private static bool IsPreviewReleaseNotLoggedIn => Revit.Api.Revit.RevitApplicationPreview.IsPreviewReleaseNotLoggedIn();
        private static bool IsAppPreReleaseVersion => Revit.Api.AssemblyExtension.GetSemanticVersion(typeof(Api).Assembly) != Revit.Api.AssemblyExtension.GetVersion(typeof(Api).Assembly);

        /// <summary>
        /// CheckIsNotFull
        /// </summary>
        public static bool CheckIsNotFull => CheckIsNotValid;

        /// <summary>
        /// CheckIsNotValid
        /// </summary>
        public static bool CheckIsNotValid => !CheckIsValid;

        /// <summary>
        /// CheckIsValid
        /// </summary>
        public static bool CheckIsValid => ApiCheck();
        private static bool ApiCheck()
        {
            if (IsInDevelop()) return true;
            return Controller.Check();
        }

        /// <summary>
        /// IsNotFull
        /// </summary>
        public static bool IsNotFull => !IsFull;

        /// <summary>
        /// IsFull
        /// </summary>
        public static bool IsFull => ApiFull();
        private static bool ApiFull()
        {
            if (IsInDevelop()) return true;
            return Controller.IsFull();
        }

        /// <summary>
        /// App
        /// </summary>
        public static string App => Revit.Api.AssemblyExtension.GetApp(typeof(Api).Assembly);

        /// <summary>
        /// Version
        /// </summary>
        public static string Version => Revit.Api.AssemblyExtension.GetSemanticVersion(typeof(Api).Assembly);

        /// <summary>
        /// App and Version
        /// </summary>
        public static string AppVersion => App + " " + Version;

        /// <summary>
        /// ShowAbout
        /// </summary>
        public static void ShowAbout() => Api.Controller.Show(App + Environment.NewLine + Version);
    }
}
