/*
 * Runs an action inside Revit's API context: RequestAction stores the action and raises an
 * ExternalEvent, then Revit later calls Execute, which runs the action, journals any exception and
 * clears it.
 */
using Autodesk.Revit.UI;
using Strings;
using System;

namespace Contracts
{
    internal class ActionEventHandler : IExternalEventHandler
    {
        private ExternalEvent ExternalEvent;
        private Action<UIApplication> ExternalEventAction;

        public ActionEventHandler()
        {
            try
            {
                // If creation throws, the error is dropped and ExternalEvent stays null, so
                // RequestAction only stores the action without raising anything.
                ExternalEvent = ExternalEvent.Create(this);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Invoke
        /// </summary>
        /// <param name="action"></param>
        public void RequestAction(Action<UIApplication> action)
        {
            // Only one action is held, so a second call before Execute replaces the first.
            ExternalEventAction = action;
            ExternalEvent?.Raise();
        }

        /// <inheritdoc/>
        public void Execute(UIApplication uiapp)
        {
            try
            {
                ExternalEventAction?.Invoke(uiapp);
            }
            catch (Exception e)
            {
                uiapp.Application.WriteJournalComment(LazyStringTable.GetString43() + e.Message, true);
            }
            finally
            {
                // Clearing in finally means a later Execute with no new request does nothing, even
                // after a failure.
                ExternalEventAction = null;
            }
        }

        /// <inheritdoc/>
        public string GetName()
        {
            return LazyStringTable.GetString44();
        }
    }
}
