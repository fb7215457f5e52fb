/*
 * Resizes the conduits in the current selection one step up or down, and logs selected conduits
 * and family instances whose direction lies close to an axis. The three resize entry points skip
 * family documents and return when Api.CheckIsNotFull is true. They then call ChangeConduits,
 * which keeps only conduit-category elements and groups them by the first element
 * ConduitModify.SelectRun returns for each. It picks a new diameter from the first conduit of each
 * group and passes the whole group to ConduitModify.ChangeSize inside one transaction group.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Conduits
{
    public class ConduitExecute : AppApplicationCommand
    {
        public ConduitExecute(UIApplication _uiapp) : base(_uiapp)
        {
        }

        public void Execute()
        {
            if (GetDocument().IsFamilyDocument)
                return;
            if (Api.CheckIsNotFull)
                return;

            // With no argument upDown defaults to false, so this entry point does the same as
            // ExecuteDown.
            ChangeConduits();
        }

        public void ExecuteUp()
        {
            if (GetDocument().IsFamilyDocument)
                return;
            if (Api.CheckIsNotFull)
                return;

            ChangeConduits(upDown: true);
        }

        public void ExecuteDown()
        {
            if (GetDocument().IsFamilyDocument)
                return;
            if (Api.CheckIsNotFull)
                return;

            ChangeConduits(upDown: false);
        }

        public void ExecuteAngle()
        {
            var document = GetDocument();

            var elements = new List<Element>();
            foreach (var id in GetSelection().GetElementIds())
            {
                var element = document.GetElement(id);
                elements.Add(element);
            }

            if (!elements.Any())
                return;

            foreach (var element in elements)
            {
                if (element is Conduit conduit)
                {
                    if (conduit.Location is LocationCurve locationCurve)
                    {
                        var line = locationCurve.Curve;
                        var p1 = line.GetEndPoint(0);
                        var p2 = line.GetEndPoint(1);
                        // The vector runs from the end point to the start point; its sign does not
                        // matter to the near-zero tests below.
                        var direction = (p1 - p2).Normalize();

                        // A component is flagged when it is within 0.001 of zero yet not zero
                        // under the default IsAlmostZero tolerance, e.g. X = 0.0005 is logged
                        // while an exact 0 is not; each element is logged at most once however
                        // many components match.
                        bool round = false;
                        if (direction.X.IsAlmostZero(0.001) && !direction.X.IsAlmostZero())
                            round = true;
                        if (direction.Y.IsAlmostZero(0.001) && !direction.Y.IsAlmostZero())
                            round = true;
                        if (direction.Z.IsAlmostZero(0.001) && !direction.Z.IsAlmostZero())
                            round = true;

                        if (round)
                            Log.WriteLine($"{element.Id} {direction}");
                    }
                }
                if (element is FamilyInstance familyInstance)
                {
                    // Family instances are tested on their facing orientation, since they have no
                    // location curve to take a direction from.
                    var direction = familyInstance.FacingOrientation.Normalize();

                    bool round = false;
                    if (direction.X.IsAlmostZero(0.001) && !direction.X.IsAlmostZero())
                        round = true;
                    if (direction.Y.IsAlmostZero(0.001) && !direction.Y.IsAlmostZero())
                        round = true;
                    if (direction.Z.IsAlmostZero(0.001) && !direction.Z.IsAlmostZero())
                        round = true;

                    if (round)
                        Log.WriteLine($"Family {element.Id} {direction}");
                }
            }
        }

        private void ChangeConduits(bool upDown = false)
        {
            var document = GetDocument();

            var elements = new List<Element>();
            foreach (var id in GetSelection().GetElementIds())
            {
                var element = document.GetElement(id);
                if (element.IsCategoryConduit())
                    elements.Add(element);
            }

            if (!elements.Any())
                return;

            var conduitModify = new ConduitModify(document);
            // Each key is the Id of the first element SelectRun returns for a selected conduit, so
            // selected elements sharing that first element land in one group and are resized
            // together.
            var dict = elements.GroupBy(e => conduitModify.SelectRun(e).First().Id)
                .ToDictionary(e => e.Key, f => f.ToList());

            // The group collects the transactions opened under it, and Assimilate at the end
            // merges them into a single undo entry named after this class.
            TransactionGroup transactionGroup = new TransactionGroup(document);
            transactionGroup.Start(GetType().Name);

            double diameter = 0;
            foreach (var item in dict)
            {
                var element = item.Value.First();
                // Only the first element of a group decides the diameter, and a group whose first
                // element is not a Conduit is left unchanged.
                if (element is Conduit conduit)
                {
                    if (upDown)
                        diameter = conduit.GetConduitDiameterUp();
                    else
                        diameter = conduit.GetConduitDiameterDown();
                    conduitModify.ChangeSize(item.Value, diameter);
                }
            }

            transactionGroup.Assimilate();
        }
    }
}
