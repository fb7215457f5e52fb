/*
 * Runs commands on the elements in the current selection. Execute, ExecuteUp and ExecuteDown
 * return early for family documents and when LicenseChecker reports no license, and otherwise call
 * the private Execute. That method groups the selected elements by their first connected element
 * and picks the next larger or smaller conduit diameter for each group. ConduitAligner then aligns
 * each group, all inside one transaction group. ExecuteAngle changes nothing and logs conduits and
 * family instances whose direction components pass IsNearZero at 0.001 but fail it at 1e-09.
 */
using zalrator.Revit.UI;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Linq;
using CircuitParameterHelpers;
using App.ConnectorTools;
using zalrator.WireInConduit;
using Resources;

namespace zalrator.WireInConduit.Conduits
{
    public class ConduitExecute : AppApplicationCommand
    {
        public ConduitExecute(Autodesk.Revit.UI.UIApplication _uiapp) : base(_uiapp) { }

        /// <summary>
        /// Execute and ExecuteDown both pass false, so they behave the same.
        /// </summary>
        public void Execute()
        {
            if (GetDocument().IsFamilyDocument) return;
            if (LicenseChecker.IsUnlicensed())
                return;
            Execute(false);
        }

        public void ExecuteUp()
        {
            if (GetDocument().IsFamilyDocument) return;
            if (LicenseChecker.IsUnlicensed())
                return;
            Execute(true);
        }

        public void ExecuteDown()
        {
            if (GetDocument().IsFamilyDocument) return;
            if (LicenseChecker.IsUnlicensed())
                return;
            Execute(false);
        }

        public void ExecuteAngle()
        {
            Document document = GetDocument();

            List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();

            foreach (var id in GetSelection().GetElementIds())
            {
                var element = document.GetElement(id);
                elements.Add(element);
            }

            if (!elements.Any()) return;

            foreach (var element in elements)
            {
                if (element is Conduit conduit)
                {
                    if(conduit.Location is LocationCurve locationCurve)
                    {
                        var curve = locationCurve.Curve;
                        var ps = curve.GetEndPoint(0);
                        var pe = curve.GetEndPoint(1);
                        // Unit vector pointing from the curve's end point back to its start point.
                        var orientation = (ps - pe).Normalize();
                        bool buggy = false;
                        // A component is flagged when IsNearZero accepts it at tolerance 0.001 but
                        // rejects it at 1e-09. If IsNearZero compares magnitude with the
                        // tolerance, a component of 0.0004 is flagged and an exact 0 is not.
                        if (UnitConversion.IsNearZero(orientation.X, .001) && !UnitConversion.IsNearZero(orientation.X, 1e-09)) buggy = true;
                        if (UnitConversion.IsNearZero(orientation.Y, .001) && !UnitConversion.IsNearZero(orientation.Y, 1e-09)) buggy = true;
                        if (UnitConversion.IsNearZero(orientation.Z, .001) && !UnitConversion.IsNearZero(orientation.Z, 1e-09)) buggy = true;
                        if (buggy)
                        {   
                            Log.WriteLine(element.Id + StringTable.Text30() + orientation, StringTable.Text728(), StringTable.Text729(), 117);
                        }
                    }
                }

                if (element is FamilyInstance instance)
                {
                    // Family instances are checked the same way on their facing orientation, and
                    // their log line has an extra prefix before the id.
                    var orientation = instance.FacingOrientation.Normalize();
                    bool buggy = false;
                    if (UnitConversion.IsNearZero(orientation.X, .001) && !UnitConversion.IsNearZero(orientation.X, 1e-09)) buggy = true;
                    if (UnitConversion.IsNearZero(orientation.Y, .001) && !UnitConversion.IsNearZero(orientation.Y, 1e-09)) buggy = true;
                    if (UnitConversion.IsNearZero(orientation.Z, .001) && !UnitConversion.IsNearZero(orientation.Z, 1e-09)) buggy = true;
                    if (buggy)
                    {
                        Log.WriteLine(StringTable.Text121() + element.Id + StringTable.Text30() + orientation, StringTable.Text728(), StringTable.Text729(), 136);
                    }
                }
            }
        }

        private void Execute(bool Up = false)
        {
            Document document = GetDocument();

            List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();

            foreach (var id in GetSelection().GetElementIds())
            {
                var element = document.GetElement(id);
                // Only elements that pass CategoryChecks.IsCategoryOne are collected, and an empty
                // result ends the command before any transaction starts.
                if (CategoryChecks.IsCategoryOne(element))
                {
                    elements.Add(element);
                }
            }

            if (!elements.Any()) return;

            var sketchRoom = new ConduitAligner(document);
            // Each selected element needs at least one connected element, since First throws on an
            // empty sequence. Selected elements that share the same first connected element end up
            // in one group.
            var elementsById = elements.GroupBy(e => sketchRoom.GetConnectedElements(e).First().Id)
                .ToDictionary(d => d.Key, d => d.ToList());

            var transactionGroup = new TransactionGroup(document);
            // The group is named after the command class, and Assimilate at the end merges the
            // inner transactions into a single undo step.
            transactionGroup.Start(this.GetType().Name);
            var height = 0.0;
            foreach (var item in elementsById)
            {
                // Only the group's first element is checked: when it is not a Conduit the whole
                // group is skipped, and when it is, its diameter decides the target for every
                // member.
                var conduit = item.Value.First() as Conduit;
                if (conduit != null)
                {
                    if (Up)
                        height = ConduitExtensions.GetNextLargerConduitDiameter(conduit);
                    else
                        height = ConduitExtensions.GetNextSmallerConduitDiameter(conduit);

                    // height holds the next larger or smaller conduit diameter, and AlignElements
                    // receives it for the whole group.
                    sketchRoom.AlignElements(item.Value, height);
                }
            }

            transactionGroup.Assimilate();
        }
    }
}
