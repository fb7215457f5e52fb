/*
 * Runs callbacks on the dispatcher thread of Revit's ribbon control: Run blocks until the callback
 * finishes and returns its value, while RunAsync queues it and returns a Task.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using UIFramework;

namespace zalrator.ElectricalUtils.Automation
{
    public static class RevitDispatcher
    {
        public static Dispatcher Dispatcher => RevitRibbonControl.RibbonControl.Dispatcher;
        public static Task RunAsync(Action callback)
        {
            return Dispatcher.InvokeAsync(callback).Task;
        }
        public static Task RunAsync(Func<Task> callback)
        {
            // InvokeAsync of a Func<Task> yields Task<Task>; Unwrap completes only when the async
            // callback itself has finished.
            return Dispatcher.InvokeAsync(callback).Task.Unwrap();
        }
        public static void Run(Action callback)
        {
            Dispatcher.Invoke(callback);
        }
        public static T Run<T>(Func<T> callback)
        {
            return Dispatcher.Invoke(callback);
        }
    }
}
