using Autodesk.Revit.DB;
using System;

namespace zalrator.Revit.ExtensibleUpdate
{
    /// <summary>
    /// The name, information, priority and guid of the Revit IUpdater that wraps an IRevitUpdater.
    /// </summary>
    public class RevitUpdaterSettings
    {
        public string UpdaterName { get; set; }
        public string UpdaterInformation { get; set; }
        public ChangePriority ChangePriority { get; set; }
        public Guid UpdaterGuid { get; set; }
    }
}
