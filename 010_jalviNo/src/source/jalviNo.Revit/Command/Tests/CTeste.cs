/*
 * Four external commands each create a TesteConduitSize for the current UIApplication and call one
 * of its entry methods. Each command returns Succeeded whatever the call does, and an exception
 * from the call propagates to Revit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using jalviNo.Services;

namespace jalviNo.Revit.Command
{
    /// <summary>
    /// In manual transaction mode Revit opens no transaction for the command, so any model change
    /// has to come from transactions that the called code opens itself.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    class CTeste : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new TesteConduitSize(commandData.Application).Execute();
            return Result.Succeeded;
        }
    }

    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    class CTesteCreateConduitsInConnector : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new TesteConduitSize(commandData.Application).CreateConduitsInConnectorsExecute();
            return Result.Succeeded;
        }
    }

    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    class CTesteConduitCreate : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new TesteConduitSize(commandData.Application).ExecuteConduitCreate();
            return Result.Succeeded;
        }
    }

    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    class CTesteConnectorShow : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            new TesteConduitSize(commandData.Application).ExecuteShow();
            return Result.Succeeded;
        }
    }
}
