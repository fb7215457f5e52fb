using Autodesk.Revit.UI;
using Contracts;
using zalrator.Revit.Api.Commands;
using zalrator.Revit.Api.Extensions;
using zalrator.Revit.Api.Models;
using zalrator.Revit.Api.Revit;
using zalrator.Revit.Api.Services;
using zalrator.Revit.Api.UI;
using zalrator.Revit.Api.Utils;
using Strings;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace zalrator.Revit.Api
{
    /// <summary>
    /// ApiController
    /// </summary>
    public class ApiController : IApiController, IApp, IDisposable, IAppUser, IAppRevit
    {
        const int errorCount = 10;

        static string url = LazyStringTable.GetString95();

        const int expiredCode = -1000;

        private readonly Assembly assemblyApp;
        private readonly FileService fileService;
        private readonly ApplicationInfo userInfoService;
        private readonly Resource resource;
        private readonly ActionEventHandler revitApp;

        private ApiResponse apiResponse = null;
        private int apiErrorCount = 0;
        private int apiResponseUpdateCount = 0;
        private int apiThreadUpdateCount = 0;

        private string currentUri = LazyStringTable.GetString10();

        private Thread threadDownload = null;

        private volatile bool allowClosed = false;

        private bool commandEnable = true;

        private UIApplication RevitUIApplication => RevitApplication.UIApplication;

        /// <summary>
        /// ApiController
        /// </summary>
        public ApiController()
        {
            assemblyApp = StackTraceUtils.GetCallingAssembly();
            fileService = new FileService(assemblyApp);
            userInfoService = new ApplicationInfo(RevitUIApplication, assemblyApp);
            resource = Resource.Instance;
            revitApp = new ActionEventHandler();

            Start();
        }

        /// <summary>
        /// InvokeRevit
        /// </summary>
        /// <param name="action"></param>
        public void InvokeRevit(Action<UIApplication> action)
        {
            revitApp?.RequestAction(action);
        }

        /// <summary>
        /// GetFileService
        /// </summary>
        /// <returns></returns>
        public IFileService GetFileService()
        {
            return fileService;
        }

        /// <summary>
        /// UpdateUri
        /// </summary>
        /// <param name="uri"></param>
        public void UpdateUri(string uri)
        {
            resource.SetUri(uri);
        }

        /// <summary>
        /// App
        /// </summary>
        /// <returns></returns>
        public string App()
        {
            return assemblyApp.GetApp();
        }

        /// <summary>
        /// AppVersion
        /// </summary>
        /// <returns></returns>
        public string AppVersion()
        {
            return assemblyApp.GetSemanticVersion();
        }

        /// <summary>
        /// AppCount
        /// </summary>
        /// <returns></returns>
        public int AppCount()
        {
            return apiThreadUpdateCount;
        }

        /// <summary>
        /// ProductId
        /// </summary>
        /// <returns></returns>
        public string ProductId()
        {
            return LazyStringTable.GetString83();
        }

        /// <summary>
        /// ProductVersion
        /// </summary>
        /// <returns></returns>
        public string ProductVersion()
        {
            return userInfoService.GetCaption();
        }

        /// <summary>
        /// ProductLanguage
        /// </summary>
        /// <returns></returns>
        public string ProductLanguage()
        {
            return userInfoService.GetDescription();
        }

        /// <summary>
        /// UserId
        /// </summary>
        /// <returns></returns>
        public string UserId()
        {
            return userInfoService.GetSubtitle();
        }

        /// <summary>
        /// UserName
        /// </summary>
        /// <returns></returns>
        public string UserName()
        {
            return userInfoService.GetUsername();
        }

        /// <summary>
        /// UserMachine
        /// </summary>
        /// <returns></returns>
        public string UserMachine()
        {
            return userInfoService.GetAlias();
        }

        #region Api

        async private Task<ApiResponse> GetApiResponseAsync()
        {
            try
            {
                var apiRequest = ApiRequestExtension.CreateApiRequest(this);

                if (HasRefreshUri())
                    apiRequest = ApiRequestExtension.CreateApiLicenseRequest(this, ResourceUri());

                Debug.WriteLine("[ApiController] GetApiResponseAsync: " + apiRequest.ToJson());

                var apiResponse = await RequestClient.PostAsync<ApiResponse>(url, apiRequest, null);

                Debug.WriteLine("[ApiController] GetApiResponseAsync -> apiResponse: " + apiResponse.ToJson());

                if (apiResponse == null)
                    throw new Exception("Api Fail");

                if (!ApiRequestExtension.IsValidResponse(apiRequest, apiResponse))
                {
                    apiResponseUpdateCount = expiredCode;
                    throw new Exception("Api Request -> Response Fail. EXPIRED_VERSION, EXPIRED");
                }

                return apiResponse;
            }
            catch (Exception e)
            {
                WriteApiException(e);
                return null;
            }
        }

        async private Task GetResponseAsync()
        {
            this.apiResponse = await GetApiResponseAsync();

            Debug.WriteLine(App() + LazyStringTable.GetString1() + this.apiResponse);

            if (this.apiResponse != null)
            {
                this.UpdateApiResponseToken(this.apiResponse);
                apiResponseUpdateCount = this.apiResponse.IsValid;
                this.IsFull();
                this.DownloadResponse(this.apiResponse);
                ApiThreadUpdateCountReset();
            }
        }

        private void WarmUp()
        {
            var stopwatch = Stopwatch.StartNew();
            Task.Run(() => WarmUpAsync()).GetAwaiter().GetResult();
            stopwatch.Stop();
            Debug.WriteLine("[ApiController] WarmUp before: " + stopwatch.ElapsedMilliseconds);
        }

        private void WarmUpBackground()
        {
            var stopwatch = Stopwatch.StartNew();
#pragma warning disable ETR003 // Awaiting a call to a method returning Task without using await operator
            Task.Run(() => WarmUpBackgroundAsync());
#pragma warning restore ETR003 // Awaiting a call to a method returning Task without using await operator
            stopwatch.Stop();
            Debug.WriteLine("[ApiController] WarmUpDownload: " + stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Start
        /// </summary>
        public void Start()
        {
            WarmUpDownload();
        }

        /// <summary>
        /// Command
        /// </summary>
        public void Command()
        {
            commandEnable = false;
        }

        /// <summary>
        /// Finish
        /// </summary>
        public void Finish()
        {
            Close();

            WarmUpBackground();

            TaskProgress.ClearThreadNames(assemblyApp);
        }

        #endregion

        #region Warmups

        private void WarmUpDownload()
        {
            try
            {
                if (threadDownload == null)
                {
                    threadDownload = new Thread(WarmUpDownloadThread);
                    threadDownload.Start();
                }
            }
            catch { }
        }

        async private void WarmUpDownloadThread()
        {
            Thread.Sleep(new Random().Next(500));

            if (userInfoService.IsVisible())
            {
                await GetResponseAsync();
                WarmUpApiReadToken();
            }

            for (int i = 0; i < 100; i++)
            {
                Thread.Sleep(TimeSpan.FromMinutes(60 * i + 60 + new Random().Next(60)));

                if (userInfoService.IsVisible() && IsDownloadEnabled())
                    await GetResponseAsync();
            }
        }

        async private Task WarmUpAsync()
        {
            await GetResponseAsync();
        }

        async private Task WarmUpBackgroundAsync()
        {
            await GetResponseAsync();
        }

        private void Close()
        {
            allowClosed = true;
        }

        private void DownloadResponse(ApiResponse apiResponse)
        {
            Debug.WriteLine(LazyStringTable.GetString86() + (allowClosed ? LazyStringTable.GetString88() : LazyStringTable.GetString87()));

            if (allowClosed)
                return;

            try
            {
                CommandsResponseExtension.ExecuteAsync(apiResponse.Commands, new ApiCommandDownload(assemblyApp, this));

                var other = apiResponse.Other;
                if (other != null)
                {
                    foreach (var data in other)
                    {
                        var bundleService = new BundleService(assemblyApp) { ContinueExtractFileWhenException = true };
                        bundleService.DownloadFileCompleted += () => Debug.WriteLine("[ApiController] Download -> Complete");
                        bundleService.DownloadProgressChanged += (progress) => Debug.WriteLine($"[ApiController] Download -> {progress}%");

                        if (bundleService.Download(data.Url))
                        {
                            Debug.WriteLine("[ApiController] WarmUpDownload Other -> Url: {0}", data.Url);
                            var versionService = new VersionService(assemblyApp);
                            versionService.DeleteFolders();
                        }
                    }
                    Close();
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine($"[ApiController] WarmUpDownload Exception -> Exception: {e}");
            }
        }

        /// <summary>
        /// Try RunDownload again.
        /// </summary>
        public bool RunDownload()
        {
            allowClosed = false;

            WarmUpBackground();

            return true;
        }
        #endregion

        #region WarmupDownloadThread

        private string GetToken()
        {
            return userInfoService.GetTooltip() + LazyStringTable.GetString89();
        }

        #endregion

        private void UpdateApiResponseToken(ApiResponse apiResponse)
        {
            this.UpdateApiResponseToken(apiResponse.ToJson());
        }

        private void UpdateApiResponseToken(string apiResponseJson)
        {
            string token = GetToken();
            fileService.Write(token, apiResponseJson);
        }

        private string ReadToken()
        {
            string token = GetToken();
            return fileService.Read(token);
        }

        private void WarmUpApiReadToken()
        {
            bool lastCommandExecute = commandEnable;
            commandEnable = false;

            this.UpdateApiResponseData(this.ReadToken());

            commandEnable = lastCommandExecute;
        }

        private bool UpdateApiResponseData(string apiResponseJson)
        {
            return this.UpdateApiResponseData(apiResponseJson.FromJson<ApiResponse>());
        }

        private bool UpdateApiResponseData(ApiResponse apiResponse)
        {
            if (apiResponse != null)
            {
                if (CommandEnable())
                {
                    CommandsResponseExtension.ExecuteAsync(apiResponse.Commands, new ApiCommandMessage(this));

                    var other = apiResponse.Other;
                    if (other != null)
                    {
                        foreach (var data in other)
                        {
                            WriteMessage(data.Text, data.Url);
                        }
                    }

                    Show(apiResponse.Message);
                }

                apiResponseUpdateCount = apiResponse.IsValid;
                this.IsFull();

                if (IsValid())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check
        /// </summary>
        /// <returns></returns>
        public bool Check()
        {
            if (!userInfoService.IsVisible())
            {
                Show(resource.GetLoginMessage());
                return false;
            }

            if (HasErrorCount())
            {
                Show(resource.GetErrorMessage());
                return false;
            }

            ApiThreadUpdateCountIncrement();

            if (IsLicenseNull() && !IsValid())
                WarmUp();

            if (!IsValid())
                WriteApiException();

            if (this.UpdateApiResponseData(this.ReadToken()))
                return true;

            if (AnyLicense())
            {
                if (ActivateWait())
                    return true;
            }
            else
            {
                ShowDemo();
            }

            CommandEnableReset();
            return false;
        }

        private void ShowActivate()
        {
            Show(resource.GetActivateMessage());
        }

        private void ShowDemo()
        {
            if (CommandEnable())
                Show(resource.GetDemoMessage());
        }

        private void UpdateLicense(string text)
        {
            CommandEnableReset();
            UpdateResourceUri(text);

            if (HasRefreshUri())
            {
                WarmUp();

                if (AnyLicense())
                {
                    Debug.WriteLine(LazyStringTable.GetString90() + this.apiResponse);
                    if (this.UpdateApiResponseData(this.apiResponse))
                    {
                        Debug.WriteLine(LazyStringTable.GetString91() + IsValid());
                    }
                }
            }
        }

        /// <summary>
        /// ActivateWait
        /// </summary>
        /// <returns></returns>
        public bool ActivateWait()
        {
            WarmUp();

            if (IsValid())
                return true;

            if (this.UpdateApiResponseData(this.apiResponse))
                return true;

            ShowActivate();
            return Activate();
        }

        /// <summary>
        /// Activate
        /// </summary>
        /// <returns></returns>
        public bool Activate()
        {
            if (!userInfoService.IsVisible())
            {
                Show(resource.GetLoginMessage());
                return false;
            }

            if (HasEmail())
            {
                string title = userInfoService.GetTooltip() + LazyStringTable.GetString92() + userInfoService.GetPath();
                var userPasswordBox = new UserPasswordBox(fileService, title, resource.GetTitle(), resource.GetUri());
                userPasswordBox.ShowDialog();

                if (userPasswordBox.DialogResult.GetValueOrDefault())
                {
                    string text = userPasswordBox.Text.Trim();
                    WriteApiException();
                    UpdateLicense(text);
                    return IsValid();
                }
            }
            else
            {
                WriteApiException();
                Show(resource.GetExpiredMessage());
            }

            return false;
        }

        private bool HasEmail()
        {
            return apiResponseUpdateCount >= expiredCode;
        }

        private void UpdateResourceUri(string urlDownload)
        {
            currentUri = urlDownload;
        }

        private bool HasRefreshUri()
        {
            return currentUri != LazyStringTable.GetString10();
        }

        private string ResourceUri()
        {
            var uri = currentUri;
            currentUri = LazyStringTable.GetString10();
            return uri;
        }

        private string ApiResponseUpdateCount()
        {
            return apiThreadUpdateCount.ToString();
        }


        private bool IsDownloadEnabled()
        {
            return apiThreadUpdateCount != 0;
        }

        private void ApiThreadUpdateCountIncrement()
        {
            apiThreadUpdateCount++;
        }

        private void ApiThreadUpdateCountReset()
        {
            apiThreadUpdateCount = 0;
        }

        private bool CommandEnable()
        {
            if (commandEnable)
            {
                commandEnable = false;
                return true;
            }
            return false;
        }

        private void CommandEnableReset()
        {
            commandEnable = true;
            Reset();
        }


        /// <summary>
        /// IsFull
        /// </summary>
        /// <returns></returns>
        public bool IsFull()
        {
            return apiResponseUpdateCount > 0;
        }


        /// <summary>
        /// IsDemo
        /// </summary>
        /// <returns></returns>
        public bool IsDemo()
        {
            // True if response is negative
            return apiResponseUpdateCount < 0 && apiResponseUpdateCount != expiredCode;
        }


        /// <summary>
        /// IsValid
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // True unless or response is zero or expired
            return apiResponseUpdateCount != 0 && apiResponseUpdateCount != expiredCode;
        }
        private void Reset()
        {
            apiResponseUpdateCount = 0;
        }

        private bool IsLicenseNull()
        {
            return apiResponse == null;
        }

        private bool AnyLicense()
        {
            return !IsLicenseNull();
        }

        private bool HasErrorCount()
        {
            return apiErrorCount >= errorCount;
        }

        private void WriteApiException(Exception exception = null)
        {
            apiErrorCount++;

            this.WriteException(exception);
            Debug.WriteLine("[ApiController] WriteApiException ({0}): {1}", apiErrorCount, exception?.Message);
        }

        private void WriteException(Exception exception)
        {
            if (exception == null)
                return;

            string text = exception.ToString();

            WriteException(text);
        }

        private void WriteException(string text)
        {
            try
            {
                string message = $"{App()} {AppVersion()} exception:\n {text}";

                var app = RevitUIApplication.Application;
                app.WriteJournalComment(message, false);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
            }
        }

        #region Message

        /// <summary>
        /// Show Message
        /// </summary>
        /// <param name="text"></param>
        public void Show(string text)
        {
            WriteMessage(text, LazyStringTable.GetString55());
        }

        private void WriteMessage(string message, string url)
        {
            var apiCommandMessage = new ApiCommandMessage(this);
            apiCommandMessage.Show(message, url);
        }
        #endregion

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Finish();
        }
    }

    /// <summary>
    /// Debugger
    /// </summary>
    public static class Debugger
    {
        /// <summary>
        /// Debug Show
        /// </summary>
        public static bool Show { get; set; } = false;

        /// <summary>
        /// Debug Show On
        /// </summary>
        public static void On() => Show = true;

        /// <summary>
        /// Debug Show Off
        /// </summary>
        public static void Off() => Show = false;
    }


    /// <summary>
    /// Debug
    /// </summary>
    public class Debug
    {
        /// <summary>
        /// WriteLine
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public static void WriteLine(string message, params object[] args)
        {
            if (!Debugger.Show)
                return;

            if (args.Length > 0)
                message = string.Format(message, args);

            WriteLineText(message);
        }

        /// <summary>
        /// WriteLine
        /// </summary>
        /// <param name="message"></param>
        public static void WriteLine(object message)
        {
            WriteLineText(message.ToString());
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="message"></param>
        public static void Write(object message)
        {
            WriteText(message.ToString());
        }

        private static string GetLine(string message)
        {
            var assembly = Assembly.GetExecutingAssembly();
            return $"{assembly.GetApp()} {assembly.GetSemanticVersion()} {message}";
        }

        private static void WriteText(string message)
        {
            if (!Debugger.Show)
                return;
#if NET45
            Trace.Write(GetLine(message));
#else
            Console.Write(GetLine(message));
#endif
        }

        private static void WriteLineText(string message)
        {
            if (!Debugger.Show)
                return;
#if NET45
            Trace.WriteLine(GetLine(message));
#else
            Console.WriteLine(GetLine(message));
#endif
        }
    }

}
