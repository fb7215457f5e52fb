using System;
using System.Windows.Automation;

namespace zalrator.Automation
{
    /// <summary>
    /// Watches for windows that open under a parent window (UI Automation) and hands each one to an action, until disposed.
    /// </summary>
    public class WindowAutomationInterceptor : IDisposable
    {
        private AutomationElement parentElement;
        private AutomationEventHandler windowOpenedHandler;

        /// <summary>
        /// Starts watching the windows that open under the window <paramref name="parentHwnd"/>.
        /// </summary>
        protected void Initialize(IntPtr parentHwnd, Action<AutomationElement> onWindowOpened)
        {
            Dispose();
            parentElement = AutomationElement.FromHandle(parentHwnd);
            windowOpenedHandler = (sender, e) =>
            {
                if (sender is AutomationElement window)
                    onWindowOpened?.Invoke(window);
            };
            System.Windows.Automation.Automation.AddAutomationEventHandler(WindowPattern.WindowOpenedEvent, parentElement, TreeScope.Subtree, windowOpenedHandler);
        }

        /// <summary>
        /// Stops watching; it may be called more than once.
        /// </summary>
        public void Dispose()
        {
            if (windowOpenedHandler is null) return;
            System.Windows.Automation.Automation.RemoveAutomationEventHandler(WindowPattern.WindowOpenedEvent, parentElement, windowOpenedHandler);
            windowOpenedHandler = null;
            parentElement = null;
        }
    }
}
