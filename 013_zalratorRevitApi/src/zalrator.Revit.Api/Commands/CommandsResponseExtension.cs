using Strings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using zalrator.Revit.Api.Models;

namespace zalrator.Revit.Api.Commands
{
    /// <summary>
    /// CommandsResponseExtension
    /// </summary>
    public static class CommandsResponseExtension
    {
        /// <summary>
        /// Execute each command of the response with the executer, in the background
        /// </summary>
        public static Task ExecuteAsync(this IEnumerable<ApiResponseCommand> commands, ICommandExecuter commandExecuter)
        {
            if (commands == null || commandExecuter == null)
                return Task.FromResult(false);

            return Task.Run(() =>
            {
                foreach (var command in commands)
                {
                    Exception exception;
                    try
                    {
                        commandExecuter.ExecuteCommand(command.Command, command.Parameters ?? new object[0], out exception);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }

                    if (exception != null)
                        Debug.WriteLine(LazyStringTable.GetString50() + commandExecuter.GetType().Name + LazyStringTable.GetString51() +
                            LazyStringTable.GetString52() + command.Command + LazyStringTable.GetString53() + exception.Message);
                }
            });
        }
    }
}
