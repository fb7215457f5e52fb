/*
 * Display model for a conduit type, identified by element id, whose fields are filled from the
 * Revit element when Update is called. Update fetches the element through the base class, then
 * copies its name, family name, fitting flag, matching icon and sizes into the model. Sizes come
 * from the conduit size service, filtered to those used in size lists. They are merged into the
 * observable collection with formatted names and then ordered by nominal diameter. SimilarSize
 * picks an entry from that list for a requested diameter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using jalviNo.Services;
using jalviNo.ViewModels.Extensions;
using System.Collections.ObjectModel;
using System.Linq;

namespace jalviNo.Models
{
    public class ConduitTypeIdModel : ElementIdModel
    {
        public ConduitTypeIdModel(ElementId elementId) : base(elementId) { }
        public string Name { get; internal set; }
        public string Type { get; internal set; }
        public ObservableCollection<SizeModel> Sizes { get; } = new ObservableCollection<SizeModel>();
        public object Icon { get; internal set; }
        public bool IsWithFitting { get; internal set; }
        public string Description => GetDescription();
        /// <summary>
        /// The carriage return puts the family name and the type name on separate lines of the
        /// description.
        /// </summary>
        private string GetDescription() => $"{Type}\r{Name}";

        public override Element Update(Document document)
        {
            var element = base.Update(document);
            return this.UpdateElement(element);
        }

        public override string ToString()
        {
            // The type name is followed by the size names, joined with spaces inside brackets,
            // e.g. "A [s1 s2]"; an empty size list gives "A []".
            return $"{Name} [" + string.Join(" ", this.Sizes.Select(e => e.Name)) + "]";
        }
    }
    public static class ConduitTypeIdModelExtension
    {
        /// <summary>
        /// Returns the first size whose nominal diameter is at least the requested one. With sizes
        /// 0.5, 0.75 and 1.0 in that order, a request for 0.6 gives 0.75. A request for 2.0, or a
        /// null request, falls back to the first size, and an empty list returns null.
        /// </summary>
        internal static SizeModel SimilarSize(this ConduitTypeIdModel model, SizeModel size)
        {
            if (size != null)
            {
                size = model
                    .Sizes
                    .FirstOrDefault(e => e.NominalDiameter >= size.NominalDiameter);
            }
            if (size == null)
            {
                size = model.Sizes.FirstOrDefault();
            }
            return size;
        }
        internal static Element UpdateElement(this ConduitTypeIdModel model, Element element)
        {
            model.Name = element.Name;
            // Only a ConduitType refreshes the family name, fitting flag, icon and sizes; any
            // other element updates Name alone.
            if (element is ConduitType conduitType)
            {
                model.Type = conduitType.FamilyName;
                model.IsWithFitting = conduitType.IsWithFitting;
                if (model.IsWithFitting)
                {
                    model.Icon = Properties.GlobalResource.ConduitTypeWithFitting;
                }
                else
                {
                    model.Icon = Properties.GlobalResource.ConduitTypeWithOutFitting;
                }
                UpdateSizesModel(model, conduitType);
            }
            return element;
        }
        private static void UpdateSizesModel(ConduitTypeIdModel model, ConduitType conduitType)
        {
            var conduitSizeService = new ConduitSizeService();
            ConduitSizes conduitSizes = conduitSizeService.GetConduitSizes(conduitType);
            // When the service returns no size data, the existing Sizes collection is left as it
            // was.
            if (conduitSizes == null) return;

            var sizes = conduitSizes
                .Where(size => size.UsedInSizeLists)
                .Select(size => new SizeModel
                {
                    NominalDiameter = size.NominalDiameter,
                    InnerDiameter = size.InnerDiameter,
                    OuterDiameter = size.OuterDiameter,
                });

            // The collection is updated from the filtered sizes, and the callback fills each
            // size's display names by formatting its diameters against the conduit type's
            // document.
            model.Sizes.Update(sizes, sizeModel =>
            {
                sizeModel.Name = ConduitSizeFormatUtils.Format(conduitType.Document, sizeModel.NominalDiameter);
                sizeModel.InnerDiameterName = ConduitSizeFormatUtils.Format(conduitType.Document, sizeModel.InnerDiameter);
                sizeModel.OuterDiameterName = ConduitSizeFormatUtils.Format(conduitType.Document, sizeModel.OuterDiameter);
            });
            // Ordering by nominal diameter after the merge lets SimilarSize's first match be the
            // smallest size that is not below the request.
            model.Sizes.ObservableOrderBy(e => e.NominalDiameter);
        }
    }
}
