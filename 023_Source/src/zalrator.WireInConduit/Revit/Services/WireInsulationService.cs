/*
 * Describes a bundle of cables, each a named spec with a rating, along with the bundle's quantity,
 * material, insulation type and sequence; GetCables builds a bundle and adds two rated specs to
 * it.
 */
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Services
{
    public class WireInsulationService
    {
        class CableBundle
        {
            public int Quantity { get; set; }
            public string Material { get; set; }
            public string InsulationType { get; set; }
            public int Sequence { get; set; }

            private List<CableSpec> cables = new List<CableSpec>();

            /// <summary>
            /// The setter swaps in a whole new list, so later AddCable and AddNewCable calls add to
            /// the new list.
            /// </summary>
            public List<CableSpec> Cables
            {
                get => cables;
                set => cables = value;
            }

            public void AddCable(CableSpec cable)
            {
                Cables.Add(cable);
            }

            /// <summary>
            /// The new cable is named by the count before it is added, so an empty bundle gets "0"
            /// and then "1"; cables added through AddCable count toward this number too.
            /// </summary>
            public void AddNewCable()
            {
                Cables.Add(new()
                {
                    Name = Cables.Count.ToString()
                });
            }
        }

        class CableSpec
        {
            public string Name { get; set; }
            public double Rating { get; set; }
        }

        public WireInsulationService()
        {

        }

        public void GetCables()
        {
            var cableBundle = new CableBundle();

            cableBundle.AddCable(new()
            {
                Name = "#14 AWG",
                Rating = 7.0,
            });

            cableBundle.AddCable(new()
            {
                Name = "#12 AWG",
                Rating = 9.0,
            });
        }
    }
}
