// Part of the stand-in for Autodesk Revit: the data of a section of a table (a schedule or a panel schedule): rows and
// columns from the first row and column number, and per cell its text, style, merge, parameter, category and format.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum HorizontalAlignmentStyle { Left = 1, Center = 2, Right = 4 }
    public enum VerticalAlignmentStyle { Top = 0, Middle = 1, Bottom = 2 }
    public enum CellType { Text = 0, Parameter = 1 }

    public partial class TableCellStyle
    {
        public ElementId BorderBottomLineStyle { get; set; } = ElementId.InvalidElementId;
        public ElementId BorderLeftLineStyle { get; set; } = ElementId.InvalidElementId;
        public ElementId BorderRightLineStyle { get; set; } = ElementId.InvalidElementId;
        public ElementId BorderTopLineStyle { get; set; } = ElementId.InvalidElementId;
        public int TextSize { get; set; } = 10;
        public Color TextColor { get; set; } = new Color(0, 0, 0);
        public Color BackgroundColor { get; set; } = new Color(255, 255, 255);
        public HorizontalAlignmentStyle FontHorizontalAlignment { get; set; } = HorizontalAlignmentStyle.Left;
        public VerticalAlignmentStyle FontVerticalAlignment { get; set; } = VerticalAlignmentStyle.Middle;
    }

    public partial class TableMergedCell
    {
        public TableMergedCell() { }
        public TableMergedCell(int top, int left, int bottom, int right) { Top = top; Left = left; Bottom = bottom; Right = right; }
        public int Top { get; set; }
        public int Left { get; set; }
        public int Bottom { get; set; }
        public int Right { get; set; }
    }

    public partial class TableCellCalculatedValueData
    {
        public string Name { get; set; } = "";
    }

    public partial class TableSectionData
    {
        readonly int firstRow, firstColumn;
        int rows, columns;
        readonly Dictionary<(int, int), string> texts = new Dictionary<(int, int), string>();
        readonly Dictionary<(int, int), TableCellStyle> styles = new Dictionary<(int, int), TableCellStyle>();
        readonly Dictionary<(int, int), TableMergedCell> merged = new Dictionary<(int, int), TableMergedCell>();
        readonly Dictionary<(int, int), FormatOptions> formats = new Dictionary<(int, int), FormatOptions>();
        readonly Dictionary<int, ElementId> paramIds = new Dictionary<int, ElementId>();
        readonly Dictionary<int, ElementId> categoryIds = new Dictionary<int, ElementId>();
        readonly Dictionary<int, double> widths = new Dictionary<int, double>();
        readonly Dictionary<int, int> heights = new Dictionary<int, int>();
        TableCellStyle sectionStyle = new TableCellStyle();

        internal TableSectionData(int firstRow, int firstColumn) { this.firstRow = firstRow; this.firstColumn = firstColumn; }

        internal TableSectionData Resize(int rows, int columns) { this.rows = rows; this.columns = columns; return this; }

        public int FirstRowNumber => firstRow;
        public int LastRowNumber => firstRow + rows - 1;
        public int FirstColumnNumber => firstColumn;
        public int LastColumnNumber => firstColumn + columns - 1;
        public int NumberOfRows => rows;
        public int NumberOfColumns => columns;

        bool IsRow(int row) => row >= FirstRowNumber && row <= LastRowNumber;
        bool IsColumn(int column) => column >= FirstColumnNumber && column <= LastColumnNumber;
        void Cell(int row, int column) { if (!IsRow(row) || !IsColumn(column)) throw new Exceptions.ArgumentException("The cell is outside the section."); }

        public bool CanInsertRow(int row) => row >= FirstRowNumber && row <= LastRowNumber + 1;
        public void InsertRow(int row) { if (!CanInsertRow(row)) throw new Exceptions.ArgumentException("row"); rows++; }
        public bool CanInsertColumn(int column) => column >= FirstColumnNumber && column <= LastColumnNumber + 1;
        public void InsertColumn(int column) { if (!CanInsertColumn(column)) throw new Exceptions.ArgumentException("column"); columns++; }
        public bool CanRemoveRow(int row) => IsRow(row) && rows > 1;
        public bool CanRemoveColumn(int column) => IsColumn(column) && columns > 1;
        public void RemoveColumn(int column) { if (!CanRemoveColumn(column)) throw new Exceptions.ArgumentException("column"); columns--; }

        public double GetColumnWidth(int column) => widths.TryGetValue(column, out var w) ? w : 1.0 / 12;
        public int GetColumnWidthInPixels(int column) => (int)System.Math.Round(GetColumnWidth(column) * 12 * 96);
        public void SetColumnWidth(int column, double width) { if (!IsColumn(column)) throw new Exceptions.ArgumentException("column"); widths[column] = width; }
        public int GetRowHeightInPixels(int row) => heights.TryGetValue(row, out var h) ? h : 16;
        public void SetRowHeightInPixels(int row, int height) { if (!IsRow(row)) throw new Exceptions.ArgumentException("row"); heights[row] = height; }

        public TableCellStyle GetTableCellStyle(int row, int column) { Cell(row, column); return styles.TryGetValue((row, column), out var s) ? s : new TableCellStyle(); }
        public void SetCellStyle(int row, int column, TableCellStyle style) { Cell(row, column); styles[(row, column)] = style; }
        public void SetCellStyle(TableCellStyle style) => sectionStyle = style;
        public void ResetCellOverride(int column) { foreach (var key in new List<(int, int)>(styles.Keys)) if (key.Item2 == column) styles.Remove(key); }
        public CellType GetCellType(int row, int column) { Cell(row, column); return paramIds.ContainsKey(column) ? CellType.Parameter : CellType.Text; }
        public TableMergedCell GetMergedCell(int row, int column) { Cell(row, column); return merged.TryGetValue((row, column), out var m) ? m : new TableMergedCell(row, column, row, column); }
        public void SetMergedCell(int row, int column, TableMergedCell mergedCell) { Cell(row, column); merged[(row, column)] = mergedCell; }
        public void SetCellText(int row, int column, string text) { Cell(row, column); texts[(row, column)] = text; }
        public void RefreshData() { }

        public ElementId GetCellParamId(int column) => paramIds.TryGetValue(column, out var id) ? id : ElementId.InvalidElementId;
        public ElementId GetCellCategoryId(int column) => categoryIds.TryGetValue(column, out var id) ? id : ElementId.InvalidElementId;
        public void SetCellParamIdAndCategoryId(int column, ElementId paramId, ElementId categoryId)
        {
            if (!IsColumn(column)) throw new Exceptions.ArgumentException("column");
            paramIds[column] = paramId;
            categoryIds[column] = categoryId ?? ElementId.InvalidElementId;
        }
        public TableCellCalculatedValueData GetCellCalculatedValue(int column) => new TableCellCalculatedValueData();
        public bool IsCellFormattable(int row, int column) => IsRow(row) && IsColumn(column) && paramIds.ContainsKey(column);
        public FormatOptions GetCellFormatOptions(int column, Document document) => GetCellFormatOptions(FirstRowNumber, column, document);
        public FormatOptions GetCellFormatOptions(int row, int column, Document document) => formats.TryGetValue((row, column), out var f) ? f : new FormatOptions();
        public void SetCellFormatOptions(int row, int column, FormatOptions options) { if (!IsCellFormattable(row, column)) throw new Exceptions.InvalidOperationException("The cell is not formattable."); formats[(row, column)] = options; }
    }
}
