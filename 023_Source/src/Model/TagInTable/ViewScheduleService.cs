/*
 * Finds and creates schedule views and swaps the parameter behind a schedule column while keeping
 * the column's look. ReplaceParameter finds the column, reuses the new field or inserts it at the
 * same index, and passes both fields to ScheduleFieldCopyStyle before it deletes the old field.
 * Cell styles are copied through body column indices from GetInternalColumnIndex, which skips
 * hidden fields.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ViewScheduleService
    {
        public IEnumerable<ViewSchedule> Select(Document document)
            => new FilteredElementCollector(document)
            .WhereElementIsNotElementType()
            .OfClass(typeof(ViewSchedule))
            .Cast<ViewSchedule>();

        public ViewSchedule Select(Document document, string name)
            => Select(document)
            .FirstOrDefault(v => v.Name == name);

        public ViewSchedule Create(Document document, string tableName, ElementId categoryId)
        {
            var viewSchedule = ViewSchedule.CreateSchedule(document, categoryId);
            viewSchedule.Name = tableName;
            return viewSchedule;
        }

        public bool ReplaceParameter(ViewSchedule viewSchedule, ElementId parameterId, ElementId parameterNewId)
        {
            var document = viewSchedule.Document;
            var definition = viewSchedule.Definition;

            // Fields are scanned in display order, and the method returns after replacing the
            // first match.
            foreach (var sheduleField in GetScheduleFields(viewSchedule))
            {
                if (parameterId == sheduleField.ParameterId)
                {
                    var sheduleFieldNew = GetScheduleField(viewSchedule, parameterNewId);
                    // An existing field for the new parameter is reused where it already stands;
                    // otherwise a field is inserted at the old field's index, and First throws if
                    // the parameter can't be scheduled here.
                    if (sheduleFieldNew is null)
                    {
                        var schedulableField = definition.GetSchedulableFields().First(e => e.ParameterId == parameterNewId);
                        sheduleFieldNew = definition.InsertField(schedulableField, sheduleField.FieldIndex);
                        document.Regenerate();
                    }

                    // Styles are copied while the old field still exists, because its column is
                    // the source of the cell styles.
                    ScheduleFieldCopyStyle(sheduleField, sheduleFieldNew);

                    definition.RemoveField(sheduleField.FieldId);

                    return true;
                }
            }

            return false;
        }

        public void ScheduleFieldCopyStyle(ScheduleField scheduleFieldSource, ScheduleField scheduleField)
        {
            // A display type is copied only when the target field supports it; otherwise the
            // target keeps its own display type.
            if (scheduleField.CanDisplayMinMax())
            {
                if (scheduleFieldSource.DisplayType == ScheduleFieldDisplayType.MinMax ||
                    scheduleFieldSource.DisplayType == ScheduleFieldDisplayType.Min ||
                    scheduleFieldSource.DisplayType == ScheduleFieldDisplayType.Max)
                {
                    scheduleField.DisplayType = scheduleFieldSource.DisplayType;
                }
            }

            if (scheduleField.CanTotal())
            {
                if (scheduleFieldSource.DisplayType == ScheduleFieldDisplayType.Totals)
                {
                    scheduleField.DisplayType = scheduleFieldSource.DisplayType;
                }
            }

            scheduleField.HeadingOrientation = scheduleFieldSource.HeadingOrientation;
            scheduleField.HorizontalAlignment = scheduleFieldSource.HorizontalAlignment;
            scheduleField.SheetColumnWidth = scheduleFieldSource.SheetColumnWidth;
            scheduleField.GridColumnWidth = scheduleFieldSource.GridColumnWidth;

            var tableCellStyle = scheduleFieldSource.GetStyle();

            scheduleField.SetStyle(tableCellStyle);
            // Format and heading failures are ignored; if SetFormatOptions throws, the heading is
            // not copied either.
            try
            {
                scheduleField.SetFormatOptions(scheduleFieldSource.GetFormatOptions());
                scheduleField.ColumnHeading = scheduleFieldSource.ColumnHeading;
            }
            catch (System.Exception) { }

            try
            {
                var viewSchedule = scheduleFieldSource.Schedule;
                var document = viewSchedule.Document;
                TableSectionData tableSectionData = viewSchedule.GetTableData().GetSectionData(SectionType.Body);

                int columnIndexSource = GetInternalColumnIndex(scheduleFieldSource);
                int columnIndexTarget = GetInternalColumnIndex(scheduleField);

                // Each row has its own catch, so a row that rejects a style doesn't stop the other
                // rows; both column indices refer to the source field's schedule.
                for (int i = tableSectionData.FirstRowNumber; i <= tableSectionData.LastRowNumber; i++)
                {
                    try
                    {
                        var tableCellSource = tableSectionData.GetTableCellStyle(i, columnIndexSource);
                        if (tableSectionData.AllowOverrideCellStyle(i, columnIndexTarget))
                        {
                            tableSectionData.SetCellStyle(i, columnIndexTarget, tableCellSource);
                        }
                    }
                    catch { }
                }
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Returns the field's column in the body table by counting the visible fields before it in
        /// display order: with A visible, B hidden and then C, C gets 1. Returns -1 when the field
        /// is not in the order.
        /// </summary>
        private int GetInternalColumnIndex(ScheduleField scheduleField)
        {
            int columnIndex = 0;
            var definition = scheduleField.Definition;
            foreach (var sheduleFieldId in definition.GetFieldOrder())
            {
                if (scheduleField.FieldId == sheduleFieldId)
                {
                    return columnIndex;
                }

                if (!definition.GetField(sheduleFieldId).IsHidden)
                {
                    columnIndex++;
                }
            }
            return -1;
        }

        /// <summary>
        /// Yields fields in display order, hidden fields included.
        /// </summary>
        private IEnumerable<ScheduleField> GetScheduleFields(ViewSchedule viewSchedule)
        {
            var definition = viewSchedule.Definition;
            return definition.GetFieldOrder().Select(e => definition.GetField(e));
        }

        private ScheduleField GetScheduleField(ViewSchedule viewSchedule, ElementId elementId)
            => GetScheduleFields(viewSchedule).FirstOrDefault(e => e.ParameterId == elementId);

        private IEnumerable<SchedulableField> GetSchedulableFields(ViewSchedule viewSchedule)
            => viewSchedule.Definition.GetSchedulableFields();

        /// <summary>
        /// Returns the schedulable field for the parameter id, or null when there is none.
        /// </summary>
        private SchedulableField GetSchedulableField(ViewSchedule viewSchedule, ElementId elementId)
            => GetSchedulableFields(viewSchedule).FirstOrDefault(e => e.ParameterId == elementId);
    }
}
