/*
 * Fluent extension helpers for building and styling Revit schedules. Field lookups scan the
 * definition's field order and return the first match or null. Reordering rebuilds the full id
 * list and writes it back with SetFieldOrder. Most ScheduleField setters return the same field, so
 * calls can be chained after AddFieldName. AddFieldName and several styling helpers catch
 * exceptions, so a failed add returns null, a failed rename keeps the old heading, and a failed
 * colour leaves the style unchanged. A null from AddFieldName must be checked before chaining.
 * SetTitle and the ViewSchedule helpers act on table sections or the definition directly.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Extensions
{
    static class UtilViewSchedule
    {
        public static void SetFieldOrder(this ScheduleDefinition scheduleDefinition, string name, int index)
        {
            // Moves the first field whose name matches to the given position; if no field matches,
            // the order is left unchanged.
            var arr = scheduleDefinition.GetFieldOrder().ToList();
            ScheduleFieldId type = null;
            foreach (var item in arr)
            {
                var scheduleField = scheduleDefinition.GetField(item);
                if (scheduleField.GetName().Equals(name))
                {
                    type = item;
                    arr.Remove(item);
                    break;
                }
            }
            if (type is not null)
            {
                // Clamping to the shortened list keeps Insert in range: with [A,B,C], moving "A"
                // to 5 leaves [B,C], index becomes min(5,2)=2, giving [B,C,A].
                index = Math.Min(index, arr.Count);
                arr.Insert(index, type);
                scheduleDefinition.SetFieldOrder(arr);
            }
        }

        public static ScheduleField AddFieldName(this ScheduleDefinition scheduleDefinition, ScheduleFieldType fieldType, string name = "")
        {
            // Every new field is centred; the heading is replaced only when a non-empty name is
            // given, and null is returned if AddField throws.
            try
            {
                var field = scheduleDefinition.AddField(fieldType);
                field.HorizontalAlignment = ScheduleHorizontalAlignment.Center;
                if (name != "")
                    field.ColumnHeading = name;
                return field;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static ScheduleField AddFieldName(this ScheduleDefinition scheduleDefinition, ScheduleFieldType fieldType, ElementId parameterId, string name = "")
        {
            try
            {
                var field = scheduleDefinition.AddField(fieldType, parameterId);
                field.HorizontalAlignment = ScheduleHorizontalAlignment.Center;
                if (name != "")
                    field.ColumnHeading = name;
                // Numeric fields that support totals are switched to show totals in the summary;
                // other fields keep their default display type.
                if (field.CanTotal())
                    field.DisplayType = ScheduleFieldDisplayType.Totals;
                return field;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static ScheduleField GetFieldByType(this ScheduleDefinition scheduleDefinition, ScheduleFieldType fieldType)
        {
            // Scans in display order and returns the first field of that type, so when several
            // fields share a type only the leftmost is found.
            foreach (var item in scheduleDefinition.GetFieldOrder())
            {
                var field = scheduleDefinition.GetField(item);
                if (field.FieldType.Equals(fieldType))
                {
                    return field;
                }
            }
            return null;
        }

        public static ScheduleField GetFieldByElementId(this ScheduleDefinition scheduleDefinition, ElementId parameterId)
        {
            foreach (var item in scheduleDefinition.GetFieldOrder())
            {
                var field = scheduleDefinition.GetField(item);
                if (field.ParameterId.Equals(parameterId))
                {
                    return field;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares against the field's name, not its column heading, so renaming a heading with
        /// SetName does not change what this matches.
        /// </summary>
        public static ScheduleField GetFieldByName(this ScheduleDefinition scheduleDefinition, string name)
        {
            foreach (var item in scheduleDefinition.GetFieldOrder())
            {
                var scheduleField = scheduleDefinition.GetField(item);
                if (scheduleField.GetName().Equals(name))
                {
                    return scheduleField;
                }
            }
            return null;
        }

        public static ScheduleField SetFieldOrder(this ScheduleField scheduleField, int index)
        {
            var scheduleDefinition = scheduleField.Definition;
            var arr = scheduleDefinition.GetFieldOrder().ToList();
            var type = scheduleField.FieldId;
            // Same reordering as the name-based overload, with the same upper clamp, but keyed by
            // this field's own id, so the field is always present.
            arr.Remove(type);
            index = Math.Min(index, arr.Count);
            arr.Insert(index, type);
            scheduleDefinition.SetFieldOrder(arr);
            return scheduleField;
        }

        public static ScheduleField SetName(this ScheduleField scheduleField, string name)
        {
            scheduleField.ColumnHeading = name;
            return scheduleField;
        }
        public static ScheduleField SetName(this ScheduleField scheduleField, BuiltInParameter builtInParameter)
        {
            // Uses Revit's localized label for the built-in parameter, so the heading follows the
            // UI language.
            scheduleField.ColumnHeading = LabelUtils.GetLabelFor(builtInParameter);
            return scheduleField;
        }
        public static ScheduleField SetName(this ScheduleField scheduleField, BuiltInCategory builtInCategory)
        {
            try
            {
                // If the category cannot be resolved, the exception is swallowed and the heading
                // is left unchanged.
                scheduleField.ColumnHeading = Category.GetCategory(scheduleField.Schedule.Document, builtInCategory).Name;
            }
            catch (Exception)
            {
            }

            return scheduleField;
        }
        public static ScheduleField SetHidden(this ScheduleField scheduleField)
        {
            scheduleField.IsHidden = true;
            return scheduleField;
        }
        public static ScheduleField SetColumnWidth(this ScheduleField scheduleField, double mm = 25.4)
        {
            // The factor is 1/304.8, converting millimetres to feet: the default 25.4 mm gives
            // about 0.0833 ft, one inch.
            scheduleField.GridColumnWidth = mm * 0.0032808398950131233;
            return scheduleField;
        }
        public static ScheduleField SetHorizontalAlignment(this ScheduleField scheduleField, ScheduleHorizontalAlignment horizontalAlignment = ScheduleHorizontalAlignment.Center)
        {
            scheduleField.HorizontalAlignment = horizontalAlignment;
            return scheduleField;
        }

        public static ScheduleField SetLengthMeter(this ScheduleField scheduleField)
        {
            return scheduleField;
        }

        /// <summary>
        /// SetColor
        /// </summary>
        /// <param name="scheduleField"></param>
        /// <param name="color">Color.FromHtml("#DDDDDD");</param>
        /// <returns></returns>
        public static ScheduleField SetColor(this ScheduleField scheduleField, Color color = null)
        {
            try
            {
                // The background override flag must be enabled in the options, or the new
                // background colour is not applied; the edited style is then written back with
                // SetStyle.
                var cellStyle = scheduleField.GetStyle();
                var options = cellStyle.GetCellStyleOverrideOptions();
                // A null argument falls back to light grey (221,221,221), the value the C# default
                // parameter cannot express because Color is a reference type.
                if (color is null) color = new Color(221, 221, 221);
                options.BackgroundColor = true;
                cellStyle.BackgroundColor = color;
                cellStyle.SetCellStyleOverrideOptions(options);
                scheduleField.SetStyle(cellStyle);
            }
            catch
            {
            }

            return scheduleField;
        }
        /// <summary>
        /// SetColorWhiteRed
        /// </summary>
        /// <param name="scheduleField"></param>
        /// <returns></returns>
        public static ScheduleField SetColorWhiteRed(this ScheduleField scheduleField)
        {
            // The tint helpers below only pass a fixed pale colour to SetColor and share its
            // exception handling and return value.
            return SetColor(scheduleField, new Color(0xFF, 0xDD, 0xDD)); //#FFDDDD
        }
        public static ScheduleField SetColorWhiteRed2(this ScheduleField scheduleField)
        {
            return SetColor(scheduleField, new Color(0xEE, 0xDD, 0xDD)); //#EEDDDD
        }
        public static ScheduleField SetColorWhiteBlue(this ScheduleField scheduleField)
        {
            return SetColor(scheduleField, new Color(0xDD, 0xDD, 0xFF)); //#DDDDFF
        }
        public static ScheduleField SetColorWhiteBlue2(this ScheduleField scheduleField)
        {
            return SetColor(scheduleField, new Color(0xDD, 0xDD, 0xEE)); //#DDDDEE
        }
        public static ScheduleField SetColorWhiteGreen(this ScheduleField scheduleField)
        {
            return SetColor(scheduleField, new Color(0xDD, 0xFF, 0xDD)); //#DDFFDD
        }
        public static ScheduleField SetColorWhiteGreen2(this ScheduleField scheduleField)
        {
            return SetColor(scheduleField, new Color(0xDD, 0xEE, 0xDD)); //#DDEEDD
        }
        public static ScheduleField SetColorWhiteYellow(this ScheduleField scheduleField)
        {
            return SetColor(scheduleField, new Color(0xFF, 0xFF, 0xDD)); //#FFFFDD
        }
        public static ScheduleField SetColorWhiteYellow2(this ScheduleField scheduleField)
        {
            return SetColor(scheduleField, new Color(0xEE, 0xEE, 0xDD)); //#EEEEDD
        }

        public static void SetTitle(this ViewSchedule viewSchedule, string title = "")
        {
            // Writes the text into the first cell of the header section, which holds the schedule
            // title.
            var tableDataTitle = viewSchedule.GetTableData().GetSectionData(SectionType.Header);
            tableDataTitle.SetCellText(tableDataTitle.FirstRowNumber, tableDataTitle.FirstColumnNumber, title);
        }

        public static void ApplyFormattingToField(this ViewSchedule schedule, int fieldIndex)
        {
            // fieldIndex is a position in the definition's field list, not a ScheduleFieldId.
            ScheduleField field = schedule.Definition.GetField(fieldIndex);

            TableCellStyle tableCellStyle = field.GetStyle();
            TableCellStyleOverrideOptions tableCellStyleOverrideOptions = tableCellStyle.GetCellStyleOverrideOptions();

            tableCellStyleOverrideOptions.BackgroundColor = true;
            tableCellStyle.BackgroundColor = new Color(0xEE, 0xEE, 0xFF); //#EEEEFF

            tableCellStyle.SetCellStyleOverrideOptions(tableCellStyleOverrideOptions);

            var width = field.GridColumnWidth;
            field.SetStyle(tableCellStyle);
        }

        /// <summary>
        /// Only writes each summary cell's row, column and override permission to the log; no
        /// colour or style is changed.
        /// </summary>
        public static void SetColor(this ViewSchedule viewSchedule)
        {
            var region = viewSchedule.GetTableData().GetSectionData(SectionType.Summary);
            for (int row = 0; row < region.LastRowNumber; row++)
            {
                for (int col = 0; col < region.LastColumnNumber; col++)
                {
                    Log.WriteLine($"{row} {col} {region.AllowOverrideCellStyle(row, col)} Header");
                }
            }
        }
    }
}
