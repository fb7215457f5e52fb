/*
 * Revit command whose Execute always throws an exception with a fixed test message instead of
 * returning a Result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace zalrator.WireInConduit.Revit.Command.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandErrorMessage : ExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            UIApplication uiapp = commandData.Application;
            throw new Exception("Test error message");
        }
    }
}
