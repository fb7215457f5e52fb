// Part of the stand-in for Autodesk Revit: the application's journal and release information.
// No user is signed in here (Application.IsLoggedIn, Username, LoginUserId), and this is no preview release.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        /// <summary>The stand-in's own: the comments written to the journal in this session.</summary>
        internal readonly List<string> Journal = new List<string>();

        public void WriteJournalComment(string comment, bool timeStamp)
        {
            Journal.Add(timeStamp ? $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {comment}" : comment);
        }

        static bool IsPreviewRelease() => false;
    }
}
