/*
 * Wraps a SelectView dialog so callers can offer a typed set of choices, show it, and read back
 * the result. The values go to the view as its context. Results are read only after ShowDialog,
 * and only when the dialog result is true.
 */
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Views.Services
{
    public class SelectViewService<T>
    {
        /// <summary>
        /// Null until SetValues runs, whether from the three-argument constructor or called
        /// directly.
        /// </summary>
        IEnumerable<T>? _values;
        SelectView view;

        public SelectViewService(string title, string question)
        {
            this.view = new SelectView(title, question);
        }

        public SelectViewService(string title, string question, IEnumerable<T> values)
        {
            this.view = new SelectView(title, question);
            this.SetValues(values);
        }

        public void SetValues(IEnumerable<T> values)
        {
            _values = values;
            view.SetContext(values);
        }

        public void ShowDialog()
        {
            this.view.ShowDialog();
        }

        public IEnumerable<T>? GetValues()
        {
            if(this.DialogResult == true)
            {
                if (this.view.Selected is not null)
                {
                    // A single selection is wrapped as a one-item list.
                    return new List<T>() { (T)this.view.Selected };
                }

                // When nothing is selected, the whole supplied set is returned, or null if no
                // values were ever set.
                return _values;
            }
            return null;
        }
        
        /// <summary>
        /// The First value selected
        /// </summary>
        public T? GetValue()
        {
            if (this.DialogResult == true)
            {
                return (T)this.view.Selected;
            }
            return default;
        }

        public bool IsOneValue()
        {
            // Checks only the view's selection and ignores DialogResult.
            return view.Selected is not null;
        }

        public bool? DialogResult => view.DialogResult;
    }
}
