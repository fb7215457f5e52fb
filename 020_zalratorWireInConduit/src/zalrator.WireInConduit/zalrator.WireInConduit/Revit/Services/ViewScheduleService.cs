/*
 * Finds, creates and edits schedule views. ReplaceParameter swaps a schedule column from one
 * parameter to another while keeping its position, and it copies display type, alignment, widths,
 * style, format, heading and body cell styles through ScheduleFieldCopyStyle. Column positions for
 * cell styles come from GetScheduleFieldCol, which counts only visible fields. All edits change
 * the document and need an open transaction.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class ViewScheduleService
    {
        public IEnumerable<ViewSchedule> Select(Document document)
        {
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>();
        }

        /// <summary>
        /// Returns the first schedule whose name matches exactly (case-sensitive), or null.
        /// </summary>
        public ViewSchedule Select(Document document, string name)
        {
            return Select(document)
                .FirstOrDefault(e => e.Name == name);
        }

        public ViewSchedule Create(Document document, string tableName, ElementId categoryId)
        {
            var viewSchedule = ViewSchedule.CreateSchedule(document, categoryId);
            viewSchedule.Name = tableName;
            return viewSchedule;
        }

        /// <summary>
        /// Replaces only the first field in field order that uses parameterId and returns true;
        /// returns false if no field uses it. If parameterNewId is not yet in the schedule, it is
        /// inserted at the old field's index, which pushes the old field one place to the right.
        /// The document is regenerated before styles are copied. The old field is removed last.
        /// First throws if the schedule cannot hold parameterNewId at all.
        /// </summary>
        public bool ReplaceParameter(ViewSchedule viewSchedule, ElementId parameterId, ElementId parameterNewId)
        {
            var document = viewSchedule.Document;
            var scheduleDefinition = viewSchedule.Definition;

            foreach (var scheduleField in GetScheduleFields(viewSchedule))
            {
                if (parameterId == scheduleField.ParameterId)
                {
                    var scheduleFieldNew = GetScheduleField(viewSchedule, parameterNewId);
                    if (scheduleFieldNew == null)
                    {
                        var schedulableField = scheduleDefinition.GetSchedulableFields().First(e => e.ParameterId == parameterNewId);
                        scheduleFieldNew = scheduleDefinition.InsertField(schedulableField, scheduleField.FieldIndex);
                        document.Regenerate();
                    }
                    ScheduleFieldCopyStyle(scheduleField, scheduleFieldNew);
                    scheduleDefinition.RemoveField(scheduleField.FieldId);
                    // Returning at once ends the loop over the field list that was read before the
                    // definition was changed.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Min/max display types are copied only when the target supports them, and Totals only
        /// when the target can total. Other display types are left as they are.
        /// </summary>
        public void ScheduleFieldCopyStyle(ScheduleField scheduleFieldSource, ScheduleField scheduleField)
        {
            if (scheduleField.CanDisplayMinMax())
            {
                if
                (
                    scheduleFieldSource.DisplayType == ScheduleFieldDisplayType.MinMax ||
                    scheduleFieldSource.DisplayType == ScheduleFieldDisplayType.Min ||
                    scheduleFieldSource.DisplayType == ScheduleFieldDisplayType.Max
                )
                {
                    scheduleField.DisplayType = scheduleFieldSource.DisplayType;
                }
            }

            if (scheduleField.CanTotal() && scheduleFieldSource.DisplayType == ScheduleFieldDisplayType.Totals)
            {
                scheduleField.DisplayType = scheduleFieldSource.DisplayType;
            }

            scheduleField.HeadingOrientation = scheduleFieldSource.HeadingOrientation;
            scheduleField.HorizontalAlignment = scheduleFieldSource.HorizontalAlignment;
            scheduleField.SheetColumnWidth = scheduleFieldSource.SheetColumnWidth;
            scheduleField.GridColumnWidth = scheduleFieldSource.GridColumnWidth;

            var tableCellStyle = scheduleFieldSource.GetStyle();
            scheduleField.SetStyle(tableCellStyle);

            // Any failure here is ignored. A SetFormatOptions failure also skips the ColumnHeading
            // copy, because both are in the same try block.
            try
            {
                scheduleField.SetFormatOptions(scheduleFieldSource.GetFormatOptions());
                scheduleField.ColumnHeading = scheduleFieldSource.ColumnHeading;
            }
            catch (System.Exception)
            {
            }

            try
            {
                var viewScheduleSource = scheduleFieldSource.Schedule;
                var document = viewScheduleSource.Document;

                // Cell styles are read from, and written to, the body section of the source
                // field's schedule. In ReplaceParameter both fields belong to the same schedule.
                var tableSectionDataSource = viewScheduleSource.GetTableData().GetSectionData(SectionType.Body);

                var colSource = GetScheduleFieldCol(scheduleFieldSource);
                var colTarget = GetScheduleFieldCol(scheduleField);

                // Each row is tried on its own, so a failing row does not stop the rows after it.
                for (int i = tableSectionDataSource.FirstRowNumber; i <= tableSectionDataSource.LastRowNumber; ++i)
                {
                    try
                    {
                        var cellStyleSource = tableSectionDataSource.GetTableCellStyle(i, colSource);
                        if (tableSectionDataSource.AllowOverrideCellStyle(i, colTarget))
                        {
                            tableSectionDataSource.SetCellStyle(i, colTarget, cellStyleSource);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Gives the field's column in the displayed table by counting only visible fields before
        /// it. For the order [A visible, B hidden, C], C is column 1. Returns -1 if the field is
        /// not in the definition.
        /// </summary>
        int GetScheduleFieldCol(ScheduleField scheduleField)
        {
            var col = 0;
            var definition = scheduleField.Definition;
            foreach (var scheduleFieldId in definition.GetFieldOrder())
            {
                if (scheduleField.FieldId == scheduleFieldId)
                    return col;
                if (!definition.GetField(scheduleFieldId).IsHidden)
                    col++;
            }
            return -1;
        }

        IEnumerable<ScheduleField> GetScheduleFields(ViewSchedule viewSchedule)
        {
            var definition = viewSchedule.Definition;
            // Fields are returned in display order, including hidden ones.
            return definition.GetFieldOrder().Select(e => definition.GetField(e));
        }
        ScheduleField GetScheduleField(ViewSchedule viewSchedule, ElementId parameterId)
        {
            return GetScheduleFields(viewSchedule).FirstOrDefault(e => e.ParameterId == parameterId);
        }
        IEnumerable<SchedulableField> GetSchedulableFields(ViewSchedule viewSchedule)
        {
            var definition = viewSchedule.Definition;
            return definition.GetSchedulableFields();
        }
        /// <summary>
        /// Returns the first schedulable field for the parameter, or null.
        /// </summary>
        SchedulableField GetSchedulableField(ViewSchedule viewSchedule, ElementId parameterId)
        {
            return GetSchedulableFields(viewSchedule).FirstOrDefault(e => e.ParameterId == parameterId);
        }
    }
}
