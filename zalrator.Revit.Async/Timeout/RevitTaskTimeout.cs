using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using System;
using System.Threading.Tasks;
using zalrator.Revit.Async.Timeout.Events;
using DocumentChangedEventArgs = Autodesk.Revit.DB.Events.DocumentChangedEventArgs;

namespace zalrator.Revit.Async.Timeout
{
    /// <summary>
    /// Runs an action in Revit API context that changes the model later (e.g. posts a Revit command)
    /// and waits for the DocumentChanged that follows it.
    /// </summary>
    public static class RevitTaskTimeout
    {
        /// <summary>
        /// Run the action and return the first DocumentChanged after it; TimeoutException when none comes in time.
        /// </summary>
        public static async Task<DocumentChangedTimeoutEventArgs> RunAsync(Action<UIApplication> action, int millisecondsTimeout = 10000)
        {
            var completion = new TaskCompletionSource<DocumentChangedTimeoutEventArgs>();
            EventHandler<DocumentChangedEventArgs> documentChanged = (sender, e) => completion.TrySetResult(new DocumentChangedTimeoutEventArgs(e));
            Application application = null;
            try
            {
                await RevitTask.Run(uiapp =>
                {
                    application = uiapp.Application;
                    application.DocumentChanged += documentChanged;
                    action(uiapp);
                });

                if (await Task.WhenAny(completion.Task, Task.Delay(millisecondsTimeout)) != completion.Task)
                    throw new TimeoutException($"No DocumentChanged in {millisecondsTimeout} ms.");
                return completion.Task.Result;
            }
            finally
            {
                if (application != null)
                    await RevitTask.Run(() => application.DocumentChanged -= documentChanged);
            }
        }
    }
}
