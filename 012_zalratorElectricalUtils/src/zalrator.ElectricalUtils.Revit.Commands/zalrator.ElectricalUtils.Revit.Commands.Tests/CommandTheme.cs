/*
 * Test command that toggles the UI theme: Dark becomes Light, and any other current theme becomes
 * Dark. It only sets UIThemeManager.CurrentTheme and opens no transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using zalrator.ElectricalUtils.Extensions;
using System.Windows;
using System.Windows.Markup;

namespace zalrator.ElectricalUtils.Revit.Commands.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandTheme : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;

            UIThemeManager.CurrentTheme = UIThemeManager.CurrentTheme == UITheme.Dark ? UITheme.Light : UITheme.Dark;

            return Result.Succeeded;
        }

    }

}
