/*
 * Entry points for the wire commands on a project document. Both public methods skip family
 * documents, stop when Api.CheckIsNotFull is true and call EnsureElectricalEnabled before doing
 * any work. Execute, timed through Log, loads the document's SuperWires. It then adds tags for the
 * current selection, or shows a shared colour view model when nothing is selected. ExecuteLength
 * loads the same SuperWires, then runs the length pass and the parameter calculation on them in
 * that order.
 */
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Models;
using zalrator.WireInConduit.Revit.Core.Data;
using zalrator.WireInConduit.Revit.Services;
using zalrator.WireInConduit.Revit.Views;
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.WireInConduit
{
    internal class WireInGrid
    {
        UIApplication uiapp;
        public WireInGrid(UIApplication _uiapp)
        {
            this.uiapp = _uiapp;
        }

        public void Execute()
        {
            Document document = uiapp.ActiveUIDocument.Document;
            if (document.IsFamilyDocument) return;
            if (Api.CheckIsNotFull) return;
            document.EnsureElectricalEnabled();
            // TimeStart and TimeShow bracket the whole automagic call, so the reported time covers
            // either branch.
            Log.TimeStart();
            DoSuperWireAutomagic();
            Log.TimeShow("Automagic:\t ");
        }

        public void ExecuteLength()
        {
            Document document = uiapp.ActiveUIDocument.Document;
            if (document.IsFamilyDocument) return;
            if (Api.CheckIsNotFull) return;
            if (document.IsFamilyDocument) return;
            document.EnsureElectricalEnabled();
            DoSuperWireAutomagicLength();
        }

        private void DoSuperWireAutomagic()
        {
            Document document = uiapp.ActiveUIDocument.Document;
            // GetSuperWires is reached only after CheckSuperWires passes for this document.
            if (!SuperStatic.CheckSuperWires(document)) return;
            SuperWires superWires = SuperStatic.GetSuperWires(document);

            // Any selected element sends the call to tagging, and the return keeps the view from
            // also opening.
            if (uiapp.ActiveUIDocument.Selection.GetElementIds().Any())
            {
                var inConduit = new DataInConduit(uiapp);
                inConduit.ExecuteAddTags(superWires);
                return;
            }

            // The view model is static, so every WireInGrid instance shows the same object.
            WireComboBoxColorViewModel.Show(uiapp);
        }

        public static WireComboBoxColorView wireComboBoxColorView { get; set; }
        private static WireComboBoxColorViewModel WireComboBoxColorViewModel = new WireComboBoxColorViewModel();

        [Obsolete]
        private void RouteUpdateShow(WireComboBoxColorView wireComboBoxColorView, SuperWires superWires)
        {
            // The callback runs through RevitTask.Run; when UpdateSuperWire reports a change, the
            // view's selection is moved to the super wire with the same circuit id and type.
            zalrator.Revit.Async.RevitTask.Run((UIApplication uiapp) =>
            {
                var selected = wireComboBoxColorView.WireViewModel.ElementSelected;
                if (superWires.UpdateSuperWire(selected))
                {
                    var super = superWires.SuperWireCollection.FirstOrDefault(e => e.Circuit.Id == selected.Circuit.Id && e.Type == selected.Type);
                    if (super != null)
                    {
                        wireComboBoxColorView.WireViewModel.ElementSelected = super;
                    }
                }
            });

        }

        private void DoSuperWireAutomagicLength()
        {
            Document document = uiapp.ActiveUIDocument.Document;
            if (!SuperStatic.CheckSuperWires(document)) return;
            SuperWires superWires = SuperStatic.GetSuperWires(document);

            // Lengths are handled first, then parameters are calculated on the same SuperWires
            // instance.
            var wireInLength = new WireInLength(uiapp);
            wireInLength.WireLengthComFioSuperWires(superWires);

            var wireInParameter = new WireInParameter();
            wireInParameter.WireCalculateParameters(superWires);
        }
    }
}
