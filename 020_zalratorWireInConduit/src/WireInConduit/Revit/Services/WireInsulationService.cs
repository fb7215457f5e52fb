/*
 * Private records for cables and their sizes. Cables groups CableSize entries, each a size name
 * and a current, under an id, a material, an insulation and a run count. GetCables builds one
 * cable with two size/current pairs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Services
{
    public class WireInsulationService
    {
        public WireInsulationService()
        {

        }

        private class Cables
        {
            public int Id { get; set; }

            public string Material { get; set; }

            public string Insulation { get; set; }

            public int Run { get; set; }

            /// <summary>
            /// Starts as an empty list, so both Add overloads work on a new Cables object without
            /// setup.
            /// </summary>
            public List<CableSize> Wires { get; set; } = new();

            public void Add(CableSize cable)
            {
                Wires.Add(cable);
            }

            /// <summary>
            /// Adds a size named after the wire count before the add. For example, a cable holding
            /// two wires gets a new size named "2", with Current left at 0.
            /// </summary>
            public void Add()
            {
                Wires.Add(new()
                {
                    Size = Wires.Count.ToString(),
                });
            }
        }

        private class CableSize
        {
            public string Size { get; set; }

            public double Current { get; set; }

        }

        public void GetCables()
        {
            var cable = new Cables();

            cable.Add(new() { Size = "0.5", Current = 7d });
            cable.Add(new() { Size = "0.75", Current = 9d });
        }
    }
}
