/*
 * Checks the calling add-in's license against a remote HTTP service and turns the reply into a
 * license state. The constructor reads the base configuration, sets the client's address and
 * timeout, builds a RevitUser and starts a background thread that queries the service. Each query
 * rebuilds the request headers from the Revit user, any pending activation code and the call
 * counter. A reply that parses is cached to a local .dat file through FileService and sets
 * apiValid, whose sign means full (positive), demo (negative) or not valid (zero). Check counts a
 * call, may block on a fresh query, falls back to the cached file and otherwise offers the
 * activation dialog, while service texts appear as Info Center balloons or, when tagged <M>, as a
 * modal dialog.
 */
using zalrator.Revit.Api.Configurations;
using zalrator.Revit.Api.Revit;
using zalrator.Revit.Api.Services;
using zalrator.Revit.Api.UI;
using Autodesk.Revit.UI;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using Debug = zalrator.Revit.Api.Debug;

namespace zalrator.Revit.Api
{
    /// <summary>
    /// ApiController
    /// </summary>
    public class ApiController : IApiController, IDisposable
    {
        #region private
        /// <summary>
        /// Once apiError reaches this value, Check refuses at once with the configured error text;
        /// nothing in this class lowers apiError again.
        /// </summary>
        private const int API_ERROR_MAX = 10;
        /// <summary>
        /// Base address for every request; GetResponseAsync appends the path App/UserId to it.
        /// </summary>
        private const string API_URL = "https://add.zalrator.example/app/";
        /// <summary>
        /// Value sent in the origin header of every request.
        /// </summary>
        private const string API_ORIGIN = "add.zalrator";
        private const string HEADER_HTTPS = "https";
        /// <summary>
        /// Header names for each query; username, userid, userstudent and useractivate are added
        /// only when their condition holds in UpdateApiCondiguration.
        /// </summary>
        private const string HEADER_ORIGIN = "origin";
        private const string HEADER_APPID = "appid";
        private const string HEADER_APPVERSION = "appversion";
        private const string HEADER_COUNT = "appcount";
        private const string HEADER_USERNAME = "username";
        private const string HEADER_USERID = "userid";
        private const string HEADER_MACHINE = "usermachine";
        private const string HEADER_VERSION = "userversion";
        private const string HEADER_LANGUAGE = "userlanguage";
        private const string HEADER_STUDENT = "userstudent";
        private const string HEADER_STUDENT_TRUE = "true";
        private const string HEADER_ACTIVATE = "useractivate";

        /// <summary>
        /// Assembly of the add-in that created the controller, found from the call stack; it
        /// supplies the app id and version and is handed to the file, bundle and version services.
        /// </summary>
        private readonly System.Reflection.Assembly assembly;
        private readonly FileService fileService;
        /// <summary>
        /// Supplies the message texts (LoggedIn, Error, Offline, LicenceEnd, Activate) and the
        /// activation URI used by the dialog.
        /// </summary>
        private BaseConfiguration configuration;
        private UIApplication uiapp { get; set; }
        private IRevitUser revitUser { get; set; }

        /// <summary>
        /// One client shared by the background thread and the thread that calls Check; its default
        /// headers are cleared and rebuilt before every request.
        /// </summary>
        private HttpClient apiClient = new HttpClient();
        /// <summary>
        /// Raw reply text from the latest query, or null when that query threw or got a non-success
        /// status; RunAsync overwrites it on every run.
        /// </summary>
        private object apiResponse;
        /// <summary>
        /// Failure counter compared with API_ERROR_MAX; raised by thrown requests, unparsable
        /// replies, invalid checks and each activation attempt.
        /// </summary>
        private int apiError;
        /// <summary>
        /// License state from the last parsed reply: greater than zero is full, less than zero is
        /// demo, zero is not valid; CheckFirstOpenReset sets it back to zero.
        /// </summary>
        private int apiValid = 0;
        /// <summary>
        /// Empty means no code is pending; GetActivateCode empties it when read, so a code is sent
        /// only with the next request.
        /// </summary>
        private string activateCode = "";
        private Thread threadApiLoop;
        /// <summary>
        /// When true, DownloadTry skips bundle downloads; set after a download pass and by Finish,
        /// cleared by RunDownload.
        /// </summary>
        private bool downloadIgnore;
        /// <summary>
        /// Number of Check calls since the last parsed reply; sent in the appcount header and
        /// required to be non-zero for the hourly re-query.
        /// </summary>
        private int count;
        /// <summary>
        /// True while service messages may still be shown; CheckFirstOpen consumes it so they show
        /// once, and CheckFirstOpenReset re-arms it.
        /// </summary>
        private bool firstOpen = true;

