using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace zalrator.Revit.Async
{
    /// <summary>
    /// Runs delegates in Revit API context: each call queues the delegate and raises one ExternalEvent;
    /// the returned Task completes (with the result or the exception) when Revit has run the event.
    /// </summary>
    public static class RevitTask
    {
        private static ExternalEvent externalEvent;
        private static readonly Queue<Action<UIApplication>> queue = new Queue<Action<UIApplication>>();

        /// <summary>
        /// Create the ExternalEvent (call in Revit API context, e.g. OnStartup).
        /// </summary>
        public static void Initialize()
        {
            lock (queue)
            {
                if (externalEvent is null)
                    externalEvent = ExternalEvent.Create(new RevitTaskHandler());
            }
        }

        public static Task Run(Action action) => Run(uiapp => { action(); return true; });
        public static Task Run(Action<UIApplication> action) => Run(uiapp => { action(uiapp); return true; });
        public static Task<T> Run<T>(Func<T> func) => Run(uiapp => func());
        public static Task<T> Run<T>(Func<UIApplication, T> func)
        {
            var completion = new TaskCompletionSource<T>();
            Initialize();
            lock (queue)
            {
                queue.Enqueue(uiapp =>
                {
                    try { completion.TrySetResult(func(uiapp)); }
                    catch (Exception ex) { completion.TrySetException(ex); }
                });
            }
            externalEvent.Raise();
            return completion.Task;
        }

        public static Task RunAsync(Action<UIApplication> action) => Run(action);
        public static Task<T> RunAsync<T>(Func<UIApplication, T> func) => Run(func);

        private class RevitTaskHandler : IExternalEventHandler
        {
            public void Execute(UIApplication app)
            {
                while (true)
                {
                    Action<UIApplication> next;
                    lock (queue)
                    {
                        if (queue.Count == 0) return;
                        next = queue.Dequeue();
                    }
                    next(app);
                }
            }

            public string GetName() => nameof(RevitTask);
        }
    }
}
