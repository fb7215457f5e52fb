using System;
namespace zalrator.ConduitMaterial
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
        /// App
        /// </summary>
        public static string App => global::zalrator.Revit.Api.AssemblyExtension.GetApp(typeof(Api).Assembly);

        /// <summary>
        /// Version
        /// </summary>
        public static string Version => global::zalrator.Revit.Api.AssemblyExtension.GetSemanticVersion(typeof(Api).Assembly);

        /// <summary>
        /// ShowAbout
        /// </summary>
        public static void ShowAbout() => Api.Controller.Show(App + Environment.NewLine + Version);
    }
}
