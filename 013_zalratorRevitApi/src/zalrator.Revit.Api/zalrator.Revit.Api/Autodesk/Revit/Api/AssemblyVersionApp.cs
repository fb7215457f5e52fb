using System;
using System.Reflection;

namespace Contracts
{
    /// <summary>
    /// Provides user, application and machine information.
    /// </summary>
    internal class ApplicationInfo : ITextSource
    {
        /// <summary>
        /// The uI application
        /// </summary>
        private readonly Autodesk.Revit.UI.UIApplication uiApplication;
        /// <summary>
        /// The default assembly
        /// </summary>
        private readonly Assembly defaultAssembly;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationInfo"/> class.
        /// </summary>
        /// <param name="uiApplication">The uI application.</param>
        public ApplicationInfo(Autodesk.Revit.UI.UIApplication uiApplication)
        {
            this.uiApplication = uiApplication;
            // The stack walk skips frames in this assembly, so this stores the first outside
            // assembly that constructed the instance.
            defaultAssembly = zalrator.Revit.Api.Utils.StackTraceUtils.GetCallingAssembly();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationInfo"/> class.
        /// </summary>
        /// <param name="uiApplication">The uI application.</param>
        /// <param name="assembly">The default assembly for this instance.</param>
        public ApplicationInfo(Autodesk.Revit.UI.UIApplication uiApplication, Assembly assembly)
        {
            this.uiApplication = uiApplication;
            defaultAssembly = assembly;
        }

        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <returns>string</returns>
        public string GetUsername()
        {
            // Without a UI application the text getters return the fixed placeholder rather than
            // null.
            if (uiApplication == null)
                return "zalrator";

            return uiApplication.Application.Username;
        }

        /// <summary>
        /// Gets the username (ITextSource title).
        /// </summary>
        /// <returns>string</returns>
        public string GetTitle() => GetUsername();

        /// <summary>
        /// Ids the of login user.
        /// </summary>
        /// <returns>string</returns>
        public string GetSubtitle()
        {
            if (uiApplication == null)
                return "zalrator";

            return uiApplication.Application.LoginUserId;
        }


        /// <summary>
        /// Determines whether this instance is logged in.
        /// </summary>
        /// <returns>bool</returns>
        public bool IsVisible()
        {
            if (uiApplication == null)
                return false;

            // IsLoggedIn is static, so uiApplication serves only as a gate here.
            return Autodesk.Revit.ApplicationServices.Application.IsLoggedIn;
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <returns>string</returns>
        public string GetCaption()
        {
            if (uiApplication == null)
                return "zalrator";

            return uiApplication.Application.VersionNumber;
        }

        /// <summary>
        /// Gets the language.
        /// </summary>
        /// <returns>string</returns>
        public string GetDescription()
        {
            return System.Globalization.CultureInfo.CurrentUICulture.Name;
        }

        /// <summary>
        /// Gets the computers.
        /// </summary>
        /// <returns>string</returns>
        public string GetHint()
        {
            try
            {
                // Takes the part of the window title before the first " - " and splits it on "-".
                // Exactly two pieces yield the second one, e.g. "A-B - C" gives "B". An empty
                // title throws on the index, and the exception falls through to the placeholder.
                string title = System.Diagnostics.Process.GetCurrentProcess().MainWindowTitle;
                var title2 = title.Split(new[] { " - " }, StringSplitOptions.RemoveEmptyEntries);
                var title3 = title2[0].Trim().Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                if (title3.Length == 2)
                    return title3[1].Trim();
            }
            catch (Exception)
            {
            }
            return "zalrator";
        }


        /// <summary>
        /// Determines whether this instance is user.
        /// </summary>
        /// <returns>bool</returns>
        public bool IsEnabled()
        {
            try
            {
                // Same title parse as GetHint; true exactly when GetHint returns a parsed value,
                // so the two must change together.
                string title = System.Diagnostics.Process.GetCurrentProcess().MainWindowTitle;
                var title2 = title.Split(new[] { " - " }, StringSplitOptions.RemoveEmptyEntries);
                var title3 = title2[0].Trim().Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                if (title3.Length == 2)
                    return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Gets the application.
        /// </summary>
        /// <returns>string</returns>
        public string GetTooltip()
        {
            // Tooltip and path describe defaultAssembly, which is either the constructing caller's
            // assembly or the one passed in.
            return zalrator.Revit.Api.AssemblyExtension.GetApp(defaultAssembly);
        }

        /// <summary>
        /// Gets the semantic version.
        /// </summary>
        /// <returns>string</returns>
        public string GetPath()
        {
            return zalrator.Revit.Api.AssemblyExtension.GetSemanticVersion(defaultAssembly);
        }
        /// <summary>
        /// Gets the machine name.
        /// </summary>
        /// <returns>string</returns>
        public string GetAlias()
        {
            return System.Environment.MachineName.ToString();
        }
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // Joins username and tooltip with a slash, e.g. "user/app".
            return this.GetUsername() + "/" + this.GetTooltip();
        }
    }

    /// <summary>
    /// Class NoOpHelper.
    /// </summary>
    static class NoOpHelper
    {
        /// <summary>
        /// Does nothing.
        /// </summary>
        internal static void Execute()
        {
        }
    }
}
