/*
 * Looks up the highest published version of three NuGet packages and prints each one, then prints
 * the version of the locally installed template package.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.AppLoader.Services;
using System;

namespace zalrator.AppLoader.Command.Internal
{
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandNugetMetadata : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;

            NugetPackageMetadataService nugetPackageMetadataService = new NugetPackageMetadataService();

            var packages = new string[]
            {
                "zalrator.Revit.Templates",
                "Newtonsoft.Json",
                "PropertyChanged.Fody",
            };

            foreach (var package in packages)
            {
                var upperVersion = nugetPackageMetadataService.GetUpperVersion(package);
                // new Version throws when the string is null or not in
                // major.minor[.build[.revision]] form, and that exception ends the loop.
                var result = new Version(upperVersion);
                Console.WriteLine($"{package}: {upperVersion}");
            }

            var templateDotnetService = new TemplateDotnetService();
            // This is reported after the remote lookups, so the output lists the remote versions
            // first and the local one last.
            Console.WriteLine($"Local Template Version: {templateDotnetService.GetPackageInstalledVersion()}");
           
            return Result.Succeeded;
        }
    }
}
