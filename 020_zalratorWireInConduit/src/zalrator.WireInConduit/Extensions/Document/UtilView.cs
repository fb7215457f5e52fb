/*
 * Extension helpers for Revit views: testing a view against the main window title, resolving a
 * dependent view to its primary view, finding or creating a drafting view, bulk-deleting elements
 * of one category from a view, stamping string parameters, and opening or closing a view in the
 * UI. CreateViewDraftingElectrical depends on CreateViewDrafting and SetViewParameters. Every
 * helper that edits the model needs an open transaction from the caller. OpenView and CloseView
 * work on the UIDocument and discard any exception.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace zalrator.WireInConduit.Extensions
{
    static class UtilView
    {
        /// <summary>
        /// Returns false when the process has no main window title; otherwise true only when the
        /// view's title does not appear in it.
        /// </summary>
        public static bool IsViewInViewport(this View view)
        {
            var MainWindowTitle = Process.GetCurrentProcess().MainWindowTitle;
            if (string.IsNullOrEmpty(MainWindowTitle)) return false;
            return !MainWindowTitle.Contains(view.Title);
        }
        public static View GetPrimaryView(this View view)
        {
            // A view that is not dependent has no valid primary id, so the cast gives null and the
            // view itself is returned.
            var primaryViewId = view.GetPrimaryViewId();
            var primaryView = view.Document.GetElement(primaryViewId) as View;
            return primaryView ?? view;
        }

        public static View CreateViewDraftingElectrical(this Document doc, string name)
        {
            // Matching is an exact, case-sensitive name comparison against existing drafting views
            // only, so the first match is reused instead of creating a duplicate.
            var view = new FilteredElementCollector(doc)
                .OfClass(typeof(ViewDrafting))
                .Cast<View>()
                .Where(e => e.Name.Equals(name))
                .FirstOrDefault();
            if (view is null)
            {
                view = doc.CreateViewDrafting();
                // Parameters are stamped before the rename; a reused view keeps its existing
                // parameter values.
                view.SetViewParameters("WireInConduit", "zalrator");
                view.Name = name;
            }

            return view;
        }
        public static View CreateViewDrafting(this Document doc, ViewDiscipline viewDiscipline = ViewDiscipline.Electrical, ViewDetailLevel viewDetailLevel = ViewDetailLevel.Coarse)
        {
            FilteredElementCollector viewFamilyTypes = new FilteredElementCollector(doc);
            viewFamilyTypes.OfClass(typeof(ViewFamilyType));
            // First throws InvalidOperationException if the document has no drafting view family
            // type.
            ViewFamilyType viewFamilyType = viewFamilyTypes.Cast<ViewFamilyType>().First(vft => vft.ViewFamily == ViewFamily.Drafting);

            ViewDrafting view = ViewDrafting.Create(doc, viewFamilyType.Id);
            // Clearing the template stops a template from overriding the discipline, scale and
            // detail level set below.
            view.ViewTemplateId = ElementId.InvalidElementId;
            view.Discipline = viewDiscipline;
            view.Scale = 50;
            view.DetailLevel = viewDetailLevel;
            // Revit internal units are feet, so the crop box spans 200 × 200 × 100 feet around the
            // origin.
            view.CropBox = new BoundingBoxXYZ()
            {
                Max = new XYZ(100,100,50),
                Min = new XYZ(-100, -100, -50),
            };

            return view;
        }

        public static void DeleteAll(this View view, BuiltInCategory builtInCategory = BuiltInCategory.OST_GenericAnnotation)
        {
            var doc = view.Document;

            // The ids are copied into a list before any deletion, so the collector is no longer
            // being enumerated when elements are removed.
            List<ElementId> list = new FilteredElementCollector(doc, view.Id)
                                .OfCategory(builtInCategory)
                                .Cast<Element>()
                                .Select(e => e.Id)
                                .ToList();
            foreach (var elementId in list)
            {
                doc.Delete(elementId);
            }
        }

        public static void SetViewParameters(this View view, string first = "zalrator", string last = "zalrator")
        {
            var index = 0;
            // Only the first two string parameters that pass the id check get values, counted in
            // ParametersMap enumeration order; read-only or failing parameters are skipped
            // silently, and a failed Set still advances the count.
            foreach (Parameter item in view.ParametersMap)
            {
                try
                {
                    if (item.Id.IsGreaterThanInvalid())
                    {
                        if(item.StorageType.Equals(StorageType.String))
                        {
                            if (index == 0) item.Set(first);
                            else if (index == 1) item.Set(last);
                            index++;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        public static void OpenView(this UIDocument uidoc, View view)
        {
            // Set Active View
            try
            {
                // Any failure, such as a view that cannot be activated, is swallowed and the
                // active view stays as it was.
                uidoc.ActiveView = view;
            }
            catch
            {
            }
        }

        public static void CloseView(this UIDocument uidoc, View view)
        {
            try
            {
                // Every open UI view whose id matches is closed; any exception ends the loop
                // quietly.
                uidoc.RequestViewChange(view);
                foreach (var item in uidoc.GetOpenUIViews())
                {
                    if (item.ViewId == view.Id)
                    {
                        item.Close();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
