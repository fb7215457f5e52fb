using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace zalrator.WireInConduit.Revit.Models.Model
{
    public class ElectricalSystemViewModel
    {
        public ElectricalSystemViewModel(IEnumerable<ElectricalSystemModel> electricalSystemModels)
        {
            View = new ObservableCollection<ElectricalSystemModel>(electricalSystemModels);
        }

        public ObservableCollection<ElectricalSystemModel> View { get; set; }
    }
}
