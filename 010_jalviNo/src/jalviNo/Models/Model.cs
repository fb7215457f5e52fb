/*
 * Plain models for conduits, conduit types and sizes, used for display and size selection.
 * ConduitsModel raises change notifications through its base class, but only when its selected
 * size or size list really changes. ConduitTypeModel holds a type's display data and element id,
 * and picks a nearest size from its own collection. SizeModel carries diameters with their display
 * names and compares equal on nominal diameter alone.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using jalviNo.Models.Extensions;
using jalviNo.Services;
using jalviNo.ViewModels.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace jalviNo.Models
{
    public class ConduitsModel : NotifyPropertyBase
    {
        private string size;
        private List<string> sizes = new List<string>();
        public string Size
        {
            get { return size; }
            set
            {
                // The comparison is ordinal, so only an exact character match suppresses the
                // notification; a change in case alone still raises it.
                if (string.Equals(size, value, System.StringComparison.Ordinal) == true) return;
                size = value;
                RefreshProperty(nameof(Size));
            }
        }
        public List<string> Sizes
        {
            get { return sizes; }
            set
            {
                // Equals on two lists compares references, so assigning a new list with the same
                // contents still raises a notification.
                if (Equals(Sizes, value) == true) return;
                sizes = value;
                RefreshProperty(nameof(Sizes));
            }
        }
        public override string ToString()
        {
            return base.ToString();
        }
    }

    public class ConduitTypeModel
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public ObservableCollection<SizeModel> Sizes { get; } = new ObservableCollection<SizeModel>();
        public object Icon { get; set; }
        public bool IsWithFitting { get; set; }
        public string Description => GetDescription();
        private string GetDescription() => $"{Type}\r{Name}";

        public ElementId Id { get; set; }

        /// <summary>
        /// Applies the same rule as ConduitTypeIdModel's version: the first size whose nominal
        /// diameter is at least the request, otherwise the first size, and null when the list is
        /// empty.
        /// </summary>
        internal SizeModel SimilarSize(SizeModel size)
        {
            if (size != null)
            {
                size = Sizes
                    .FirstOrDefault(e => e.NominalDiameter >= size.NominalDiameter);
            }
            if (size == null)
            {
                size = Sizes.FirstOrDefault();
            }
            return size;
        }

        public override string ToString()
        {
            return $"{Name} - {Id}";
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    public class SizeModel : System.IEquatable<SizeModel>
    {
        public string Name { get; set; }
        public string Description => GetDescription();
        public double NominalDiameter { get; set; }
        public double InnerDiameter { get; set; }
        public double OuterDiameter { get; set; }
        public string InnerDiameterName { get; set; }
        public string OuterDiameterName { get; set; }

        public override string ToString()
        {
            // The nominal diameter is printed with four decimal places, e.g. "A - 0.0625" for a
            // name of A and a diameter of 0.0625.
            return $"{Name} - {NominalDiameter:0.0000}";
        }

        public override int GetHashCode()
        {
            return NominalDiameter.GetHashCode();
        }

        private string GetDescription() => $"Diameter {Name}" +
            $"\rInner Diameter: {InnerDiameterName}" +
            $"\rOuter Diameter: {OuterDiameterName}";

        /// <summary>
        /// Names and the inner and outer diameters are ignored, so two sizes with exactly equal
        /// nominal diameters count as equal, which matches GetHashCode.
        /// </summary>
        public bool Equals(SizeModel other)
        {
            return NominalDiameter.Equals(other.NominalDiameter);
        }
    }
}
