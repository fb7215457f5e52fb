/*
 * Draws per-circuit wiring diagrams as detail items in a view, on a grid whose cell is Step (4 mm
 * on paper) times the view scale, with rows growing downward. Create walks the document's
 * electrical systems in start-slot order. For each system it places a Di block at the row's left
 * and an Out block five steps to the right. It then hands the placed family instances to
 * DiagramController to fill in their parameters. CreateDi, CreateDr and CreateOut each commit
 * their own transaction and place a detail-component family named familyName plus a suffix.
 * Conductor lines get one of five colored detail line styles built through GetLineStyle.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions;
using zalrator.WireInConduit.Extensions.Electricals;
using zalrator.WireInConduit.Revit.Extensions;

namespace zalrator.WireInConduit.Revit.Core.Diagram
{
    internal class Diagram3Design
    {
        // Variable
        public static double Height = UtilDouble.MmToFoot(16);
        public static double Width = UtilDouble.MmToFoot(20);
        static double Step = UtilDouble.MmToFoot(4);
        static XYZ X = XYZ.BasisX;
        /// <summary>
        /// Negative BasisY, so higher row numbers move down the view.
        /// </summary>
        static XYZ Y = -XYZ.BasisY;

        /// <summary>
        /// The trailing space is part of the prefix, so the Di block's family must be named
        /// "WireInConduit Diagram3 Di".
        /// </summary>
        public static string familyName = "WireInConduit Diagram3 ";


        /// <summary>
        /// Converts grid cells to a paper offset: GetStep(2, 3) is 8 mm right and 12 mm down.
        /// </summary>
        private XYZ GetStep(int x, int y)
        {
            return Step * x * X + Step * y * Y;
        }

        /// <summary>
        /// At view scale 100, GetStep(view, 5, 0) is 20 mm × 100 = 2000 mm to the right, which is
        /// where Create puts the Out block.
        /// </summary>
        private XYZ GetStep(View view, int x, int y)
        {
            return GetStep(x, y) * view.Scale;
        }

        private GraphicsStyle GetLineStyleA(Document document)
        {
            var color = new Color(00, 00, 00);
            return GetLineStyle(document, "A", color);
        }
        private GraphicsStyle GetLineStyleB(Document document)
        {
            var color = new Color(255, 0, 0);
            return GetLineStyle(document, "B", color);
        }
        private GraphicsStyle GetLineStyleC(Document document)
        {
            var color = new Color(128, 128, 128);
            return GetLineStyle(document, "C", color);
        }
        private GraphicsStyle GetLineStyleG(Document document)
        {
            var color = new Color(000, 196, 000);
            return GetLineStyle(document, "G", color);
        }
        private GraphicsStyle GetLineStyleN(Document document)
        {
            var color = new Color(00, 00, 255);
            return GetLineStyle(document, "N", color);
        }

        /// <summary>
        /// Every GetLineStyleX call comes through here, so the five styles share pen weight 2 and
        /// the "WireInConduit Diagram {subName} Line" naming and differ only in color.
        /// </summary>
        private GraphicsStyle GetLineStyle(Document document, string subName, Color color)
        {
            var name = $"WireInConduit Diagram {subName} Line";
            var weight = 2;
            return LineStyleController.CreateDetailLineStyle(document, name, weight, color, null);
        }
        public static string diagramNameHidden = "WireInConduit Diagram Hidden";
        public static string diagramNameLine = "WireInConduit Diagram Line";

        /// <summary>
        /// Draws a one-foot sample line for each style, one scaled step apart, each in its own
        /// transaction inside a group that Assimilate merges into a single undo entry.
        /// </summary>
        public void CreateLine(Document document, View view)
        {
            var point = XYZ.Zero;
            var endPoint = XYZ.BasisX;

            // This uses +BasisY, unlike GetStep, so the sample lines stack upward from the origin.
            var pointStep = Step * view.Scale * XYZ.BasisY;

            var styleList = new[]
            {
                GetLineStyleA(document),
                GetLineStyleB(document),
                GetLineStyleC(document),
                GetLineStyleN(document),
                GetLineStyleG(document),
            };

            using TransactionGroup transactionGroup = new TransactionGroup(document);
            transactionGroup.Start("TransactionName");
            foreach (var graphicsStyle in styleList)
            {
                using Transaction transaction = new Transaction(document);
                transaction.Start(graphicsStyle.GetType().Name);

                var detailCurve = document.Create.NewDetailCurve(view, UtilCurve.CreateCurve(point, endPoint));

                point = point + pointStep;
                endPoint = endPoint + pointStep;

                detailCurve.LineStyle = graphicsStyle;

                transaction.Commit();
            }
            transactionGroup.Assimilate();
        }

        /// <summary>
        /// Draws two one-step curves from grid cell (0,0) to (0,1) in one transaction, the first
        /// with style A and the second with style B.
        /// </summary>
        public void CreateVerticalLine(Document document, View view, XYZ point, bool phaseA, bool phaseB, bool phaseC, bool neutral, bool ground)
        {
            var x = 0;
            var y = 0;

            using Transaction transaction = new Transaction(document);
            transaction.Start("TransactionName");
            NewDetailCurve(document, view, GetStep(view, x, y), GetStep(view, x, y + 1), GetLineStyleA(document));
            NewDetailCurve(document, view, GetStep(view, x, y), GetStep(view, x, y + 1), GetLineStyleB(document));
            transaction.Commit();
        }

        /// <summary>
        /// Opens no transaction itself, because CreateDi and CreateOut each commit their own.
        /// </summary>
        public void Create(Document document, View view, XYZ point)
        {
            var scale = view.Scale;
            var width = Width * scale * XYZ.BasisX;

            var x = 0;
            var y = 0;
            var electricalSystems = document.GetElectricalSystem().OrderBy(e => e.StartSlot);
            var diagramController = new DiagramController(null);
            foreach (var electricalSystem in electricalSystems)
            {
                var phaseA = electricalSystem.HotConductorsNumber;
                var neutral = electricalSystem.GetNeutralConductorsNumber();
                // Counts at most one ground row.
                var ground = electricalSystem.HasGroundParameter() ? 1 : 0;

                var elements1 = CreateDi(document, view, point + GetStep(view, x + 0, y), phaseA, neutral, ground);
                var elements2 = CreateOut(document, view, point + GetStep(view, x + 5, y), phaseA, neutral, ground);

                // Connector
                diagramController.UpdateElementParameters(elements1.Where(e => e is FamilyInstance).Cast<FamilyInstance>().ToList(), electricalSystem);
                // Only family instances are passed on: detail curves are filtered out, and so is a
                // null left when a family was not found.
                diagramController.UpdateElementParameters(elements2.Where(e => e is FamilyInstance).Cast<FamilyInstance>().ToList(), electricalSystem);

                // The next row starts below this system's conductors plus two spare steps; for
                // example, 3 hot, 1 neutral and 1 ground advance y by 7, which is 28 mm on paper.
                y += phaseA + neutral + ground + 2;
            }
        }

        public IList<Element> CreateDi(Document document, View view, XYZ point, int phases = 3, int neutral = 1, int ground = 1)
        {
            var list = new List<Element>();

            var scale = view.Scale;
            var height = Height * scale;
            var stepy = Step * scale;
            var width = Width * scale;

            var start = point;
            var end = point + width * XYZ.BasisX;
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("TransactionName");

                var familyInstance = CreateFamilyInstance(document, view, $"{familyName}Di", point);
                list.Add(familyInstance);

                var parameter = familyInstance?.LookupParameter("Number of Poles");
                if (parameter != null)
                {
                    parameter.Set(phases);
                }

                for (int i = 0; i < phases; i++)
                {
                    start += -stepy * XYZ.BasisY;
                    end += -stepy * XYZ.BasisY;
                }

                // With no neutral, the cursor does not advance, so the ground line takes the
                // neutral's row.
                if (neutral > 0)
                {
                    var neutralCurve = NewDetailCurve(document, view, start, end, GetLineStyleN(document));
                    list.Add(neutralCurve);
                    start += -stepy * XYZ.BasisY;
                    end += -stepy * XYZ.BasisY;
                }

                if (ground > 0)
                {
                    var groundCurve = NewDetailCurve(document, view, start, end, GetLineStyleG(document));
                    list.Add(groundCurve);
                }

                transaction.Commit();
            }
            return list;
        }

        /// <summary>
        /// Works like CreateDi, but the neutral counts as a pole: RI_DR_Poles gets phases +
        /// neutral, no neutral line is drawn, and the ground line sits phases + neutral steps below
        /// point.
        /// </summary>
        public IList<Element> CreateDr(Document document, View view, XYZ point, int phases = 3, int neutral = 1, int ground = 1)
        {
            var list = new List<Element>();

            var scale = view.Scale;
            var height = Height * scale;
            var stepy = Step * scale;
            var width = Width * scale;

            var start = point;
            var end = point + width * XYZ.BasisX;
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("TransactionName");

                var familyInstance = CreateFamilyInstance(document, view, $"{familyName}Dr", point);
                list.Add(familyInstance);

                var parameter = familyInstance?.LookupParameter("RI_DR_Poles");
                if (parameter != null)
                {
                    parameter.Set(phases + neutral);
                }

                for (int i = 0; i < phases + neutral; i++)
                {
                    start += -stepy * XYZ.BasisY;
                    end += -stepy * XYZ.BasisY;
                }

                if (ground > 0)
                {
                    var groundCurve = NewDetailCurve(document, view, start, end, GetLineStyleG(document));
                    list.Add(groundCurve);
                }

                transaction.Commit();
            }
            return list;
        }

        public IList<Element> CreateOut(Document document, View view, XYZ point, int phases = 3, int neutral = 1, int ground = 1)
        {
            var list = new List<Element>();

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("TransactionName");

                var familyInstance = CreateFamilyInstance(document, view, $"{familyName}Out", point);
                list.Add(familyInstance);


                transaction.Commit();
            }
            return list;
        }

        private DetailCurve NewDetailCurve(Document document, View view, XYZ endpoint1, XYZ endpoint2, GraphicsStyle graphicsStyle = null)
        {
            var detailCurve = document.Create.NewDetailCurve(view, Line.CreateBound(endpoint1, endpoint2));
            if (graphicsStyle != null)
                detailCurve.LineStyle = graphicsStyle;
            return detailCurve;
        }

        private DetailCurve NewDetailCircle(Document document, View view, XYZ center, double radius, GraphicsStyle graphicsStyle = null)
        {
            var detailCurve = document.Create.NewDetailCurve(view, Arc.Create(center, radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY));
            if (graphicsStyle != null)
                detailCurve.LineStyle = graphicsStyle;
            return detailCurve;
        }

        /// <summary>
        /// Returns null when no detail-component family with exactly this name exists or when it
        /// has no types, so callers must handle a null instance.
        /// </summary>
        private FamilyInstance CreateFamilyInstance(Document document, View view, string name, XYZ point)
        {
            FamilyInstance familyInstance = null;

            var scale = view.Scale;
            var height = Height * scale;
            var width = Width * scale;

            var family = document.GetFamily(BuiltInCategory.OST_DetailComponents, name);
            if (family == null)
                return null;

            var familySymbolId = family.GetFamilySymbolIds().FirstOrDefault();
            if (familySymbolId == null)
                return null;

            var familySymbol = document.GetElement(familySymbolId) as FamilySymbol;
            if (familySymbol != null)
            {
                var boundingBox = familySymbol.get_BoundingBox(null);
                // Compares the symbol's X extent with 10 mm; wide symbols are inserted half the
                // scaled width further right, which is 1000 mm at scale 100.
                var track = (boundingBox.Max - boundingBox.Min).X >= Width / 2;
                if (track)
                {
                    point = point + width / 2 * XYZ.BasisX;
                }

                // NewFamilyInstance needs an active type, and activation runs inside the caller's
                // open transaction.
                if (!familySymbol.IsActive)
                    familySymbol.Activate();

                // Placing the instance with a view makes it a view-specific detail item.
                familyInstance = document.Create.NewFamilyInstance(point, familySymbol, view);

                if (track)
                {
                    point = point + width / 2 * XYZ.BasisX;
                }
            }

            return familyInstance;
        }
    }
}
