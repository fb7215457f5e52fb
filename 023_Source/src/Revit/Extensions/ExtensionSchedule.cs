/*
 * Extension methods for building and styling Revit schedules. Fields are added left-aligned with
 * an optional heading and are found by type, parameter or name by scanning the definition's field
 * order. They are moved by rebuilding that order list and writing it back with SetFieldOrder. The
 * ScheduleField helpers return the same field, so a heading, width and shade can be chained in one
 * expression. The remaining methods edit the title cell, color one field and log each summary
 * cell's override flag.
 */
using Autodesk.Revit.DB;
using zalrator.WireInConduit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.ConnectorTools
{
    internal static class ScheduleHelpers
    {
        /// <summary>
        /// Moves the first field whose name matches to the given position; a name with no match
        /// leaves the order unchanged. Example: with fields A, B, C, D, moving B to index 10
        /// removes B, clamps the index to the remaining count 3 and appends it, giving A, C, D, B.
        /// </summary>
        public static void MoveFieldByName(this ScheduleDefinition definition, string fieldName, int index)
        {
            List<ScheduleFieldId> scheduleFieldIds = definition.GetFieldOrder().ToList();
            ScheduleFieldId? scheduleFieldId = null;
            foreach (var scheduleFieldId1 in scheduleFieldIds)
            {
                if (definition.GetField(scheduleFieldId1).GetName().Equals(fieldName))
                {
                    scheduleFieldId = scheduleFieldId1;
                    // The list is changed inside the foreach, so the break has to follow at once;
                    // another MoveNext on the changed list would throw InvalidOperationException.
                    scheduleFieldIds.Remove(scheduleFieldId1);
                    break;
                }
            }

            if (scheduleFieldId != null)
            {
                // Clamping covers only the upper end, so the index must not be negative or Insert
                // throws.
                index = Math.Min(index, scheduleFieldIds.Count);
                scheduleFieldIds.Insert(index, scheduleFieldId);
                definition.SetFieldOrder(scheduleFieldIds);
            }
        }

        /// <summary>
        /// Adds a field that is not tied to a parameter and aligns it left. The heading is replaced
        /// only when it differs from Constant.EmptyString; otherwise Revit's own heading stays. Any
        /// exception yields null, so callers have to check the result.
        /// </summary>
        public static ScheduleField? AddFieldWithHeading(this ScheduleDefinition definition, ScheduleFieldType scheduleFieldType, string heading = "")
        {
            try
            {
                var field = definition.AddField(scheduleFieldType);
                field.HorizontalAlignment = ScheduleHorizontalAlignment.Left;
                if(heading != Constant.EmptyString)
                {
                    field.ColumnHeading = heading;
                }
                return field;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Like AddFieldWithHeading but bound to a parameter id. A field that can be totalled is
        /// also switched to the Totals display type.
        /// </summary>
        public static ScheduleField? AddFieldWithParameter(this ScheduleDefinition definition, ScheduleFieldType scheduleFieldType, ElementId parameterId, string heading = "")
        {
            try
            {
                var field = definition.AddField(scheduleFieldType, parameterId);
                field.HorizontalAlignment = ScheduleHorizontalAlignment.Left;

                if(heading != Constant.EmptyString)
                {
                    field.ColumnHeading = heading;
                }

                if(field.CanTotal())
                {
                    field.DisplayType = ScheduleFieldDisplayType.Totals;
                }

                return field;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first field of the given type in display order, or null if there is none.
        /// FindFieldByParameter and FindFieldByName below scan the same way, by parameter id and by
        /// field name.
        /// </summary>
        public static ScheduleField? FindFieldByType(this ScheduleDefinition definition, ScheduleFieldType scheduleFieldType)
        {
            foreach (var scheduleFieldId in definition.GetFieldOrder())
            {
                var scheduleField = definition.GetField(scheduleFieldId);
                if(scheduleField.FieldType.Equals(scheduleFieldType))
                {
                    return scheduleField;
                }
            }
            return null;
        }

        public static ScheduleField? FindFieldByParameter(this ScheduleDefinition definition, ElementId parameterId)
        {
            foreach (var scheduleFieldId in definition.GetFieldOrder())
            {
                var scheduleField = definition.GetField(scheduleFieldId);
                if(scheduleField.ParameterId.Equals(parameterId))
                {
                    return scheduleField;
                }
            }
            return null;
        }

        public static ScheduleField? FindFieldByName(this ScheduleDefinition definition, string fieldName)
        {
            foreach (var scheduleFieldId in definition.GetFieldOrder())
            {
                var scheduleField = definition.GetField(scheduleFieldId);
                if (scheduleField.GetName().Equals(fieldName))
                {
                    return scheduleField;
                }
            }
            return null;
        }

        /// <summary>
        /// Same reorder as MoveFieldByName but starting from a field already in hand, so no name
        /// lookup is needed. The index is clamped to the count after removal, so any large index
        /// means last.
        /// </summary>
        public static ScheduleField MoveFieldToIndex(this ScheduleField field, int index)
        {
            var definition = field.Definition;
            List<ScheduleFieldId> scheduleFieldIds = definition.GetFieldOrder().ToList();
            var scheduleFieldId = field.FieldId;
            scheduleFieldIds.Remove(scheduleFieldId);
            index = Math.Min(index, scheduleFieldIds.Count);
            scheduleFieldIds.Insert(index, scheduleFieldId);
            definition.SetFieldOrder(scheduleFieldIds);
            return field;
        }
        public static ScheduleField SetHeading(this ScheduleField field, string name)
        {
            field.ColumnHeading = name;
            return field;
        }

        public static ScheduleField SetHeadingFromParameter(this ScheduleField field, BuiltInParameter builtInParameter)
        {
            field.ColumnHeading = LabelUtils.GetLabelFor(builtInParameter);
            return field;
        }

        public static ScheduleField SetHeadingFromCategory(this ScheduleField field, BuiltInCategory builtInCategory)
        {
            try
            {
                field.ColumnHeading = Category.GetCategory(field.Schedule.Document, builtInCategory).Name;
            }
            catch (Exception)
            {
                // Do nothing
            }
            return field;
        }

        public static ScheduleField HideField(this ScheduleField field)
        {
            field.IsHidden = true;
            return field;
        }

        /// <summary>
        /// Converts millimeters to feet, Revit's internal length: divide by 25.4 for inches, then
        /// by 12. Operators run left to right on doubles, so 1 / 12 is not integer division; the
        /// default 25.4 gives 1/12, about 0.0833 ft.
        /// </summary>
        public static ScheduleField SetColumnWidthMm(this ScheduleField field, double millimeter = 25.4)
        {
            field.GridColumnWidth = millimeter / 25.4 * 1 / 12;
            return field;
        }

        public static ScheduleField SetAlignment(this ScheduleField field, ScheduleHorizontalAlignment horizontalAlignment = ScheduleHorizontalAlignment.Left)
        {
            field.HorizontalAlignment = horizontalAlignment;
            return field;
        }

        /// <summary>
        /// Returns the field unchanged, as a no-op step in a chain.
        /// </summary>
        public static ScheduleField KeepField(this ScheduleField field)
        {
            return field;
        }
        /// <summary>
        /// Applies a background color, light grey (221, 221, 221) when none is given. The override
        /// flag has to be set and stored with SetCellStyleOverrideOptions for the color to take
        /// effect, and the style is then written back with SetStyle. Any exception is swallowed,
        /// and the field is returned either way.
        /// </summary>
        public static ScheduleField SetBackgroundColor(this ScheduleField field, Autodesk.Revit.DB.Color? color = null)
        {
            try
            {
                TableCellStyle tableCellStyle = field.GetStyle();
                TableCellStyleOverrideOptions tableCellStyleOverrideOptions = tableCellStyle.GetCellStyleOverrideOptions();
                if(color == null)
                {
                    color = new Autodesk.Revit.DB.Color(221, 221, 221);
                }
                tableCellStyleOverrideOptions.BackgroundColor = true;
                tableCellStyle.BackgroundColor = color;
                tableCellStyle.SetCellStyleOverrideOptions(tableCellStyleOverrideOptions);
                field.SetStyle(tableCellStyle);
            }
            catch
            {
                // do nothing
            }
            return field;
        }

        /// <summary>
        /// Formatacao em vermelho
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static ScheduleField ShadeRed(this ScheduleField field)
        {
            // The shade helpers differ only in the RGB they pass; each Dark variant uses 238 where
            // its lighter partner uses 255.
            return field.SetBackgroundColor(new Autodesk.Revit.DB.Color(255, 221, 221));
        }
        /// <summary>
        /// Formatacao em vermelho2
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static ScheduleField ShadeDarkRed(this ScheduleField field)
        {
            return field.SetBackgroundColor(new Autodesk.Revit.DB.Color(238, 221, 221));
        }
        /// <summary>
        /// Formatacao em azul
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static ScheduleField ShadeBlue(this ScheduleField field)
        {
            return field.SetBackgroundColor(new Autodesk.Revit.DB.Color(221, 221, 255));
        }
        /// <summary>
        /// Formatacao em azul2
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static ScheduleField ShadeDarkBlue(this ScheduleField field)
        {
            return field.SetBackgroundColor(new Autodesk.Revit.DB.Color(221, 221, 238));
        }
        /// <summary>
        /// Formatacao em verde
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static ScheduleField ShadeGreen(this ScheduleField field)
        {
            return field.SetBackgroundColor(new Autodesk.Revit.DB.Color(221, 255, 221));
        }
        /// <summary>
        /// Formatacao em verde2
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static ScheduleField ShadeDarkGreen(this ScheduleField field)
        {
            return field.SetBackgroundColor(new Autodesk.Revit.DB.Color(221, 238, 221));
        }
        /// <summary>
        /// Formatacao em amarelo
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static ScheduleField ShadeYellow(this ScheduleField field)
        {
            return field.SetBackgroundColor(new Autodesk.Revit.DB.Color(255, 255, 221));
        }
        /// <summary>
        /// Formatacao em amarelo2
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static ScheduleField ShadeDarkYellow(this ScheduleField field)
        {
            return field.SetBackgroundColor(new Autodesk.Revit.DB.Color(238, 238, 221));
        }

        /// <summary>
        /// Writes the text into the first cell of the header section, which holds the schedule
        /// title; called without a name, it writes the default argument there.
        /// </summary>
        public static void SetTitleText(this ViewSchedule viewSchedule, string scheduleName = "")
        {
            // Rename Schedule Title
            var tableData = viewSchedule.GetTableData();
            var tableSectionData = tableData.GetSectionData(SectionType.Header);
            tableSectionData.SetCellText(tableSectionData.FirstRowNumber, tableSectionData.FirstColumnNumber, scheduleName);
        }

        /// <summary>
        /// Looks the field up by its position in the definition, not by its id, and gives it a pale
        /// blue background with the same override-then-SetStyle order as SetBackgroundColor; unlike
        /// that method it does not catch exceptions.
        /// </summary>
        public static void HighlightField(this ViewSchedule viewSchedule, int fieldIndex)
        {
            var field = viewSchedule.Definition.GetField(fieldIndex);

            var tableCellStyle = field.GetStyle();
            var tableCellStyleOverrideOptions = tableCellStyle.GetCellStyleOverrideOptions();
            tableCellStyleOverrideOptions.BackgroundColor = true;
            tableCellStyle.BackgroundColor = new Autodesk.Revit.DB.Color(238, 238, 255);
            tableCellStyle.SetCellStyleOverrideOptions(tableCellStyleOverrideOptions);
            var width = field.GridColumnWidth;
            field.SetStyle(tableCellStyle);
        }

        /// <summary>
        /// Writes row, column and the AllowOverrideCellStyle result for summary-section cells
        /// through Log.WriteLine. Rows run from 0 while below LastRowNumber and columns from 0
        /// while below LastColumnNumber.
        /// </summary>
        public static void LogCellOverrides(this ViewSchedule viewSchedule)
        {
            var tableData = viewSchedule.GetTableData();
            var tableSectionData = tableData.GetSectionData(SectionType.Summary);


            for (int i = 0; i < tableSectionData.LastRowNumber; i++)
            {
                for (int j = 0; j < tableSectionData.LastColumnNumber; j++)
                {
                    zalrator.WireInConduit.Log.WriteLine($"{i}" + "/" + $"{j}" + "/" + $"{tableSectionData.AllowOverrideCellStyle(i, j)}" + " CALL - ScheduleViewExtension.cs:Line - 411", "Teste", "NotEmpty", 411);
                }
            }
        }
    }
}
