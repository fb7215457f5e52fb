using System;
namespace jalviNo
{
    /// <summary>
    /// Api
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// Controller
        /// </summary>
        public static global::zalrator.Revit.Api.IApiController Controller { get; } = new global::zalrator.Revit.Api.ApiController();

        private static bool IsInDevelop()
        {
            try
            {
                if (IsPreviewReleaseNotLoggedIn && IsAppPreReleaseVersion) return true;
            }
            catch { }
            return false;
        }
        private static bool IsPreviewReleaseNotLoggedIn => global::zalrator.Revit.Api.Revit.RevitApplicationPreview.IsPreviewReleaseNotLoggedIn();
        private static bool IsAppPreReleaseVersion => global::zalrator.Revit.Api.AssemblyExtension.GetSemanticVersion(typeof(Api).Assembly) != global::zalrator.Revit.Api.AssemblyExtension.GetVersion(typeof(Api).Assembly);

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
        public static string App => global::zalrator.Revit.Api.AssemblyExtension.GetApp(typeof(Api).Assembly);

        /// <summary>
        /// Version
        /// </summary>
        public static string Version => global::zalrator.Revit.Api.AssemblyExtension.GetSemanticVersion(typeof(Api).Assembly);

        /// <summary>
        /// App and Version
        /// </summary>
        public static string AppVersion => App + " " + Version;

        /// <summary>
        /// Url: the help page of the app (the ribbon button's F1 help)
        /// </summary>
        public static string Url => "https://zalrator.example";

        /// <summary>
        /// ShowAbout
        /// </summary>
        public static void ShowAbout() => Api.Controller.Show(App + Environment.NewLine + Version);
    }
}
