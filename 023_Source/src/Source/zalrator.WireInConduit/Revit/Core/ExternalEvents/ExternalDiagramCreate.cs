/*
 * Handles an external event: it takes the active document and the stored element ids and passes
 * them to CircuitParameterUpdater.UpdateEquipmentCircuits.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using CircuitParameterHelpers;
using Resources;
using zalrator.WireInConduit.Revit.Core.ExternalEvents.Base;
using System;

namespace zalrator.WireInConduit.Revit.Core.ExternalEvents
{
    public class ExternalDiagramCreate : ExternalEventBaseElementIds
    {
        #region Execute

        public override void Execute()
        {
            try
            {
                var uiapp = GetUIApplication();
                var doc = uiapp.ActiveUIDocument.Document;

                new CircuitParameterUpdater(uiapp).UpdateEquipmentCircuits(doc, GetElementIds());
            }
            catch (Exception exception)
            {
                // The exception is swallowed after being logged twice, first as full exception
                // text and then as its message alone, with a table string used when the message is
                // null.
                Log.WriteLine($"{exception}", StringTable.Text57(), StringTable.StringAt903(), 20);
                Log.WriteLine(exception.Message ?? StringTable.Text9(), StringTable.Text57(), StringTable.StringAt903(), 21);
            }
        }

        #endregion
    }
}
