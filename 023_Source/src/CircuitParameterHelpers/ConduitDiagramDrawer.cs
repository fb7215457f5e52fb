/*
 * Draws a circuit diagram into a Revit view from generic annotation family instances and coloured
 * detail lines laid out on a grid. DrawElectricalSystems walks the wire electrical systems in
 * StartSlot order, places a conductor symbol and a header symbol for each one, fills their
 * parameters through CircuitParameterUpdater, then moves the next system further down the grid.
 * Grid offsets are multiplied by the view scale, so the drawing keeps the same printed size at any
 * scale. Line styles are looked up or created by name on every call. Each Create method opens and
 * commits its own Transaction, so callers must invoke them while no other transaction is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using App.ConnectorTools;
using Resources;
using zalrator.WireInConduit.Revit.Extensions;

namespace CircuitParameterHelpers;

internal class ConduitDiagramDrawer
{
    public static double ReferenceHeight = UnitConversion.ToFeet(16);
    public static double ColumnWidth = UnitConversion.ToFeet(20);
    private static double GridSpacing = UnitConversion.ToFeet(4);
    /// <summary>
    /// Columns advance along +X and rows advance downward along -Y in view coordinates.
    /// </summary>
    private static XYZ GridRight = XYZ.BasisX;
    private static XYZ GridDown = -XYZ.BasisY;

    public static string FamilyNamePrefix = StringTable.Ef();
    public static string DetailFamilyName = StringTable.EG();
    public static string SymbolFamilyName = StringTable.Eg();

    /// <summary>
    /// Worked example: column 2, row 3 gives (2 * GridSpacing, -3 * GridSpacing, 0).
    /// </summary>
    private XYZ GetGridPoint(int column, int row)
    {
        return GridSpacing * column * GridRight + GridSpacing * row * GridDown;
    }

    /// <summary>
    /// Multiplying by view.Scale turns the printed grid offset into a model distance; at scale 48
    /// each grid step is 48 times GridSpacing.
    /// </summary>
    private XYZ GetGridPoint(View view, int column, int row)
    {
        return GetGridPoint(column, row) * view.Scale;
    }

    private GraphicsStyle GetBlackLineStyle(Document document)
    {
        return GetLineStyle(document, StringTable.Text135(), new Color(0, 0, 0));
    }
    private GraphicsStyle GetRedLineStyle(Document document)
    {
        return GetLineStyle(document, StringTable.Text136(), new Color(255, 0, 0));
    }
    private GraphicsStyle GetGrayLineStyle(Document document)
    {
        return GetLineStyle(document, StringTable.Text110(), new Color(128, 128, 128));
    }
    private GraphicsStyle GetGreenLineStyle(Document document)
    {
        return GetLineStyle(document, StringTable.Eb(), new Color(0, 196, 0));
    }
    private GraphicsStyle GetBlueLineStyle(Document document)
    {
        return GetLineStyle(document, StringTable.Text112(), new Color(0, 0, 255));
    }
    /// <summary>
    /// The requested name is placed between two fixed strings, so each colour maps to a single
    /// named style that is reused once it exists.
    /// </summary>
    private GraphicsStyle GetLineStyle(Document document, string name, Color color)
    {
        string styleName = StringTable.EC() + name + StringTable.Ec();
        return LineStyleCommand.GetOrCreateGraphicsStyle(document, styleName, 2, color, null);
    }

    /// <summary>
    /// Draws one short line per style, stacked upward, so the five colours can be compared.
    /// </summary>
    public void DrawStyleSamples(Document document, View view)
    {
        XYZ start = XYZ.Zero;
        XYZ end = XYZ.BasisX;
        XYZ offset = GridSpacing * view.Scale * XYZ.BasisY;

        GraphicsStyle[] styles = new GraphicsStyle[] {
            GetBlackLineStyle(document),
            GetRedLineStyle(document),
            GetGrayLineStyle(document),
            GetBlueLineStyle(document),
            GetGreenLineStyle(document),
        };

        using TransactionGroup group = new TransactionGroup(document);
        group.Start(StringTable.Text312());
        foreach (var style in styles)
        {
            using Transaction transaction = new(document);
            transaction.Start(style.GetType().Name);
            DetailCurve detailCurve = document.Create.NewDetailCurve(view, CurveGeometry.CreateLine(start, end));
            // The offset is added after the curve is created, so the first sample starts at the
            // origin.
            start += offset;
            end += offset;
            detailCurve.LineStyle = style;
            transaction.Commit();
        }
        // Assimilate merges the per-style transactions into a single undo step.
        group.Assimilate();
    }
    public void DrawDividerLines(Document document, View view, XYZ origin, bool first, bool second, bool third, bool fourth, bool fifth)
    {
        int column = 0;
        int row = 0;
        using Transaction transaction = new(document);
        transaction.Start(StringTable.Text312());
        // Both segments run from grid point (0,0) to one row below it in the view.
        CreateDetailLine(document, view, GetGridPoint(view, column, row), GetGridPoint(view, column, row + 1), GetBlackLineStyle(document));
        CreateDetailLine(document, view, GetGridPoint(view, column, row), GetGridPoint(view, column, row + 1), GetRedLineStyle(document));
        transaction.Commit();
    }

    public void DrawElectricalSystems(Document document, View view, XYZ origin)
    {
        int column = 0;
        int row = 0;

        // Sorting by StartSlot lists the circuits top to bottom in panel slot order.
        var systems = ElectricalSystemExtensions.GetWireElectricalSystems(document).OrderBy(system => system.StartSlot);
        CircuitParameterUpdater updater = new(null);
        foreach (ElectricalSystem system in systems)
        {
            int hotCount = system.HotConductorsNumber;
            int neutralCount = system.GetNeutralConductorsNumber();
            // Ground contributes at most one row, whatever the system holds.
            int groundCount = system.HasGroundParameter() ? 1 : 0;

            // The header symbol goes five columns to the right of the conductor symbol, in the
            // same row.
            var conductorElements = CreateConductorSymbols(document, view, origin + GetGridPoint(view, column, row), hotCount, neutralCount, groundCount);
            var headerElements = CreateHeaderSymbol(document, view, origin + GetGridPoint(view, column + 5, row), hotCount, neutralCount, groundCount);
            // The type filter passes only placed instances, so detail lines and null entries from
            // a missing family are skipped.
            updater.UpdateInstanceParameters(conductorElements.Where(element => element is FamilyInstance).Cast<FamilyInstance>().ToList(), system);
            updater.UpdateInstanceParameters(headerElements.Where(element => element is FamilyInstance).Cast<FamilyInstance>().ToList(), system);

            // Example: 3 hot, 1 neutral and 1 ground move the next system down 7 rows, which
            // leaves two empty rows between circuits.
            row = row + hotCount + neutralCount + groundCount + 2;
        }
    }

    /// <summary>
    /// Places the conductor family at origin and stores the hot count in one of its parameters.
    /// Below the hot rows it draws one blue neutral line and one green ground line, each
    /// ColumnWidth * scale long. With hotCount 3, the neutral line sits 3 * GridSpacing * scale
    /// below origin and the ground line one row lower.
    /// </summary>
    public IList<Element> CreateConductorSymbols(Document document, View view, XYZ origin, int hotCount = 3, int neutralCount = 1, int groundCount = 1)
    {
        IList<Element> elements = new List<Element>();

        int scale = view.Scale;

        var rowHeight = GridSpacing * scale;
        var columnWidth = ColumnWidth * scale;
        XYZ lineStart = origin;
        XYZ lineEnd = origin + columnWidth * XYZ.BasisX;

        using Transaction transaction = new(document);
        transaction.Start(StringTable.Text312());
        var instance = PlaceFamilyInstance(document, view, FamilyNamePrefix + StringTable.ED(), origin);
        // The list can hold null when no family was placed.
        elements.Add(instance);
        var parameter = instance?.LookupParameter(StringTable.Ed());
        if (parameter is not null)
        {
            parameter.Set(hotCount);
        }

        // The hot conductors get no lines here; the loop only moves the line position down one row
        // per hot conductor.
        for (int index = 0; index < hotCount; index++)
        {
            lineStart += -rowHeight * XYZ.BasisY;
            lineEnd += -rowHeight * XYZ.BasisY;
        }

        // One neutral line is drawn even when neutralCount is greater than one, and the position
        // moves down only once.
        if (neutralCount > 0)
        {
            var neutralLine = CreateDetailLine(document, view, lineStart, lineEnd, GetBlueLineStyle(document));
            elements.Add(neutralLine);
            lineStart += -rowHeight * XYZ.BasisY;
            lineEnd += -rowHeight * XYZ.BasisY;
        }

        if (groundCount > 0)
        {
            var groundLine = CreateDetailLine(document, view, lineStart, lineEnd, GetGreenLineStyle(document));
            elements.Add(groundLine);
        }

        transaction.Commit();

        return elements;
    }
    /// <summary>
    /// Works like CreateConductorSymbols, but the parameter receives hot plus neutral, and only the
    /// ground line is drawn beneath those rows.
    /// </summary>
    public IList<Element> CreateNeutralSymbols(Document document, View view, XYZ origin, int hotCount = 3, int neutralCount = 1, int groundCount = 1)
    {
        IList<Element> elements = new List<Element>();

        int scale = view.Scale;

        var rowHeight = GridSpacing * scale;
        var columnWidth = ColumnWidth * scale;
        XYZ lineStart = origin;
        XYZ lineEnd = origin + columnWidth * XYZ.BasisX;

        using Transaction transaction = new(document);
        transaction.Start(StringTable.Text312());
        var instance = PlaceFamilyInstance(document, view, FamilyNamePrefix + StringTable.EE(), origin);
        elements.Add(instance);
        var parameter = instance?.LookupParameter(StringTable.Ee());
        if (parameter is not null)
        {
            parameter.Set(hotCount + neutralCount);
        }

        for (int index = 0; index < hotCount + neutralCount; index++)
        {
            lineStart += -rowHeight * XYZ.BasisY;
            lineEnd += -rowHeight * XYZ.BasisY;
        }

        if (groundCount > 0)
        {
            var groundLine = CreateDetailLine(document, view, lineStart, lineEnd, GetGreenLineStyle(document));
            elements.Add(groundLine);
        }

        transaction.Commit();

        return elements;
    }
    /// <summary>
    /// Places the header family at origin inside its own transaction.
    /// </summary>
    public IList<Element> CreateHeaderSymbol(Document document, View view, XYZ origin, int hotCount = 3, int neutralCount = 1, int groundCount = 1)
    {
        IList<Element> elements = new List<Element>();

        using Transaction transaction = new(document);
        transaction.Start(StringTable.Text312());
        var instance = PlaceFamilyInstance(document, view, FamilyNamePrefix + StringTable.EF(), origin);
        elements.Add(instance);
        transaction.Commit();

        return elements;
    }

    private DetailCurve CreateDetailLine(Document document, View view, XYZ start, XYZ end, GraphicsStyle style = null)
    {
        // A null style leaves the curve with its default line style.
        DetailCurve detailCurve = document.Create.NewDetailCurve(view, Line.CreateBound(start, end));
        if (style is not null)
        {
            detailCurve.LineStyle = style;
        }
        return detailCurve;
    }
    private DetailCurve CreateDetailCircle(Document document, View view, XYZ center, double radius, GraphicsStyle style = null)
    {
        // Creates a full circle in the XY plane, sweeping from 0 to 2π.
        DetailCurve detailCurve = document.Create.NewDetailCurve(view, Arc.Create(center, radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY));
        if (style is not null)
        {
            detailCurve.LineStyle = style;
        }
        return detailCurve;
    }

    /// <summary>
    /// Returns null when no family is found for the name or the family has no symbols. Otherwise it
    /// uses the family's first symbol.
    /// </summary>
    private FamilyInstance PlaceFamilyInstance(Document document, View view, string familyName, XYZ location)
    {
        FamilyInstance instance = null;

        int scale = view.Scale;
        var columnWidth = ColumnWidth * scale;

        var family = PartTypeResolver.B(document, BuiltInCategory.OST_GenericAnnotation, familyName);
        if (family is null)
        {
            return null;
        }

        // FirstOrDefault yields null when the family has no symbol ids.
        var symbolId = family.GetFamilySymbolIds().FirstOrDefault();
        if (symbolId == null)
        {
            return null;
        }

        var symbol = document.GetElement(symbolId) as FamilySymbol;
        if (symbol is not null)
        {
            BoundingBoxXYZ boundingBox = symbol.get_BoundingBox(null);
            // A symbol at least ColumnWidth / 2 wide is shifted right by half of the scaled column
            // width.
            bool isWide = (boundingBox.Max - boundingBox.Min).X >= ColumnWidth / 2;
            if (isWide)
            {
                location += (columnWidth / 2) * XYZ.BasisX;
            }
            // An inactive symbol has to be activated before Revit can place an instance of it.
            if (!symbol.IsActive)
                symbol.Activate();
            // Passing the view places a view-specific annotation instance that shows only in that
            // view.
            instance = document.Create.NewFamilyInstance(location, symbol, view);
        }

        return instance;
    }

}
