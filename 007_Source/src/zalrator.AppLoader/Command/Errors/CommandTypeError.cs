/*
 * Command whose Execute does nothing but return Succeeded. Its DisplayName and Description
 * attributes hold the text of an assembly-load error about types that cannot be read.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.AppLoader.Services;
using System.ComponentModel;

namespace zalrator.AppLoader.Command.Errors
{
    /// <summary>
    /// The error text exists only in these attributes, so it shows up only where code reads them.
    /// </summary>
    [DisplayName("Unable to load the Assembly, check RevitAPI version!")]
    [Description("The 'GetTypes' and 'GetExportedTypes' are not able to get the types inside the Assembly.")]
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandTypeError : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;

            return Result.Succeeded;
        }
    }
}
