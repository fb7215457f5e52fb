// Part of the stand-in for Autodesk Revit: fields of a schedule by kind (count, instance or type parameter), their
// names, their order, and the schedule's filters, sorting/grouping and itemizing.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ScheduleFieldType { Instance = 0, ElementType = 1, Count = 2 }

    public partial class ScheduleField
    {
        public ScheduleFieldType FieldType { get; internal set; } = ScheduleFieldType.Instance;
        internal string name;

        public string GetName() => name;
    }

    public partial class ScheduleDefinition
    {
        readonly List<ScheduleFilter> filters = new List<ScheduleFilter>();
        readonly List<ScheduleSortGroupField> sortGroupFields = new List<ScheduleSortGroupField>();
        bool isItemized = true;

        public bool IsItemized
        {
            get => isItemized;
            set { Schedule.Document.EnsureModifiable(); var old = isItemized; isItemized = value; Schedule.Document.Record(() => isItemized = old); Schedule.Document.Modified(Schedule); }
        }

        public ScheduleField GetField(int index) => order[index];
        public ScheduleFilter GetFilter(int index) => filters[index];

        public ScheduleField AddField(ScheduleFieldType fieldType) =>
            fieldType == ScheduleFieldType.Count ? Add(fieldType, ElementId.InvalidElementId, "Count") : throw new Exceptions.ArgumentException("The field type needs a parameter.");

        /// <summary>A field of a parameter: of the document (a parameter element), built in, or of the scheduled family.</summary>
        public ScheduleField AddField(ScheduleFieldType fieldType, ElementId parameterId)
        {
            var name = Schedule.Document.GetElement(parameterId) is ParameterElement element ? element.Name
                : parameterId.Value < 0 && System.Enum.IsDefined(typeof(BuiltInParameter), (int)parameterId.Value) ? LabelUtils.GetLabelFor((BuiltInParameter)(int)parameterId.Value)
                : InternalDefinition.FamilyParameterName(parameterId);
            if (name == null) throw new Exceptions.ArgumentException("The parameter cannot be scheduled.");
            return Add(fieldType, parameterId, name);
        }

        ScheduleField Add(ScheduleFieldType fieldType, ElementId parameterId, string name)
        {
            var field = InsertField(new SchedulableField(parameterId), order.Count);
            field.FieldType = fieldType;
            field.name = name;
            field.ColumnHeading = name;
            return field;
        }

        public void SetFieldOrder(IList<ScheduleFieldId> fieldIds)
        {
            Schedule.Document.EnsureModifiable();
            var old = order.ToList();
            var fields = fieldIds.Select(GetField).ToList();
            order.Clear();
            order.AddRange(fields);
            Schedule.Document.Record(() => { order.Clear(); order.AddRange(old); });
            Schedule.Document.Modified(Schedule);
        }

        public void AddFilter(ScheduleFilter filter) => Change(filters, filter);
        public void AddSortGroupField(ScheduleSortGroupField field) => Change(sortGroupFields, field);

        void Change<T>(List<T> list, T item)
        {
            Schedule.Document.EnsureModifiable();
            var fieldId = item is ScheduleFilter f ? f.FieldId : (item as ScheduleSortGroupField)?.FieldId;
            if (fieldId == null || !order.Any(x => x.FieldId == fieldId))
                throw new Exceptions.ArgumentException("The field is not in the schedule.");
            list.Add(item);
            Schedule.Document.Record(() => list.Remove(item));
            Schedule.Document.Modified(Schedule);
        }
    }

    public partial class InternalDefinition
    {
        static readonly Dictionary<string, ElementId> familyParameterIds = new Dictionary<string, ElementId>();

        /// <summary>The stand-in's own: a parameter a family defines has one id per name (as a family parameter has in Revit).</summary>
        internal static ElementId FamilyParameterId(string name)
        {
            lock (familyParameterIds)
            {
                if (!familyParameterIds.TryGetValue(name, out var id))
                    familyParameterIds[name] = id = new ElementId(900000000L + familyParameterIds.Count);
                return id;
            }
        }

        internal static string FamilyParameterName(ElementId id)
        {
            lock (familyParameterIds)
                return familyParameterIds.FirstOrDefault(p => p.Value == id).Key;
        }
    }
}
