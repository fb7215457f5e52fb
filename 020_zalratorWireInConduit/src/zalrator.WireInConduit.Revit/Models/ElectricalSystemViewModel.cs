/*
 * Copies the given ElectricalSystemModelSpeed sequence once into an ObservableCollection exposed
 * as View, so later additions or removals notify bound views.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace zalrator.WireInConduit.Revit.Models.Model
{
    public class ElectricalSystemViewModel
    {
        public ElectricalSystemViewModel(IEnumerable<ElectricalSystemModelSpeed> electricalSystemModels)
        {
            View = new ObservableCollection<ElectricalSystemModelSpeed>(electricalSystemModels);
        }

        public ObservableCollection<ElectricalSystemModelSpeed> View { get; set; }
    }
}
