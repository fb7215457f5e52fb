/*
 * Tracks the current Revit selection by polling it whenever Revit goes idle and whenever the
 * ribbon's ComponentManager reports an ActiveDocument change, keeping a copy of the latest element
 * ids in LastSelectedIds. The Idling handler is the only place the UIApplication is captured, so a
 * document switch seen before the first idle reads through a null application and counts as an
 * empty selection. Each poll replaces the stored lists only when the selection differs in count or
 * in the order of its ids. Dispose detaches both handlers; until then the watcher stays
 * subscribed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CableTrayConduit
{
    internal class SelectionWatcher : IDisposable
    {
        private readonly UIControlledApplication uicontrolledapplication;
        /// <summary>
        /// Null until the first non-empty selection is seen; afterwards a fresh list on each
        /// change, becoming an empty list when the selection is cleared.
        /// </summary>
        public IList<ElementId> LastSelectedIds { get; private set; }
        /// <summary>
        /// A second copy of the same ids, indexed position by position in IsChanged.
        /// </summary>
        private IList<ElementId> ElementLastSelected;
        private UIApplication uiapplication;

        public SelectionWatcher(UIControlledApplication uicontrolledapplication)
        {
            this.uicontrolledapplication = uicontrolledapplication;
            uicontrolledapplication.Idling += UiControlledApplication_Idling;
            ComponentManager.PropertyChanged += ComponentManager_PropertyChanged;
        }

        private void ComponentManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Exceptions from this poll are swallowed, so a failure is never passed back to
                // the ribbon's property-change notification.
                if (e.PropertyName == "ActiveDocument")
                {
                    UpdateEvent();
                }
            }
            catch { }
        }

        private void UiControlledApplication_Idling(object sender, IdlingEventArgs e)
        {
            // The sender is kept so later ActiveDocument polls, which get no application of their
            // own, can read the selection through it.
            uiapplication = sender as UIApplication;
            UpdateEvent();
        }

        private void UpdateEvent()
        {
            var selectedId = GetSelectionIds(uiapplication);
            // An empty selection overwrites the stored ids only if something was stored before, so
            // LastSelectedIds stays null while nothing has ever been selected.
            if (selectedId.Count == 0)
            {
                if (LastSelectedIds != null && LastSelectedIds.Count > 0)
                {
                    ToList(selectedId);
                }
            }
            else
            {
                if (LastSelectedIds == null)
                {
                    ToList(selectedId);
                }
                else if (LastSelectedIds.Count != selectedId.Count)
                {
                    ToList(selectedId);
                }
                else if (IsChanged(selectedId))
                {
                    ToList(selectedId);
                }
            }
        }

        /// <summary>
        /// Order-sensitive: the same ids in a different order count as a change, for example {5, 7}
        /// after {7, 5}.
        /// </summary>
        private bool IsChanged(IEnumerable<ElementId> selectedId)
        {
            var index = 0;
            foreach (var item in selectedId)
            {
                if (ElementLastSelected[index] != item) return true;
                index++;
            }
            return false;
        }

        private void ToList(IEnumerable<ElementId> selectedId)
        {
            LastSelectedIds = new List<ElementId>();
            ElementLastSelected = new List<ElementId>();

            foreach (var item in selectedId)
            {
                LastSelectedIds.Add(item);
                ElementLastSelected.Add(item);
            }
        }

        private ICollection<ElementId> GetSelectionIds(UIApplication uiApp)
        {
            // With no application captured yet or no active document, the result is an empty list.
            if (uiApp?.ActiveUIDocument == null) return new List<ElementId>();
            return uiApp.ActiveUIDocument.Selection.GetElementIds();
        }

        public void Dispose()
        {
            uicontrolledapplication.Idling -= UiControlledApplication_Idling;
            ComponentManager.PropertyChanged -= ComponentManager_PropertyChanged;
        }
    }
}
