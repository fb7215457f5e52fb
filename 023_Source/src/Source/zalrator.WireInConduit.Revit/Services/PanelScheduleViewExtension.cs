/*
 * Extension methods over a Revit PanelScheduleView. They wrap a slot move so it is tried only when
 * Revit reports it as allowed, test whether any slot in a column range is locked, and build a map
 * from body cells to the circuits in them. The map builder reads the bounds of the Body section
 * and always probes its first column. For any layout other than one column, it also probes the
 * last column.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Services
{
    public static class PanelScheduleViewExtension
    {
        /// <summary>
        /// Checks CanMoveSlotTo before calling MoveSlotTo, so a move that Revit would reject is
        /// never attempted; the view changes only when this returns true.
        /// </summary>
        public static bool TryMoveSlotTo(this PanelScheduleView panelScheduleView, int nRowFrom, int nColFrom, int nRowTo, int nColTo)
        {
            if (panelScheduleView.CanMoveSlotTo(nRowFrom, nColFrom, nRowTo, nColTo))
            {
                panelScheduleView.MoveSlotTo(nRowFrom, nColFrom, nRowTo, nColTo);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The row range is inclusive and the scan stops at the first locked slot. For example,
        /// rows 2..4 in column 1 return true if row 3 is locked. If nRowStart is greater than
        /// nRowEnd, no row is tested and the result is false.
        /// </summary>
        public static bool IsSlotsLocked(this PanelScheduleView panelScheduleView, int nRowStart, int nRowEnd, int nCol)
        {
            for (int row = nRowStart; row <= nRowEnd; row++)
            {
                if (panelScheduleView.IsSlotLocked(row, nCol))
                    return true;
            }
            return false;
        }


        public static Dictionary<RowCol, ElectricalSystem> GetElectricalSystemTable(this PanelScheduleView scheduleView)
        {
            var bodyData = scheduleView.GetSectionData(SectionType.Body);

            // Every configuration other than OneColumn is treated as two columns, so both outer
            // body columns are read.
            var panelConfiguration = scheduleView.GetTableData().PanelConfiguration == PanelConfiguration.OneColumn ? 1 : 2;

            var firstRow = bodyData.FirstRowNumber;
            var lastRow = bodyData.LastRowNumber;

            var result = new Dictionary<RowCol, ElectricalSystem>();

            for (int r = firstRow; r <= lastRow; r++)
            {
                // In one-column layouts only this first body column holds circuits, so it is the
                // only cell read for the row.
                int col = bodyData.FirstColumnNumber;
                ElectricalSystem circuit = scheduleView.GetCircuitByCell(r, col);
                if (circuit != null)
                {
                    result.Add(new RowCol { Row = r, Col = col }, circuit);
                }

                if (panelConfiguration == 2)
                {
                    col = bodyData.LastColumnNumber;
                    circuit = scheduleView.GetCircuitByCell(r, col);
                    if (circuit != null)
                    {
                        result.Add(new RowCol { Row = r, Col = col }, circuit);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Used as a dictionary key. As a struct its default equality compares Row and Col, and
        /// ToString gives "3-1" for row 3, column 1.
        /// </summary>
        public struct RowCol
        {
            public int Row;
            public int Col;

            public override string ToString()
            {
                return $"{Row}-{Col}";
            }
        }

    }
}
