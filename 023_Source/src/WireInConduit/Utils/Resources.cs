/*
 * Edits line colors, line patterns and line subcategories in a Revit document.
 * ApplyCategoryLineColors walks the Generic Annotation subcategories and toggles the color of
 * those whose names appear in the color map. Each one gets its own transaction inside a group.
 * ApplyLineStyles makes sure a dashed line pattern and two Lines subcategories exist. Both finish
 * by creating and deleting a throwaway subcategory. They then assimilate the group, so each call
 * shows as a single undo entry. The static get-or-create helpers look up by name first and create
 * only on a miss.
 */
using Autodesk.Revit.DB;
using Resources;
using zalrator.WireInConduit;
using System;
using System.Collections.Generic;

namespace App.ConnectorTools
{
    internal class LineStyleCommand : AppApplicationCommand
    {
        public LineStyleCommand(Autodesk.Revit.UI.UIApplication p) : base(p) { }

        /// <summary>
        /// Calling it twice restores the original colors for mapped subcategories that were black
        /// or already set to their mapped color.
        /// </summary>
        public void ApplyCategoryLineColors(Document doc )
        {
            var category = Category.GetCategory(doc, BuiltInCategory.OST_GenericAnnotation);
            // Without a Generic Annotation category nothing runs, not even the temporary
            // subcategory step.
            if (category != null)
            {
                var subcategories = category.SubCategories;

                var dicionario = DicionarioColor();
                using (TransactionGroup tg = new TransactionGroup(doc))
                {
                    tg.Start(GetType().Name);
                    foreach (Category subCategory in subcategories)
                    {
                        using (Transaction t = new Transaction(doc))
                        {
                            t.Start(GetType().Name);
                            Color newColor = null;
                            // Matching is by exact subcategory name against the localized
                            // StringTable keys; unmatched subcategories still get an empty
                            // committed transaction.
                            if (dicionario.TryGetValue(subCategory.Name, out newColor) == true)
                            {
                                Log.WriteLine(subCategory.Name);
                                // Toggle rule: a pure black line (0,0,0) takes the mapped color,
                                // and any other color is reset to black. Example: a subcategory
                                // mapped to red that is currently black becomes (255,0,0), and on
                                // the next call it goes back to black. The entry mapped to black
                                // always ends black.
                                if (subCategory.LineColor.Red == 0 && subCategory.LineColor.Green == 0 && subCategory.LineColor.Blue == 0)
                                {
                                    subCategory.LineColor = newColor;
                                }
                                else
                                {
                                    subCategory.LineColor = new Color(0, 0, 0);
                                }
                            }
                            t.Commit();
                        }
                    }
                    CreateTempSubcategory(doc);
                    tg.Assimilate();
                }
            }
        }


        /// <summary>
        /// Built anew on each call; the keys are subcategory names from the string table.
        /// </summary>
        Dictionary<string, Color> DicionarioColor()
        {
            return new Dictionary<string, Color>()
        {
            { StringTable.Text146(), new Color(255, 0, 0) },
            { StringTable.Text147(), new Color(0, 0, 255) },
            { StringTable.Text148(), new Color(0, 128, 0) },
            { StringTable.Text149(), new Color(0, 0, 0) },
        };
        }
        public void ApplyLineStyles(Document doc)
        {
            using (TransactionGroup tg = new TransactionGroup(doc))
            {
                tg.Start(GetType().Name);

                // The pattern is fetched or created before the group's other transactions, so its
                // Id can be given to the second style.
                var linePattern = GetOrCreateDefaultLinePattern(doc, StringTable.Text711());

                // The first style gets weight 3 with no color or pattern; the second gets weight
                // 1, color (0,128,0) and the dashed pattern. Both keep their settings untouched if
                // the subcategory already exists.
                GetOrCreateGraphicsStyle(doc, StringTable.Text712(), 3, null, null);
                GetOrCreateGraphicsStyle(doc, StringTable.Text713(), 1, new Color(0, 128, 0), linePattern.Id);

                CreateTempSubcategory(doc);
                tg.Assimilate();
            }
        }

