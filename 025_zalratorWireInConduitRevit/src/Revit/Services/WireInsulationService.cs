/*
 * Holds a small in-memory model of cable sizes. Cables groups CableSize entries, each a size label
 * with a current. GetCables fills one Cables instance with size 0.5 at current 7 and size 0.75 at
 * current 9.
 */
using zalrator.Revit.Mvvm;
using zalrator.WireInConduit.Revit.Services;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Services
{
    public class WireInsulationService
    {
        class Cables
        {
            public int Id { get; set; }

            public string Material { get; set; }
            public string Insulation { get; set; }

            public int Run { get; set; }

            public void Add(CableSize cable)
            {
                Wires.Add(cable);
            }

            /// <summary>
            /// Appends an entry whose Size is the count before adding, as text, so on a list of two
            /// entries it adds Size "2" with Current 0.
            /// </summary>
            public void Add()
            {
                Wires.Add(new CableSize()
                {
                    Size = Wires.Count.ToString(),
                });
            }

            public List<CableSize> Wires { get; set; } = new List<CableSize>();
        }

        class CableSize
        {
            public string Size { get; set; }
            public double Current { get; set; }
        }
        public WireInsulationService()
        {

        }

        public void GetCables()
        {
            var lista = new Cables();
            lista.Add(new CableSize()
            {
                Size = "0.5",
                Current = 7,
            });
            lista.Add(new CableSize()
            {
                Size = "0.75",
                Current = 9,
            });
        }
    }
}
