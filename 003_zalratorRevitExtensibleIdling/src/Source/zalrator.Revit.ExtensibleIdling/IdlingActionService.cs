/*
 * Runs queued actions one per Idling event, first in, first out. Each action given to Add is
 * wrapped so that, when dequeued, it creates an ExternalEventHandler for that action and calls
 * Raise, rather than running the action directly. The Idling subscription is made in the
 * constructor, not in Initialize. On disposal, wrappers still in the queue are invoked in order.
 */
using Autodesk.Revit.UI;
using zalrator.Revit.ExtensibleIdling.Handler;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.ExtensibleIdling
{
    public class IdlingActionService : IdlingServiceBase
    {
        public IdlingActionService(UIApplication uiapp) : base(uiapp)
        {
            actions = new List<Action<UIApplication>>();
            this.Idling += OnIdlingAction;
        }

        public IdlingActionService(UIControlledApplication application) : base(application)
        {
            actions = new List<Action<UIApplication>>();
            this.Idling += OnIdlingAction;
        }

        public void Add(Action<UIApplication> action)
        {
            actions.Add(uiapp =>
            {
                var handler = new ExternalEventHandler(action);
                handler.Raise();
            });
        }

        private List<Action<UIApplication>> actions;

        private void OnIdlingAction(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (this.actions.Count == 0) return;
            // Only the first queued entry is taken per idle pass; null entries are removed without
            // effect.
            var action = this.actions.First();
            this.actions.RemoveAt(0);
            if (action is null) return;
            action(this.GetUIApplication());
        }

        /// <summary>
        /// OnDispose
        /// </summary>
        protected override void SafeDispose()
        {
            base.SafeDispose();
            // Runs the wrappers left in the queue in order, each creating and raising its handler.
            if (this.actions.Any())
            {
                foreach (var item in this.actions)
                {
                    item?.Invoke(this.GetUIApplication());
                }
            }
        }
    }
}