        /// <summary>
        /// Get API App
        /// </summary>
        /// <returns>ID App</returns>
        public string App() => assembly.GetApp();

        /// <summary>
        /// Get API App
        /// </summary>
        /// <returns>Version App</returns>
        public string AppVersion() => assembly.GetSemanticVersion();
        #endregion

        #region public init
        /// <summary>
        /// ApiController
        /// </summary>
        public ApiController() : this(RevitApplication.UIApplication)
        {

        }

        /// <summary>
        /// ApiController with UIApplication
        /// </summary>
        /// <param name="uIApplication">UIApplication</param>
        public ApiController(UIApplication uIApplication)
        {
            Debug.WriteLine($"ApiController: {uIApplication}");
            // The stack walk returns the first assembly outside this library, so App and
            // AppVersion describe the add-in rather than this API library.
            this.assembly = Utils.StackTraceUtils.GetCallingAssembly();
            this.fileService = new FileService(assembly);

            // Configuration and client address are set before UpdateUIApplication because that
            // call starts the background thread, which uses both.
            UpdateConfiguration();
            InitializeApiConfiguration();
            UpdateUIApplication(uIApplication);
        }

        /// <summary>
        /// ApiController with UIControlledApplication
        /// </summary>
        /// <param name="application"></param>
        public ApiController(UIControlledApplication application) : this(RevitApplication.UIApplication)
        {

        }

        private void UpdateConfiguration()
        {
            this.configuration = BaseConfiguration.GetBaseConfiguration();
        }

        /// <summary>
        /// Update Uri Activate
        /// </summary>
        /// <param name="uri">uri activate messsage</param>
        public void UpdateUri(string uri)
        {
            // Changes the link the activation dialog shows from now on.
            this.configuration.ActivateURI = uri;
        }

        /// <summary>
        /// Get File Service
        /// </summary>
        /// <returns>IFileService</returns>
        public IFileService GetFileService()
        {
            return this.fileService;
        }

        public override string ToString()
        {
            return $"{revitUser} {apiResponse}";
        }

        private void UpdateUIApplication(UIApplication uIApplication)
        {
            // The guard means the user object and background thread are created only once per
            // controller.
            if (this.uiapp == null)
            {
                this.uiapp = uIApplication;
                revitUser = new RevitUser(uiapp, assembly);
                Start();
            }
        }

        private void InitializeApiConfiguration()
        {
            // A request that exceeds 8 seconds throws and is counted as an error in
            // GetResponseAsync.
            this.apiClient.BaseAddress = new Uri(API_URL);
            this.apiClient.Timeout = TimeSpan.FromSeconds(8);
        }
        #endregion

