/*
 * Creates a fixed set of subcategories under Generic Annotations and gives each one a line colour
 * and a projection line weight of 3. GetSubCategoryColors maps string-table names to colours.
 * Apply walks that map, creating each subcategory through CategoryService before styling it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Resources;
using zalrator.WireInConduit.Revit.Services;

namespace CircuitParameterHelpers;

internal class SubCategoryColorizer
{
    /// <summary>
    /// One name maps to red (255,0,0), one to blue, one to green (0,128,0) and three to black. Two
    /// equal names would make the initializer throw.
    /// </summary>
    private Dictionary<string, Color> GetSubCategoryColors()
    {
        Color color = new Color((byte)0, (byte)0, (byte)0);
        Color color2 = new Color((byte)byte.MaxValue, (byte)0, (byte)0);
        Color color3 = new Color((byte)0, (byte)128, (byte)0);
        Color color4 = new Color((byte)0, (byte)0, (byte)byte.MaxValue);
        return new Dictionary<string, Color>
        {
            { StringTable.Text146(), color2 },
            { StringTable.Text147(), color4 },
            { StringTable.Text148(), color3 },
            { StringTable.Text149(), color },
            { StringTable.Text150(), color },
            { StringTable.Text151(), color }
        };
    }

    /// <summary>
    /// Setting LineColor changes the document, so the caller needs an open transaction. A null
    /// category is skipped, and a styling failure on one subcategory is swallowed.
    /// </summary>
    public void Apply(Document document)
    {
        CategoryService categoryService = new CategoryService();
        foreach (KeyValuePair<string, Color> item in this.GetSubCategoryColors())
        {
            Autodesk.Revit.DB.Category category = categoryService.CreateSubCategory(document, item.Key, BuiltInCategory.OST_GenericAnnotation);
            if (category != null)
            {
                try
                {
                    category.LineColor = item.Value;
                    category.SetLineWeight(3, GraphicsStyleType.Projection);
                }
                catch
                {
                }
            }
        }
    }
}