        /// <summary>
        /// Falls back to InvalidElementId when the document has no such category.
        /// </summary>
        ElementId GetCategoryLinePattern(Document doc, BuiltInCategory builtInCategory, GraphicsStyleType graphicsStyleType = GraphicsStyleType.Projection)
        {
            var category = Category.GetCategory(doc, builtInCategory);
            if (category != null)
            {
                return category.GetLinePatternId(graphicsStyleType);
            }
            else
            {
                return ElementId.InvalidElementId;
            }
        }

        public static LinePatternElement GetOrCreateLinePattern(Document doc, string name, double dash, double space)
        {
            // An existing pattern with this name is returned as is, even if its dash and space
            // lengths differ from the arguments.
            LinePatternElement linePatternElem = LinePatternElement.GetLinePatternElementByName(doc, name);
            if (linePatternElem != null)
            {
                return linePatternElem;
            }

            List<LinePatternSegment> linePatternSegments = new List<LinePatternSegment>();
            // One dash followed by one space, repeated along the line; lengths are in Revit
            // internal units.
            linePatternSegments.Add(new LinePatternSegment(LinePatternSegmentType.Dash, dash));
            linePatternSegments.Add(new LinePatternSegment(LinePatternSegmentType.Space,    space));

            LinePattern linepattern = new LinePattern(name);
            linepattern.SetSegments(linePatternSegments);

            using (Transaction t = new Transaction(doc))
            {
                t.Start(linepattern.GetType().Name);

                linePatternElem = LinePatternElement.Create(doc, linepattern);

                t.Commit();
            }
            return linePatternElem;
        }

        public static LinePatternElement GetOrCreateDefaultLinePattern(Document doc, string name)
        {
            // In internal units (feet), the dash is 1/64 and the space 1/128, so the dash is twice
            // the gap.
            return GetOrCreateLinePattern(doc, name, 0.015625, 0.0078125);
        }

        public static GraphicsStyle GetOrCreateGraphicsStyle(Document doc, string name, int weight = 1, Color lineColor = null, ElementId lineId = null)
        {
            var category = Category.GetCategory(doc, BuiltInCategory.OST_Lines);
            Category subCategory = null;
            // When the subcategory already exists, its style is returned without applying weight,
            // color or pattern.
            var exists = category.SubCategories.Contains(name);
            if (exists)
            {
                subCategory = category.SubCategories[name];
                return subCategory.GetGraphicsStyle(GraphicsStyleType.Projection);
            }
            using (Transaction t = new Transaction(doc))
            {
                t.Start(category.GetType().Name);
                var settings = doc.Settings.Categories;
                if(exists == false)
                    subCategory = settings.NewSubcategory(category, name);
                subCategory.SetLineWeight(weight, GraphicsStyleType.Projection);
                if(lineColor != null)
                {
                    subCategory.LineColor = lineColor;
                }
                if (lineId != null)
                {
                    // An id that IsLessThanInvalid flags is treated as a category id, and that
                    // category's projection line pattern replaces it when the category resolves.
                    if (lineId.IsLessThanInvalid())
                    {
                        var categoryInvalid = Category.GetCategory(doc, lineId);
                        if (categoryInvalid != null)
                        {
                            lineId = categoryInvalid.GetLinePatternId(GraphicsStyleType.Projection);
                        }
                    }
                    if (lineId != null)
                    {
                        subCategory.SetLinePatternId(lineId, GraphicsStyleType.Projection);
                    }
                }
                t.Commit();
            }
            return subCategory.GetGraphicsStyle(GraphicsStyleType.Projection);
        }
        /// <summary>
        /// Creates a Generic Annotation subcategory and deletes it in the same committed
        /// transaction. The name is the category type name plus the current tick count, so it
        /// differs from call to call and avoids NewSubcategory's duplicate-name rejection. Both
        /// callers run it last, inside their transaction group.
        /// </summary>
        public static void CreateTempSubcategory(Document doc)
        {
            var category = Category.GetCategory(doc, BuiltInCategory.OST_GenericAnnotation);
            using (Transaction t = new Transaction(doc))
            {
                t.Start(category.GetType().Name);
                string newName = category.GetType().Name + DateTime.Now.Ticks.ToString();
                var subCategory = doc.Settings.Categories.NewSubcategory(category, newName);
                doc.Delete(subCategory.Id);
                t.Commit();
            }
        }
    }
}