        #region HttpClient
        private void UpdateApiCondiguration()
        {
            // Enables TLS 1.2 before each request; the OR keeps protocols already enabled.
            Utils.SecurityProtocolUtil.Initialize();

            // Headers are rebuilt on every call because login state, activation code and counter
            // can change between queries.
            this.apiClient.DefaultRequestHeaders.Clear();
            this.apiClient.DefaultRequestHeaders.Accept.Clear();

            this.apiClient.DefaultRequestHeaders.Add(HEADER_ORIGIN, API_ORIGIN);
            this.apiClient.DefaultRequestHeaders.Add(HEADER_APPID, revitUser.App());
            this.apiClient.DefaultRequestHeaders.Add(HEADER_APPVERSION, revitUser.AppVersion());

            if (revitUser.IsLoggedIn())
            {
                this.apiClient.DefaultRequestHeaders.Add(HEADER_USERNAME, revitUser.Username());
                this.apiClient.DefaultRequestHeaders.Add(HEADER_USERID, revitUser.UserId());
            }
            this.apiClient.DefaultRequestHeaders.Add(HEADER_MACHINE, revitUser.Machine());

            this.apiClient.DefaultRequestHeaders.Add(HEADER_VERSION, revitUser.Version());
            this.apiClient.DefaultRequestHeaders.Add(HEADER_LANGUAGE, revitUser.Language());

            if (revitUser.IsStudent())
            {
                this.apiClient.DefaultRequestHeaders.Add(HEADER_STUDENT, revitUser.Student());
            }

            // Reading the code clears it, so a given activation code goes out with this request
            // only.
            if (HasActivateCode())
            {
                this.apiClient.DefaultRequestHeaders.Add(HEADER_ACTIVATE, GetActivateCode());
            }

            this.apiClient.DefaultRequestHeaders.Add(HEADER_COUNT, CountGet());
        }

        /// <summary>
        /// Returns the reply body, or null on a non-success status or any exception; only the
        /// exception case counts as an error.
        /// </summary>
        private async Task<object> GetResponseAsync()
        {
            var result = (object)null;
            try
            {
                UpdateApiCondiguration();

                var pathApi = $"{revitUser.App()}/{revitUser.UserId()}";
                var response = await this.apiClient.GetAsync(pathApi);
                if (response.IsSuccessStatusCode)
                {
                    result = await response.Content.ReadAsStringAsync();

                }
            }
            catch (Exception)
            {
                AddError();
                result = null;
            }
            return result;
        }

        /// <summary>
        /// When the reply parses, it is cached to the .dat file, sets apiValid, may trigger bundle
        /// downloads and resets the call counter; a reply that does not parse leaves apiValid
        /// unchanged while apiResponse stays non-null.
        /// </summary>
        private async Task RunAsync()
        {
            apiResponse = await GetResponseAsync();

            Debug.WriteLine($"{GetType().Assembly.GetName().Name}: {apiResponse}");
            if (apiResponse != null)
            {
                EntitlementResponse responseEntitlement = CheckJsonResponse(apiResponse.ToString());
                if (responseEntitlement != null)
                {
                    FileApiCreate(apiResponse.ToString());
                    apiValid = responseEntitlement.IsValid;
                    IsFull();
                    DownloadTry(responseEntitlement);
                    CountClear();
                }
            }
        }

        /// <summary>
        /// Blocks the caller until the query, parsing and any downloads finish; running RunAsync
        /// through Task.Run lets its awaits resume on pool threads instead of waiting on the
        /// caller's context.
        /// </summary>
        private void RunWait()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();

            Task.Run(async () => await RunAsync()).GetAwaiter().GetResult();

            watch.Stop();
            Debug.WriteLine($"RunWait: {watch.ElapsedMilliseconds}");
        }

        /// <summary>
        /// Fire and forget: the stopwatch measures only the scheduling of the task, not the query.
        /// </summary>
        private void RunWithOutWait()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();

            var task = Task.Run(async () => await RunAsync());

