/*
 * Wraps a delegate as a Revit external event handler so that code can run later in Revit's API
 * context. Create builds an ExternalEvent around a new handler, and Raise2 creates a fresh event
 * on every call, raises it and returns Revit's request status.
 */
using Autodesk.Revit.UI;
using System;

namespace CableTrayConduit
{
    internal class RequestHandler : IExternalEventHandler
    {

        #region Properties

        private readonly Action<UIApplication> action;

        #endregion

        #region Constructor

        public RequestHandler(Action<UIApplication> action)
        {
            this.action = action;
        }

        #endregion

        #region Execute

        /// <summary>
        /// Exceptions from the action are written to the console and not rethrown; a null action
        /// does nothing.
        /// </summary>
        public void Execute(UIApplication uiapp)
        {
            try
            {
                action?.Invoke(uiapp);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("ExternalEvent Error => " + ex);
            }
        }
        #endregion

        #region GetName

        public string GetName()
        {
            // For this class the name is "RequestHandler".
            return GetType().Name;
        }

        #endregion

        #region Create

        public static ExternalEvent Create(Action<UIApplication> action)
        {
            return ExternalEvent.Create(new RequestHandler(action));
        }
        #endregion

        #region Raise
        public static ExternalEventRequest Raise2(Action<UIApplication> action)
        {
            ExternalEvent ExEvent = Create(action);
            return ExEvent.Raise();
        }
        #endregion

    }
}
