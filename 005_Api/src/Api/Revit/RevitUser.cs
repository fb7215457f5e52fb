/*
 * Collects the Revit user, session and add-in details that ApiController sends as request headers
 * and uses for titles. Most members return an empty string, false or English when no UIApplication
 * was given. The app name and version come from the given assembly or, with the one-argument
 * constructor, from the calling assembly found on the stack. Student detection reads the current
 * process's main window title.
 */
using zalrator.Revit.Api.Utils;
using System;
using System.Diagnostics;
using System.Reflection;

namespace zalrator.Revit.Api
{
    /// <summary>
    /// Revit User
    /// </summary>
    class RevitUser : IRevitUser
    {
        private readonly Autodesk.Revit.UI.UIApplication uiapp;
        private readonly Assembly assembly;

        public RevitUser(Autodesk.Revit.UI.UIApplication uiapp)
        {
            this.uiapp = uiapp;
            // Finds the add-in assembly from the stack, since App and AppVersion depend on it.
            this.assembly = Utils.StackTraceUtils.GetCallingAssembly();
        }

        public RevitUser(Autodesk.Revit.UI.UIApplication uiapp, Assembly assembly)
        {
            this.uiapp = uiapp;
            this.assembly = assembly;
        }

        /// <summary>
        /// Revit User Username
        /// </summary>
        /// <returns>Revit User Username</returns>
        public string Username()
        {
            if (uiapp == null)
                return "";
            return uiapp.Application.Username;
        }

        /// <summary>
        /// Revit User Id
        /// </summary>
        /// <returns>Revit User Id</returns>
        public string UserId()
        {
            if (uiapp == null)
                return "";
            return uiapp.Application.LoginUserId;
        }

        /// <summary>
        /// Is Logged In Revit
        /// </summary>
        /// <returns>Is Logged In Revit</returns>
        public bool IsLoggedIn()
        {
            if (uiapp == null)
                return false;
            // A static Revit property; uiapp is only checked for null here.
            return Autodesk.Revit.ApplicationServices.Application.IsLoggedIn;
        }

        /// <summary>
        /// User Revit Version
        /// </summary>
        /// <returns>User Revit Version</returns>
        public string Version()
        {
            if (uiapp == null)
                return "";
            return uiapp.Application.VersionNumber;
        }

        /// <summary>
        /// User Revit Language
        /// </summary>
        /// <returns>User Revit Language</returns>
        public string Language()
        {
            if (uiapp == null)
                return "";
            return uiapp.Application.Language.ToString();
        }

        /// <summary>
        /// User Revit Student
        /// </summary>
        public string Student()
        {
            try
            {
                // Takes the title text before the first "[" and splits it on "-". For "A - B [C]"
                // this gives "A - B", then "A " and " B", and returns "B". Any other part count,
                // or an empty title that throws on [0], returns "".
                var title = Process.GetCurrentProcess().MainWindowTitle.Split(new string[] { "[" }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
                var titles = title.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                if (titles.Length == 2)
                {
                    return titles[1].Trim();
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// User Revit Student
        /// </summary>
        public bool IsStudent()
        {
            try
            {
                var title = Process.GetCurrentProcess().MainWindowTitle.Split(new string[] { "[" }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
                var titles = title.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                // Same parse as Student; true whenever the title splits into exactly two parts.
                if (titles.Length == 2)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Get the app name
        /// </summary>
        /// <returns>App name</returns>
        public string App()
        {
            return assembly.GetApp();
        }

        /// <summary>
        /// Get the app version
        /// </summary>
        /// <returns>ID App</returns>
        public string AppVersion()
        {
            return assembly.GetSemanticVersion();
        }

        public string Machine()
        {
            return Environment.MachineName.ToString();
        }

        public Autodesk.Revit.ApplicationServices.LanguageType LanguageEnglish()
        {
            return Autodesk.Revit.ApplicationServices.LanguageType.English_USA;
        }

        public Autodesk.Revit.ApplicationServices.LanguageType LanguageBrazilian()
        {
            return Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese;
        }

        public Autodesk.Revit.ApplicationServices.LanguageType GetLanguageType()
        {
            // Without a UIApplication the language is treated as English.
            if (uiapp == null)
                return Autodesk.Revit.ApplicationServices.LanguageType.English_USA;
            return uiapp.Application.Language;
        }

        public bool IsLanguageBrazilian()
        {
            // True only when Revit runs in Brazilian Portuguese.
            return LanguageBrazilian() == GetLanguageType();
        }

        /// <summary>
        /// Formated String
        /// </summary>
        /// <returns>Username and App</returns>
        public override string ToString()
        {
            return $"{Username()} {App()}";
        }
    }
}
