using System;
using System.Runtime;

namespace zalrator.Revit.Api.Models
{
    /// <summary>
    /// ICommandExecuter interface
    /// </summary>
    public interface ICommandExecuter
    {
        /// <summary>
        /// Execute Command
        /// </summary>
        public bool ExecuteCommand(string command, object[] parameters, out Exception exception);
    }
}
