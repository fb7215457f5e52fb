using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;

namespace zalrator.Revit.ExtensibleIdling
{
    /// <summary>
    /// IdlingServiceBase: passes on the Idling of the UIApplication or UIControlledApplication it is given.
    /// <para>The service initializes itself when it is created.</para>
    /// </summary>
    public class IdlingServiceBase : IDisposable
    {
        private readonly UIApplication uiapp;
        private readonly UIControlledApplication application;
        private bool disposed;

        /// <summary>
        /// Idling EventHandler
        /// </summary>
        public event EventHandler<IdlingEventArgs> Idling;

        public IdlingServiceBase(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            uiapp.Idling += OnIdling;
            Initialize();
        }

        public IdlingServiceBase(UIControlledApplication application)
        {
            this.application = application;
            application.Idling += OnIdling;
            Initialize();
        }

        public UIApplication GetUIApplication() => uiapp;

        public UIControlledApplication GetUIControlledApplication() => application;

        /// <summary>
        /// OnInitialize
        /// </summary>
        public virtual void Initialize()
        {
        }

        private void OnIdling(object sender, IdlingEventArgs e)
        {
            Idling?.Invoke(sender, e);
        }

        /// <summary>
        /// OnDispose
        /// </summary>
        protected virtual void SafeDispose()
        {
            if (uiapp != null) uiapp.Idling -= OnIdling;
            if (application != null) application.Idling -= OnIdling;
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            SafeDispose();
        }
    }
}
