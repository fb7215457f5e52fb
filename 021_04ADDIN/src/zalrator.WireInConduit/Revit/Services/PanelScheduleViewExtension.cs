/*
 * Extension helpers over a panel schedule view: a guarded slot move, a lock check across a range
 * of rows in one column, and a table of the circuits found in the body section, keyed by row and
 * column. RowCol is that key. As a value struct, its default equality compares Row and Col, so a
 * new RowCol with the same numbers finds an existing entry.
 */
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Services
{
    public static class PanelScheduleViewExtension
    {
        public struct RowCol
        {
            public int Row;
            public int Col;

            public override string ToString()
            {
                return $"[{Row}, {Col}]";
            }
        }

        public static bool TryMoveSlotTo(this PanelScheduleView panelScheduleView, int nRowFrom, int nColFrom, int nRowTo, int nColTo)
        {
            // Moves only when the view reports the move as allowed. Otherwise nothing changes and
            // false is returned.
            if (panelScheduleView.CanMoveSlotTo(nRowFrom, nColFrom, nRowTo, nColTo))
            {
                panelScheduleView.MoveSlotTo(nRowFrom, nColFrom, nRowTo, nColTo);
                return true;
            }
            return false;
        }

        public static bool IsSlotsLocked(this PanelScheduleView panelScheduleView, int nRowStart, int nRowEnd, int nCol)
        {
            // The range is inclusive at both ends. If nRowStart is greater than nRowEnd, no slot
            // is checked and the result is false.
            for (int i = nRowStart; i <= nRowEnd; i++)
            {
                if (panelScheduleView.IsSlotLocked(i, nCol))
                    return true;
            }
            return false;
        }

        public static Dictionary<RowCol, ElectricalSystem> GetElectricalSystemTable(this PanelScheduleView scheduleView)
        {
            var sectionData = scheduleView.GetSectionData(Autodesk.Revit.DB.SectionType.Body);
            // A one-column panel reads only the first body column. Any other configuration reads
            // the first and the last body column of each row.
            var cols = scheduleView.GetTableData().PanelConfiguration == PanelConfiguration.OneColumn ? 1 : 2;
            var startRow = sectionData.FirstRowNumber;
            var endRow = sectionData.LastRowNumber;

            var table = new Dictionary<RowCol, ElectricalSystem>();

            for (int row = startRow; row <= endRow; row++)
            {
                var col = sectionData.FirstColumnNumber;
                var electricalSystem = scheduleView.GetCircuitByCell(row, col);
                // Cells without a circuit are left out. For example, a two-column body with rows 2
                // to 4 yields between zero and six entries.
                if (electricalSystem != null)
                {
                    table.Add(new RowCol() { Row = row, Col = col }, electricalSystem);
                }

                if (cols == 2)
                {
                    col = sectionData.LastColumnNumber;
                    electricalSystem = scheduleView.GetCircuitByCell(row, col);
                    if (electricalSystem != null)
                    {
                        table.Add(new RowCol() { Row = row, Col = col }, electricalSystem);
                    }
                }
            }
            return table;
        }
    }
}
