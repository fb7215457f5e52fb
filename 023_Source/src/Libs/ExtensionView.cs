/*
 * View helpers for a Revit add-in: checking whether a view appears in the main window title,
 * resolving a dependent view to its primary view, finding or creating a named drafting view,
 * clearing one category from a view, filling a view's string parameters and switching the active
 * view. GetOrCreateDraftingView builds on CreateDraftingView and SetViewTextParameters. The
 * methods that create, rename, delete or set parameters change the document, so they need an open
 * transaction, as Revit requires for any model change.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;

namespace App.ConnectorTools
{
    internal static class ViewHelpers
    {
        /// <summary>
        /// Compares against the title of the current process's main window. An empty title returns
        /// false, so the view counts as present; otherwise the result is true when the title does
        /// not contain the view's title.
        /// </summary>
        internal static bool IsNotInWindowTitle(this View view)
        {
            var title = System.Diagnostics.Process.GetCurrentProcess().MainWindowTitle;
            if(string.IsNullOrEmpty(title))
            {
                return false;
            }

            return !title.Contains(view.Title);
        }

        internal static bool IsActiveViewNotInWindowTitle(this UIDocument uiDocument)
        {
            return IsNotInWindowTitle(uiDocument.ActiveView);
        }

        /// <summary>
        /// A view that is not dependent has no primary view, so GetElement yields no View and the
        /// view itself is returned.
        /// </summary>
        public static View GetPrimaryView(this View view)
        {
            var theView = view.GetPrimaryViewId();
            var theParentView = view.Document.GetElement(theView) as View;
            return theParentView ?? view;
        }

        /// <summary>
        /// Matches drafting views by exact, case-sensitive name and takes the first hit. Only when
        /// there is none is a new electrical, coarse view created, its string parameters filled and
        /// then the view named.
        /// </summary>
        public static View GetOrCreateDraftingView(this Document document, string viewName)
        {
            View view = new FilteredElementCollector(document).OfClass(typeof(ViewDrafting)).Cast<View>().Where(x => x.Name.Equals(viewName)).FirstOrDefault();
            if(view == null)
            {
                view = document.CreateDraftingView(ViewDiscipline.Electrical, ViewDetailLevel.Coarse);
                view.SetViewTextParameters();
                view.Name = viewName;
            }
            return view;
        }

        /// <summary>
        /// Uses the first drafting view family type and throws if the document has none. The
        /// template is cleared before discipline, scale and detail level are set; scale 50 means
        /// 1:50, and the crop box spans 200 by 200 by 100 internal units around the origin.
        /// </summary>
        public static View CreateDraftingView(this Document document, ViewDiscipline viewDiscipline = ViewDiscipline.Electrical, ViewDetailLevel viewDetailLevel = ViewDetailLevel.Coarse)
        {
            var viewFamilyType = (from m in new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                                  where m.ViewFamily == ViewFamily.Drafting
                                  select m).First();
            var view = Autodesk.Revit.DB.ViewDrafting.Create(document, viewFamilyType.Id);
            view.ViewTemplateId = ElementId.InvalidElementId;
            view.Discipline = viewDiscipline;
            view.Scale = 50;
            view.DetailLevel = viewDetailLevel;
            view.CropBox = new BoundingBoxXYZ { Max = new XYZ(100, 100, 50), Min = new XYZ(-100, -100, -50) };
            return view;
        }

        public static void DeleteElementsOfCategory(this View item, BuiltInCategory builtInCategory = BuiltInCategory.OST_GenericAnnotation)
        {
            var document = item.Document;
            var filter = new FilteredElementCollector(document, item.Id);
            var elements = filter.OfCategory(builtInCategory);
            // The collector is copied to a list first so the deletions do not disturb its
            // enumeration. It is scoped to the view, so only elements of that category visible in
            // the view are deleted.
            foreach (Element element in elements.ToList())
            {
                document.Delete(element.Id);
            }
        }

        /// <summary>
        /// Writes the first string parameter that passes the id check to nameParameter and the
        /// second to nameParameter1; later ones are left alone. Because i++ sits after Set inside
        /// the try, a Set that throws does not advance the count, so the next string parameter
        /// receives the same value.
        /// </summary>
        public static void SetViewTextParameters(this View item, string nameParameter = "zalrator", string nameParameter1 = "zalrator")
        {
            int i = 0;
            foreach (Parameter parameter in item.ParametersMap)
            {
                try
                {
                    if(parameter.Id.IsGreaterThanInvalid())
                    {
                        if(parameter.StorageType.Equals(StorageType.String))
                        {
                            if(i == 0)
                            {
                                parameter.Set(nameParameter);
                            }
                            else if (i == 1)
                            {
                                parameter.Set(nameParameter1);
                            }
                            i++;
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Any exception is swallowed, and the active view then stays as it was.
        /// </summary>
        public static void SetActiveView(this UIDocument uiDocument, View view)
        {
            try
            {
                uiDocument.ActiveView = view;
            }
            catch { }
        }

        /// <summary>
        /// Requests a switch to the view, then closes every open UI view whose view id equals that
        /// view's id. Exceptions from either step are swallowed, so a failure partway leaves the
        /// remaining windows open.
        /// </summary>
        public static void ActivateView(this UIDocument uiDocument, View view)
        {
            try
            {
                uiDocument.RequestViewChange(view);
                foreach (var item in uiDocument.GetOpenUIViews())
                {
                    if(item.ViewId == view.Id)
                    {
                        item.Close();
                    }
                }
            }
            catch { }
        }
    }
}
