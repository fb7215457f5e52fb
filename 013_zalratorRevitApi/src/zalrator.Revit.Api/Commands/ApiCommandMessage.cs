using Contracts;
using Strings;
using System;
using System.Linq;
using zalrator.Revit.Api.Models;

namespace zalrator.Revit.Api.Commands
{
    /// <summary>
    /// ApiCommandMessage: shows a message as an InfoCenter balloon, or in a dialog when it has the tag &lt;m&gt;
    /// </summary>
    public class ApiCommandMessage : ICommandExecuter
    {
        private readonly IApp app;

        /// <summary>
        /// ApiCommandMessage
        /// </summary>
        public ApiCommandMessage(IApp app)
        {
            this.app = app;
        }

        /// <inheritdoc/>
        public bool ExecuteCommand(string command, object[] parameters, out Exception exception)
        {
            exception = null;
            if (command != "Message")
                return false;

            try
            {
                Show(parameters.Length > 0 ? parameters[0]?.ToString() : null, parameters.Length > 1 ? parameters[1]?.ToString() : null);
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        /// <summary>
        /// Show the message; ".." shows nothing
        /// </summary>
        public void Show(string message, string url)
        {
            if (message == null)
                return;

            var text = TagExtractor.ExtractTags(message.Trim(), out var tags);

            if (tags.Contains(LazyStringTable.GetString69()))
            {
                var id = app.App().Split('.');
                DialogDispatcher.ShowModalDialog(id[id.Length - 1], text, url);
                return;
            }

            if (text == string.Empty || text == LazyStringTable.GetString71())
                return;

            InfoCenterBalloon.ShowInfoCenterBalloon(app.App(), text, url);
        }
    }
}
