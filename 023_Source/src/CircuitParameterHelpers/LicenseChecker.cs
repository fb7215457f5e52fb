/*
 * Answers license questions for the add-in through one shared IApiController, and builds name and
 * version strings from this assembly. CheckLicense and CheckFull both first consult
 * IsPreviewWithVersionMismatch. When it holds, they return true without calling the controller;
 * otherwise the controller's Check or IsFull decides. The public Is, Has and Not methods pass
 * these results through or negate them.
 */
using System;
using Resources;
using zalrator.Revit.Api;
using zalrator.Revit.Api.Revit;
using zalrator.Revit.Api.Services;

namespace CircuitParameterHelpers;

internal static class LicenseChecker
{
    public static IApiController GetApiController()
    {
        return LicenseChecker.apiController;
    }

    public static IFileService GetFileService2()
    {
        return LicenseChecker.GetApiController().GetFileService();
    }

    /// <summary>
    /// Any exception from the preview check or the version reads is swallowed and counted as false,
    /// so the controller path is taken.
    /// </summary>
    private static bool IsPreviewWithVersionMismatch()
    {
        try
        {
            if (IsPreviewNotLoggedIn() && HasVersionMismatch())
            {
                return true;
            }
        }
        catch
        {
        }

        return false;
    }

    private static bool IsPreviewNotLoggedIn()
    {
        return RevitApplicationPreview.IsPreviewReleaseNotLoggedIn();
    }

    /// <summary>
    /// True when the assembly's semantic version differs from the value GetVersion returns.
    /// </summary>
    private static bool HasVersionMismatch()
    {
        return AssemblyExtension.GetSemanticVersion(typeof(LicenseChecker).Assembly) != AssemblyExtension.GetVersion(typeof(LicenseChecker).Assembly);
    }

    public static bool IsNotLicensed()
    {
        return !LicenseChecker.IsLicensed();
    }

    public static bool IsLicensed()
    {
        return LicenseChecker.CheckLicense();
    }

    private static bool CheckLicense()
    {
        if (IsPreviewWithVersionMismatch())
        {
            return true;
        }

        return LicenseChecker.GetApiController().Check();
    }

    public static bool IsNotFull()
    {
        return !LicenseChecker.IsFull2();
    }

    public static bool IsFull2()
    {
        return LicenseChecker.CheckFull();
    }

    private static bool CheckFull()
    {
        if (IsPreviewWithVersionMismatch())
        {
            return true;
        }

        return LicenseChecker.GetApiController().IsFull();
    }

    public static string GetAppName()
    {
        return AssemblyExtension.GetApp(typeof(LicenseChecker).Assembly);
    }

    public static string GetVersion()
    {
        return AssemblyExtension.GetSemanticVersion(typeof(LicenseChecker).Assembly);
    }

    /// <summary>
    /// The separator between the name and the version comes from StringTable.Text30.
    /// </summary>
    public static string GetAppInfo()
    {
        return GetAppName() + StringTable.Text30() + GetVersion();
    }

    public static void ShowAbout()
    {
        LicenseChecker.GetApiController().Show(GetAppName() + Environment.NewLine + GetVersion());
    }

    public static bool HasLicense()
    {
        return LicenseChecker.IsLicensed();
    }

    public static bool IsUnlicensed()
    {
        return !LicenseChecker.IsLicensed();
    }

    /// <summary>
    /// Created once when the type is initialized and shared by every caller after that.
    /// </summary>
    private static readonly IApiController apiController = new ApiController();
}
