using Autodesk.Revit.DB;
using System.ComponentModel;

namespace zalrator.WireInConduit.Revit.Models.Model
{
    /// <summary>
    /// Base of the circuit grid models: a change of a property is made in the document inside the model's transaction
    /// </summary>
    public abstract class BaseTransactionModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected Document Document { get; private set; }
        protected Transaction Transaction { get; private set; }

        public void SetDocument(Document document) => Document = document;

        public void SetTransaction(Transaction transaction) => Transaction = transaction;

        protected void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            if (Equals(oldValue, newValue)) return;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