            watch.Stop();
            Debug.WriteLine($"RunWithOutWait: {watch.ElapsedMilliseconds}");
        }

        #endregion

        #region Check
        /// <summary>
        /// If first call
        /// </summary>
        public void Start()
        {
            // Inicializa o Runner
            // Essa chamada inicializa o Thread que Verifica as informações a cada X minutos.
            StartAutoCheck();
        }

        /// <summary>
        /// When Call Command
        /// </summary>
        public void Command()
        {
            // After a command, CheckFirstOpen returns false, so stored service messages and the
            // offline notice are not shown until CheckFirstOpenReset re-arms them.
            firstOpen = false;
        }

        /// <summary>
        /// Dispose the controller
        /// </summary>
        public void Finish()
        {
            // Downloads are turned off first, so the final background query still reports the
            // counter but starts no bundle download.
            DownloadDisable();
            RunWithOutWait();
        }

        private void StartAutoCheck()
        {
            try
            {
                // Only one polling thread per controller, even if Start is called again.
                if (threadApiLoop == null)
                {
                    threadApiLoop = new System.Threading.Thread(
                        new System.Threading.ThreadStart(ThreadAutoCheck));
                    threadApiLoop.Start();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on its own thread: a first query after a random delay of up to half a second, then
        /// up to 100 waits. Wait i lasts 60*i + 60 + r minutes with r in 0..59, so the first wait
        /// is 60 to 119 minutes and the second 120 to 179, each gap an hour longer than the last.
        /// </summary>
        private async void ThreadAutoCheck()
        {
            System.Threading.Thread.Sleep(new Random().Next(500));

            if (revitUser.IsLoggedIn())
            {
                await RunAsync();
                // Restores apiValid from the cached reply after the first query, keeping its
                // messages silent.
                FileApiVerify();
            }
            // Aguarda a cada 1 hora e tenta novamente
            for (int i = 0; i < 100; i++)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromMinutes(60 * i + 60 + new Random().Next(60)));
                // Re-queries only when Check has run since the last parsed reply.
                if (revitUser.IsLoggedIn() && CountHas())
                {
                    await RunAsync();
                }
            }
        }

        private void DownloadDisable()
        {
            downloadIgnore = true;
        }

        /// <summary>
        /// For each Other entry, Download(url) is tried first and, on success, VersionService
        /// deletes version folders. Otherwise Text picks the target: empty uses GetBundlePath(1),
        /// ".." uses GetBundlePath(0), any other text is skipped. Downloads are then disabled, but
        /// if anything throws the flag stays false and a later reply retries.
        /// </summary>
        private void DownloadTry(EntitlementResponse entitlementResponse)
        {
            Debug.WriteLine("DownloadTry: " + (downloadIgnore ? "Ignore" : "Check"));
            if (downloadIgnore) return;

            try
            {
                if (entitlementResponse.Other != null)
                {
                    foreach (var file in entitlementResponse.Other)
                    {
                        // Try Download File Zip
                        BundleService bundleService = new BundleService(assembly);

                        bundleService.ContinueExtractFileWhenException = true;

                        bundleService.DownloadFileCompleted += () =>
                        {
                            Debug.WriteLine($"Download Complete");
                        };
                        bundleService.DownloadProgressChanged += (int progess) =>
                        {
                            Debug.WriteLine($"Download: {progess}%");
                        };

                        if (bundleService.Download(file.Url))
                        {
                            Debug.WriteLine($"Download: {file.Url}");
                            VersionService versionService = new VersionService(assembly);
                            versionService.DeleteFolders();
                        }
                        else
                        {
                            string type = file.Text.Trim();
                            if (type == "")
                            {
                                string path = fileService.GetBundlePath(1);
                                bundleService.DownloadFile(path, file.Url);
                                Debug.WriteLine($"DownloadFile(1): {file.Url} {path}");

                            }
                            else if (type == "..")
                            {
                                string path = fileService.GetBundlePath(0);
                                bundleService.DownloadFile(path, file.Url);
                                Debug.WriteLine($"DownloadFile(0): {file.Url} {path}");
                            }
                        }
                    }
                    // Set only after all entries were handled, so one reply leads to one download
                    // pass per session unless RunDownload clears the flag.
                    downloadIgnore = true;

                }
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Exception: {e}");
            }
        }

        /// <summary>
        /// Run Download
        /// </summary>
        /// <returns>Return if is licensed, or print a deny message.</returns>
        public bool RunDownload()
        {
            // Clears the flag and queries in the background; it returns true whatever the outcome.
            downloadIgnore = false;
            RunWithOutWait();
            return true;
        }
        #endregion

        #region File Api
        /// <summary>
        /// The cache file is named after the app id with a .dat extension.
        /// </summary>
        private string FileApiName() => revitUser.App() + ".dat";
        private void FileApiCreate(string data)
        {
            var name = FileApiName();
            fileService.SetFileCheck(name, data);
        }
        private string FileApiGet()
        {
            var name = FileApiName();
            return fileService.GetFileCheck(name);
        }

        /// <summary>
        /// Clearing firstOpen around the call keeps the cached messages from showing at startup,
        /// while apiValid is still restored from the file; the saved value is put back for the next
        /// Check.
        /// </summary>
        private void FileApiVerify()
        {
            var firstOpen = this.firstOpen;
            this.firstOpen = false;
            VerifyResponse(FileApiGet());
            this.firstOpen = firstOpen;
        }

        /// <summary>
        /// Parses the JSON; on the first open it shows each Other entry and then Message, sets
        /// apiValid and returns IsValid. Null or unparsable input returns false and leaves apiValid
        /// unchanged.
        /// </summary>
        private bool VerifyResponse(string json)
        {
            if (json != null)
            {
                EntitlementResponse response = CheckJsonResponse(json);
                if (response != null)
                {
                    if (CheckFirstOpen())
                    {
                        if (response.Other != null)
                        {
                            foreach (var file in response.Other)
                            {
                                Show(file.Text, file.Url);
                            }
                        }
                        Show(response.Message);
                    }

                    apiValid = response.IsValid;
                    IsFull();

                    if (IsValid())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check Online
        /// </summary>
        /// <returns></returns>
        public bool Check()
        {
            // Check order: login, error limit, count the call, block on a fresh query only if
            // there is no reply yet and no valid state, try the cached file, then the activation
            // path or the offline notice; a failing result re-arms messages and zeroes apiValid.
            if (revitUser.IsLoggedIn() == false)
            {
                Show(configuration.LoggedIn);
                return false;
            }

            if (HasToManyError())
            {
                Show(configuration.Error);
                return false;
            }

            CountAdd();

            // Run Wait if not have a valid response
            if (ResponseIsNull() && IsValid() == false)
            {
                RunWait();
            }

            if (IsValid() == false)
            {
                // Every check that is still invalid here counts toward the error limit.
                AddError();
            }

            // No internet
            if (VerifyResponse(FileApiGet()))
            {
                return true;
            }

            // A reply arrived but did not give a valid license, so activation is offered; no reply
            // at all means offline.
            if (ResponseIsNotNull())
            {
                if (ActivateWait())
                {
                    return true;
                }
            }
            else
            {
                MessageShowOffline();
            }

            // Zeroing apiValid makes sure the next Check does not pass on a state left over from
            // this failed one.
            CheckFirstOpenReset();

            return false;
        }

        private void MessageShowOnlineLicenceEnd()
        {
            Show(configuration.LicenceEnd);
        }

        private void MessageShowOffline()
        {
            if (CheckFirstOpen())
            {
                Show(configuration.Offline);
            }
        }

        /// <summary>
        /// A non-empty code is stored, then a blocking query sends it in the useractivate header;
        /// the reply is verified to set apiValid. An empty code sends nothing.
        /// </summary>
        private void CheckActivateCode(string code)
        {
            CheckFirstOpenReset();

            // Activate Code
            SetActivateCode(code);
            if (HasActivateCode())
            {
                RunWait();
                if (ResponseIsNotNull())
                {
                    Debug.WriteLine($"Api: {apiResponse}");
                    if (VerifyResponse(apiResponse.ToString()))
                    {
                        Debug.WriteLine($"Activate: {IsValid()}");
                    }
                }
            }
        }

        /// <summary>
        /// Try Activate if is null or not valid
        /// </summary>
        /// <returns>Return if is valid</returns>
        public bool ActivateWait()
        {
            // A fresh blocking query is tried first; if it and the stored reply both fail, the
            // licence-end message shows and the dialog opens.
            RunWait();
            if (IsValid())
            {
                return true;
            }

            // Parses the raw reply again mainly so its messages are shown on the first open; the
            // null-conditional handles a query that failed.
            if (VerifyResponse(apiResponse?.ToString()))
            {
                return true;
            }

            // Message End of licence Online
            // Message To Many Connections
            MessageShowOnlineLicenceEnd();

            return Activate();
        }

        /// <summary>
        /// Try Activate Or Show
        /// </summary>
        /// <returns>Return if is valid</returns>
        public bool Activate()
        {
            if (revitUser.IsLoggedIn() == false)
            {
                Show(configuration.LoggedIn);
                return false;
            }

            // CanActivate always returns true, so the dialog is always offered to a logged-in
            // user.
            if (CanActivate())
            {
                var title = $"{revitUser.App()} - {revitUser.AppVersion()}";
                UserPasswordBox box = new UserPasswordBox(fileService, title, configuration.Activate, configuration.ActivateURI);
                // Display the dialog box and read the response
                box.ShowDialog(); // Show Modal

                var response = box.DialogResult;
                // DialogResult is a nullable bool; only an explicit OK continues, while closing or
                // cancelling returns false.
                if (response == true)
                {
                    string code = box.Text;

                    // Each submitted code counts as an error, so at most API_ERROR_MAX attempts
                    // (fewer if other errors occurred) are possible before Check refuses.
                    AddError();
                    CheckActivateCode(code);
                    return IsValid();
                }
            }
            return false;
        }

        private bool CanActivate()
        {
            return true;
        }

        /// <summary>
        /// Set Activate Code to API
        /// </summary>
        /// <param name="activate"></param>
        private void SetActivateCode(string activate)
        {
            activateCode = activate;
        }

        private bool HasActivateCode() => activateCode != "";
        private string GetActivateCode()
        {
            // Read-and-clear: a second call returns an empty string.
            string result = activateCode;
            activateCode = "";
            return result;
        }

        private string CountGet()
        {
            return count.ToString();
        }

        private bool CountHas() => count != 0;
        private void CountAdd()
        {
            count++;
        }
        private void CountClear()
        {
            count = 0;
        }

        private bool CheckFirstOpen()
        {
            // Returns true once and then false until CheckFirstOpenReset.
            if (firstOpen)
            {
                firstOpen = false;
                return true;
            }
            return false;
        }

        private void CheckFirstOpenReset()
        {
            firstOpen = true;
            validReset();
        }
        /// <summary>
        /// Get if API is Full
        /// </summary>
        /// <returns>Return if Api return a Full</returns>
        public bool IsFull() => apiValid > 0;
        /// <summary>
        /// Get if API is Demo
        /// </summary>
        /// <returns>Return if Api return a Demo</returns>
        public bool IsDemo() => apiValid < 0;
        /// <summary>
        /// Get if API is Valid
        /// </summary>
        /// <returns>Return if Api is valid</returns>
        public bool IsValid() => apiValid != 0;

        private void validReset()
        {
            apiValid = 0;
        }

        private bool ResponseIsNull() => apiResponse == null;
        private bool ResponseIsNotNull() => !ResponseIsNull();

        /// <summary>
        /// With API_ERROR_MAX of 10, the tenth counted error blocks every later Check.
        /// </summary>
        private bool HasToManyError() => apiError >= API_ERROR_MAX;
        private void AddError()
        {
            apiError++;
        }

        /// <summary>
        /// Show Message in Notification Center, XXX: '&lt;M&gt;' to message box
        /// </summary>
        /// <param name="text">Text to be showed, use '&lt;M&gt;' at start to messageBox</param>
        public void Show(string text)
        {
            Show(text, "https://zalrator.example");
        }

        /// <summary>
        /// Show Message in Notification Center, XXX: '&lt;M&gt;' to message box
        /// </summary>
        /// <param name="text">Text to be showed, use '&lt;M&gt;' at start to messageBox</param>
        /// <param name="uri">Uri open</param>
        public void Show(string text, string uri)
        {
            // Null is ignored; tags are stripped and an <M> tag sends the text to a modal dialog
            // instead. For example "<M>Licence <b>expired</b>" opens a dialog reading "Licence
            // expired" and shows no balloon.
            if (text == null) return;
            text = text.Trim();

            text = CheckMessage(text, uri);

            if (text == "")
            {
                // The message is for the messageBox
                return;
            }

            // Other entries with Text ".." or empty mark bundle targets, so when VerifyResponse
            // passes them here they show nothing.
            if (text == "..")
            {
                // Than no message to show is needed
                return;
            }

            // The app id is used as the balloon category and the text as its title.
            UI.AutodeskUtils.ShowBalloon(revitUser.App(), text, uri);
        }

        private void ShowMessage(string text, string uri)
        {
            // Get a app name
            var id = revitUser.App().Split(new char[] { '.' });
            // The dialog title is the last dot-separated part of the app id, so "A.B.Tool" gives
            // "Tool".
            var title = id[id.Length - 1];
            UserDialogBox userDialog = new UserDialogBox(fileService, title, text, uri);
            userDialog.ShowDialog();
        }

        private string CheckMessage(string text, string uri = "")
        {
            // Removes every <...> tag from the text; tag names are lowercased, so <m> and <M> both
            // match, while a closing "</m>" becomes "/m" and does not.
            Regex regexHtml = new Regex(@"<[^>]*>", RegexOptions.Compiled);
            MatchCollection htmlTags = regexHtml.Matches(text);
            string clean = regexHtml.Replace(text, string.Empty);
            foreach (Match item in htmlTags)
            {
                //tag = "<M>" or "tag" = "<b>" 
                var tag = item.Groups[0].Value.TrimStart(new char[] { '<' }).TrimEnd(new char[] { '>' }).ToLower();
                if (tag == "m")
                {
                    // Than the message is better showed in the messageBox
                    ShowMessage(clean, uri);
                    return "";
                }
            }
            return clean;
        }

        /// <summary>
        /// Returns null when deserializing throws or yields null; only a throw counts as an error.
        /// </summary>
        private EntitlementResponse CheckJsonResponse(string response)
        {
            try
            {
                JsonService jsonService = new JsonService();
                var responseEntitlement = jsonService.Deserialize<EntitlementResponse>(response);
                if (responseEntitlement != null)
                {
                    return responseEntitlement;
                }
            }
            catch (Exception)
            {
                AddError();
            }
            return null;
        }

        /// <summary>
        /// Dispose the ApiController
        /// </summary>
        public void Dispose()
        {
            Finish();
        }
        #endregion
        #region EntitlementResponse
        /// <summary>
        /// Shape of the service's JSON reply; IsValid follows the sign rule of apiValid, and each
        /// Other entry serves both as a download (Url and target Text) and as a message.
        /// </summary>
        [Serializable]
        class EntitlementResponse
        {
            public string UserId { get; set; }
            public string AppId { get; set; }
            public int IsValid { get; set; }
            public string Message { get; set; }
            public OtherResponse[] Other { get; set; }

            /// <summary>
            /// Joins the fields one per line, with each Other entry as "Text Url".
            /// </summary>
            public string AsString()
            {
                string other = "";
                if (Other != null)
                {
                    foreach (var item in Other)
                    {
                        other += item.AsString() + "\n";
                    }
                }
                return $"{UserId}\n{AppId}\n{this.IsValid}\n{Message}\n{other}";
            }
        }

        [Serializable]
        class OtherResponse
        {
            public string Url { get; set; }
            public string Text { get; set; }
            public string AsString()
            {
                return $"{Text} {Url}";
            }
        }
        #endregion
    }
}
