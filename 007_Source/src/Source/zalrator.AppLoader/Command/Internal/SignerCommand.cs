/*
 * Gets the DLL path from FilePathService, runs the signer check on it and prints the path prefixed
 * with "> ". The Obsolete attribute makes the compiler warn wherever the class is used.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.AppLoader.Services;
using System;

namespace zalrator.AppLoader.Command.Internal
{
    [Transaction(TransactionMode.ReadOnly)]
    [System.Obsolete]
    public class SignerCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            FilePathService filePathService = new FilePathService();
            string path = filePathService.GetPathDll();

            SignFileService signFileService = new SignFileService();
            signFileService.CheckSigner(path);

            Console.WriteLine("> " + path);
            return Result.Succeeded;
        }
    }
}
