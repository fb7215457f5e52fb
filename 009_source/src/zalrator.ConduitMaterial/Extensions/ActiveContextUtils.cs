/*
 * Reports whether Revit's ribbon is in group edit mode by checking if the last active context's
 * edit-mode string contains a fixed token; any exception there yields false.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.ConduitMaterial.Extensions
{
    public static class ActiveContextUtils
    {
        public static bool IsInEditGroupContext()
        {
            try
            {
                string ribbonContext="IDR_GROUP_EDIT_MODE";
                return UIFramework.RevitRibbonControl.RibbonControl.LastActiveContext.strEditMode.Contains(ribbonContext);
            }
            catch
            {
                // Ignore
            }
            return false;
        }
    }
}
